using Zalvotia.Ics.TestRoom.Enums;

namespace Zalvotia.Ics.TestRoom.Records.Etos;

/// <summary>
/// A cement press (K) record of a sample is done. RecordId is the commission of the sample.
/// </summary>
public class KRecordEto
{
    public Guid RecordId { get; set; }
    public Guid SampleId { get; set; }
    public Guid CommissionRecordId { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Days from molding to the test.
    /// </summary>
    public int Age { get; set; }
    public double RuleValue { get; set; }
    public string RuleName { get; set; }
    public double RuleYMinValue { get; set; }
    public double RuleZMinValue { get; set; }
    public List<KDetailEto> Details { get; set; } = new();
}

public class KDetailEto
{
    public KDetailType Type { get; set; }
    public double Stress { get; set; }
}

/// <summary>
/// A universal tester (W) record of a sample is done. RecordId is the commission of the sample.
/// </summary>
public class WRecordEto
{
    public Guid RecordId { get; set; }
    public Guid SampleId { get; set; }
    public Guid CommissionRecordId { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// The name of the WRule that the results are judged by.
    /// </summary>
    public string MaterialType { get; set; }
    public List<WDetailEto> Details { get; set; } = new();
}

public class WDetailEto
{
    public double FeLLoad { get; set; }
    public double ReL { get; set; }
    public double FmLoad { get; set; }
    public double Rm { get; set; }
    public double At { get; set; }
    public double Agt { get; set; }
}

/// <summary>
/// A concrete press (Y) record of a sample is done. RecordId is the commission of the sample.
/// </summary>
public class YRecordEto
{
    public Guid RecordId { get; set; }
    public Guid SampleId { get; set; }
    public Guid CommissionRecordId { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// The design grade, such as C30.
    /// </summary>
    public string StrengthLevel { get; set; }
    public List<YDetailEto> Details { get; set; } = new();
}

public class YDetailEto
{
    public double Load { get; set; }
    public double Stress { get; set; }
    /// <summary>
    /// The conversion coefficient of the specimen's size; null when none applies.
    /// </summary>
    public string Coefficient { get; set; }
}
