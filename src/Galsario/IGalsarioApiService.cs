using Zalvotia.Ics.TestRoomGalsario.Galsario.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Galsario;

/// <summary>
/// The supervision platform's HTTP API; each call returns the platform's answer as text.
/// </summary>
public interface IGalsarioApiService
{
    Task<string> SyncCommissionUploadAsync(SyncCommissionUploadInputDto input);

    Task<string> CommissionOrReportUploadAsync(CommissionOrReportUploadDto input);

    Task<string> SyncReportUploadAsync(SyncReportUploadInputDto input);
}
