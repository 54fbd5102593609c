/*
 * Models one sample of a commission: the fields entered on the order, the result fields taken from
 * the lab's TestRoom records, and the sample's test items. It is a child entity, not an aggregate
 * root. It is reached through its commission's SampleInfoList and tied to it by
 * TestRoomCommissionId. As on the commission, most fields are unchecked strings.
 */
using Volo.Abp.Domain.Entities;

namespace Zalvotia.Ics.TestRoomGalsario.Records;

/// <summary>
/// A sample of a commission. The fields after the entered ones are filled from the TestRoom
/// module's record events (the event's record is the commission, TestRoomRecordId).
/// </summary>
public class TestRoomCommissionSampleInfo : Entity<Guid>
{
    public Guid TestRoomCommissionId { get; set; }
    /// <summary>
    /// Position of the sample on its commission; nothing here keeps these numbers unique or in
    /// sequence.
    /// </summary>
    public int OrderNum { get; set; }
    public string AgeGroup { get; set; }
    public string BreedGrade { get; set; }
    public string CementStrengthLevel { get; set; }
    public string Consistency { get; set; }
    public string DateManufacture { get; set; }
    public string DesignLevel { get; set; }
    public string EngineeringStructuralPart { get; set; }
    public string FactoryBatchNumber { get; set; }
    public string FurnaceNumber { get; set; }
    public string MaintenanceMethod { get; set; }
    public string MixProportion { get; set; }
    public string PressureSurfaceLength { get; set; }
    public string ProductionCompany { get; set; }
    public string RepresentNumber { get; set; }
    public string SampleAmount { get; set; }
    public string SampleMark { get; set; }
    public string SampleName { get; set; }
    public string SampleNumber { get; set; }
    public string SampleSpecifications { get; set; }
    public string SampleType { get; set; }
    public string SandFinenessDegree { get; set; }
    public string Slump { get; set; }
    public string StoneTypeParticleSize { get; set; }
    public string WeldingMethod { get; set; }
    public string Size { get; set; }
    public Guid TestRoomRecordId { get; set; }
    public Guid CommissionSampleId { get; set; }
    public Guid CommissionRecordId { get; set; }
    public string CommissionSampleNumber { get; set; }
    public string SampleBaseInfo { get; set; }
    public string SampleBaseInfoEn { get; set; }
    /// <summary>
    /// Age and DesignValue default to 0, so a sample not yet filled from a record shows 0 rather
    /// than no value.
    /// </summary>
    public int Age { get; set; }
    public double DesignValue { get; set; }
    public string SampleComponentCategory { get; set; }
    public string CommissionUnit { get; set; }
    public string CommissionSampleLocation { get; set; }
    /// <summary>
    /// Nullable, unlike TestingDate, which is kept as text.
    /// </summary>
    public DateTime? SampleMoldingDate { get; set; }
    public string TestingDate { get; set; }
    public List<TestRoomCommissionSampleInfoTestItem> TestItemList { get; set; } = new();

    public TestRoomCommissionSampleInfo() { }

    public TestRoomCommissionSampleInfo(Guid id) : base(id) { }
}
