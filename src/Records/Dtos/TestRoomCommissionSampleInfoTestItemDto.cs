namespace Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

public class TestRoomCommissionSampleInfoTestItemDto
{
    public Guid Id { get; set; }
    public Guid TestRoomCommissionSampleInfoId { get; set; }
    public string TestItemCode { get; set; }
    public string TestItemName { get; set; }
    public bool? IsQualified { get; set; }
    public Guid CommissionRecordId { get; set; }
    public Guid CommissionSampleId { get; set; }
    public List<TestRoomCommissionTestClassificationDto> TestClassificationList { get; set; }
}

/// <summary>
/// A test item as the record event services build it, before it is stored.
/// </summary>
public class CreateUpdateTestRoomCommissionSampleInfoTestItemDto
{
    public string TestItemCode { get; set; }
    public string TestItemName { get; set; }
    public bool? IsQualified { get; set; }
    public List<CreateTestRoomCommissionTestClassificationDto> TestClassificationList { get; set; }
}

public class TestRoomCommissionTestClassificationDto
{
    public Guid Id { get; set; }
    public string Code { get; set; }
    public string TestClassification { get; set; }
    /// <summary>
    /// The numbered entries of this classification, as JSON text.
    /// </summary>
    public string ListInfo { get; set; }
}

/// <summary>
/// One entry of a test item's results.
/// </summary>
public class CreateTestRoomCommissionTestClassificationDto
{
    public string Code { get; set; }
    public string TestClassification { get; set; }
    public string DetectionResult { get; set; }
    public string StandardRequirements { get; set; }
    public string SingleItemJudgment { get; set; }
    public string Coefficient { get; set; }
}

public class UpdateTestRoomCommissionTestClassificationDto : CreateTestRoomCommissionTestClassificationDto
{
}
