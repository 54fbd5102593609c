/*
 * Input shapes of a commission, bound from the JSON body of the POST and PUT routes. The create
 * shape extends the update shape with Type, ConstructionCompany and the two titles, so a single
 * body type covers both routes, and those extra fields can only be given at creation.
 */
using Zalvotia.Ics.TestRoomGalsario.Enums;

namespace Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

public class CreateTestRoomCommissionDto : UpdateTestRoomCommissionDto
{
    public TestRoomCommissionType Type { get; set; }
    public string ConstructionCompany { get; set; }
    public string EntrustTitle { get; set; }
    public string SampleTitle { get; set; }
}

/// <summary>
/// The entered data of a commission. The type, its titles and the construction company are not
/// changed by an update; the report data are changed by UpdateReportAsync. Samples are mapped onto
/// the stored ones by index.
/// </summary>
public class UpdateTestRoomCommissionDto
{
    public List<string> TestItem { get; set; }
    public string AcceptorSign { get; set; }
    public string AgencyAddress { get; set; }
    public string AgencyContactsPhone { get; set; }
    public string ContactsPhone { get; set; }
    public string ContractNumber { get; set; }
    public string DisposalAfterInspection { get; set; }
    public string EntrustCompany { get; set; }
    /// <summary>
    /// Dates entered by hand are plain text and are not parsed here.
    /// </summary>
    public string EntrustDate { get; set; }
    public string EntrustNumber { get; set; }
    public string EntrustPerson { get; set; }
    public string EntrustSerialNumber { get; set; }
    public string JudgmentCriteria { get; set; }
    public string MortarType { get; set; }
    public string PrincipalPromise { get; set; }
    public string ProjectName { get; set; }
    public string ProjectNumber { get; set; }
    public string Remark { get; set; }
    public string SampleStatus { get; set; }
    public string SamplingCount { get; set; }
    public string SamplingDate { get; set; }
    public string SamplingLocation { get; set; }
    public string SectionKey { get; set; }
    public string TestCategory { get; set; }
    public string TestCompanyName { get; set; }
    public string TesterPartyPromise { get; set; }
    public string TestingBasis { get; set; }
    public string WitnessCompany { get; set; }
    public string WitnessPerson { get; set; }
    public string WitnessSign { get; set; }
    public string MortarCompanyName { get; set; }
    public string FilePath { get; set; }
    public string FileName { get; set; }
    public string SampleNumber { get; set; }
    /// <summary>
    /// These are the only typed dates. SetRecord copies a commission's HandleDate to its sample
    /// rows, and copies its ReportDate as yyyy年MM月dd日 text, or null when there is none.
    /// </summary>
    public DateTime? HandleDate { get; set; }
    public DateTime? ReportDate { get; set; }
    /// <summary>
    /// The entries carry no Id, so their position is the only link to the stored samples.
    /// </summary>
    public List<CreateUpdateTestRoomCommissionSampleInfoDto> SampleInfoList { get; set; }
}
