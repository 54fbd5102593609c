using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

public class TestRoomCommissionGetListInput : PagedAndSortedResultRequestDto
{
    public string? EntrustNumber { get; set; }
    public string? ContractNumber { get; set; }
}

/// <summary>
/// The report data of a commission; the report file is only replaced when a path is given.
/// </summary>
public class UpdateReportTestRoomCommissionDto
{
    public string ReportFilePath { get; set; }
    public string ReportFileName { get; set; }
    public string SubmissionSign { get; set; }
    public string TestDate { get; set; }
    public string IssuanceDate { get; set; }
    public string TestConclusion { get; set; }
    public string TestEquipment { get; set; }
}
