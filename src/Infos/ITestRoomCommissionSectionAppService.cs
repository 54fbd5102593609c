using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.TestRoomGalsario.Infos.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Infos;

public interface ITestRoomCommissionSectionAppService
    : ICrudAppService<TestRoomCommissionSectionDto, Guid, TestRoomCommissionSectionGetListInput, CreateTestRoomCommissionSectionDto, UpdateTestRoomCommissionSectionDto>
{
    Task<ListResultDto<TestRoomCommissionSectionDto>> GetAllListAsync();
}

/// <summary>
/// Files of the commissions, kept in the "test-room-galsario" blob container.
/// </summary>
public interface ITestRoomGalsarioFileAppService
{
    Task SaveAsync(string name, byte[] bytes);

    /// <returns>null when no file has that name</returns>
    Task<byte[]> GetBytesAsync(string name);
}
