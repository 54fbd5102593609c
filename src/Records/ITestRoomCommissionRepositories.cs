/*
 * Commission repository contracts with only ABP's generic Guid-keyed operations; the EF Core
 * classes over TestRoomGalsarioDbContext implement them.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.TestRoomGalsario.Records;

public interface ITestRoomCommissionRepository : IRepository<TestRoomCommission, Guid>
{
}

public interface ITestRoomCommissionSampleInfoRepository : IRepository<TestRoomCommissionSampleInfo, Guid>
{
}

public interface ITestRoomCommissionSampleInfoTestItemRepository : IRepository<TestRoomCommissionSampleInfoTestItem, Guid>
{
}

public interface ITestRoomCommissionTestItemRepository : IRepository<TestRoomCommissionTestItem, Guid>
{
}
