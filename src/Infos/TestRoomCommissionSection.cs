using Volo.Abp.Domain.Entities;

namespace Zalvotia.Ics.TestRoomGalsario.Infos;

/// <summary>
/// 标段: a section of the project, by name and code.
/// </summary>
public class TestRoomCommissionSection : AggregateRoot<Guid>
{
    public string Name { get; set; }
    public string Code { get; set; }
}

/// <summary>
/// 授权合同: only the shape that the mapping profile names; nothing stores it yet.
/// </summary>
public class TestRoomCommissionContract : AggregateRoot<Guid>
{
}

public interface ITestRoomCommissionSectionRepository : Volo.Abp.Domain.Repositories.IRepository<TestRoomCommissionSection, Guid>
{
}
