/*
 * EF Core repositories over TestRoomGalsarioDbContext, one for each Guid-keyed entity, covering
 * both the module's commission data and the TestRoom module's clients, details and W rules. Each
 * class gets ABP's generic operations from EfCoreRepository and only passes the context to its
 * base. KDetail adds a list by record id and WRule a lookup by name, and both are translated into
 * database queries.
 */
using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.TestRoom.Clients;
using Zalvotia.Ics.TestRoom.Records;
using Zalvotia.Ics.TestRoom.Rules;
using Zalvotia.Ics.TestRoomGalsario.Infos;
using Zalvotia.Ics.TestRoomGalsario.Records;

namespace Zalvotia.Ics.TestRoomGalsario.EntityFrameworkCore;

public class TestRoomCommissionRepository : EfCoreRepository<TestRoomGalsarioDbContext, TestRoomCommission, Guid>, ITestRoomCommissionRepository
{
    public TestRoomCommissionRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }
}

public class TestRoomCommissionSampleInfoRepository : EfCoreRepository<TestRoomGalsarioDbContext, TestRoomCommissionSampleInfo, Guid>, ITestRoomCommissionSampleInfoRepository
{
    public TestRoomCommissionSampleInfoRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }
}

public class TestRoomCommissionSampleInfoTestItemRepository : EfCoreRepository<TestRoomGalsarioDbContext, TestRoomCommissionSampleInfoTestItem, Guid>, ITestRoomCommissionSampleInfoTestItemRepository
{
    public TestRoomCommissionSampleInfoTestItemRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }
}

public class TestRoomCommissionTestItemRepository : EfCoreRepository<TestRoomGalsarioDbContext, TestRoomCommissionTestItem, Guid>, ITestRoomCommissionTestItemRepository
{
    public TestRoomCommissionTestItemRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }
}

public class TestRoomCommissionSectionRepository : EfCoreRepository<TestRoomGalsarioDbContext, TestRoomCommissionSection, Guid>, ITestRoomCommissionSectionRepository
{
    public TestRoomCommissionSectionRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }
}

/// <summary>
/// The clients, details and rules below come from the TestRoom module's namespaces but are stored
/// in this module's database through the same context.
/// </summary>
public class KClientRepository : EfCoreRepository<TestRoomGalsarioDbContext, KClient, Guid>, IKClientRepository
{
    public KClientRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }
}

public class WClientRepository : EfCoreRepository<TestRoomGalsarioDbContext, WClient, Guid>, IWClientRepository
{
    public WClientRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }
}

public class YClientRepository : EfCoreRepository<TestRoomGalsarioDbContext, YClient, Guid>, IYClientRepository
{
    public YClientRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }
}

/// <summary>
/// Only K details have a record-id lookup; W and Y details use the generic operations alone.
/// </summary>
public class KDetailRepository : EfCoreRepository<TestRoomGalsarioDbContext, KDetail, Guid>, IKDetailRepository
{
    public KDetailRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }

    /// <summary>
    /// Fetches every detail with that RecordId in one query, without related data; a record with no
    /// details yields an empty list.
    /// </summary>
    public Task<List<KDetail>> GetListByRecordIdAsync(Guid recordId) => GetListAsync(d => d.RecordId == recordId);
}

public class WDetailRepository : EfCoreRepository<TestRoomGalsarioDbContext, WDetail, Guid>, IWDetailRepository
{
    public WDetailRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }
}

public class YDetailRepository : EfCoreRepository<TestRoomGalsarioDbContext, YDetail, Guid>, IYDetailRepository
{
    public YDetailRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }
}

public class WRuleRepository : EfCoreRepository<TestRoomGalsarioDbContext, WRule, Guid>, IWRuleRepository
{
    public WRuleRepository(TestRoomGalsarioDbContext dbContext) : base(dbContext) { }

    /// <summary>
    /// Queries the set directly for the first rule whose Name is equal; when no rule matches it
    /// yields null, and with duplicate names the row returned is unspecified because no order is
    /// given.
    /// </summary>
    public Task<WRule?> GetByNameAsync(string name) => DbSet.FirstOrDefaultAsync(r => r.Name == name);
}
