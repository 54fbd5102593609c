/*
 * Models one test item of a sample, tied to it by TestRoomCommissionSampleInfoId and listed in its
 * TestItemList. It holds the item's result classifications and an IsQualified verdict that is null
 * until one is set.
 */
using Volo.Abp.Domain.Entities;

namespace Zalvotia.Ics.TestRoomGalsario.Records;

/// <summary>
/// A test item of a sample, with its result classifications.
/// </summary>
public class TestRoomCommissionSampleInfoTestItem : Entity<Guid>
{
    public Guid TestRoomCommissionSampleInfoId { get; set; }
    public string TestItemCode { get; set; }
    public string TestItemName { get; set; }
    public bool? IsQualified { get; set; }
    public Guid CommissionRecordId { get; set; }
    public Guid CommissionSampleId { get; set; }
    public List<TestRoomCommissionTestClassification> TestClassificationList { get; set; } = new();

    public TestRoomCommissionSampleInfoTestItem() { }

    public TestRoomCommissionSampleInfoTestItem(Guid id) : base(id) { }
}
