/*
 * Contracts that the host maps to routes: standard CRUD for commissions and catalog test items,
 * plus a commission's default for a type, report submission and report update, new serial and
 * entrust numbers, and all test items of a type as a ListResultDto, which has no total count.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.TestRoomGalsario.Enums;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Records;

public interface ITestRoomCommissionAppService
    : ICrudAppService<TestRoomCommissionDto, Guid, TestRoomCommissionGetListInput, CreateTestRoomCommissionDto, UpdateTestRoomCommissionDto>
{
    Task<TestRoomCommissionDto> GetDefaultAsync(TestRoomCommissionType type);

    Task<string> SubmitReportAsync(Guid id);

    Task<TestRoomCommissionDto> UpdateReportAsync(Guid id, UpdateReportTestRoomCommissionDto input);

    Task<string> GetNewEntrustSerialNumberAsync();

    Task<string> GetNewEntrustNumberAsync(string contractNumber);
}

public interface ITestRoomCommissionTestItemAppService
    : ICrudAppService<TestRoomCommissionTestItemDto, Guid, TestRoomCommissionTestItemGetListInput, CreateTestRoomCommissionTestItemDto, UpdateTestRoomCommissionTestItemDto>
{
    Task<ListResultDto<TestRoomCommissionTestItemDto>> GetAllListAsync(TestRoomCommissionType type);
}
