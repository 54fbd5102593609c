using Volo.Abp.Domain.Entities;
using Zalvotia.Ics.TestRoomGalsario.Enums;

namespace Zalvotia.Ics.TestRoomGalsario.Records;

/// <summary>
/// A test item of the catalogue, by commission type.
/// </summary>
public class TestRoomCommissionTestItem : AggregateRoot<Guid>
{
    public TestRoomCommissionType Type { get; set; }
    public string Name { get; set; }
}
