using System.Text.Encodings.Web;
using System.Text.Json;
using Volo.Abp.Domain.Entities;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Records;

/// <summary>
/// One classification of a test item's results (e.g. 28d-单块值); it keeps its numbered group of
/// entries as JSON text in ListInfo.
/// </summary>
public class TestRoomCommissionTestClassification : Entity<Guid>
{
    public Guid TestRoomCommissionSampleInfoTestItemId { get; set; }
    public string Code { get; set; }
    public string TestClassification { get; set; }
    public string ListInfo { get; set; }

    public TestRoomCommissionTestClassification() { }

    public TestRoomCommissionTestClassification(Guid id) : base(id) { }

    /// <summary>
    /// Replaces the kept entries with these: label, result, requirement and verdict of each.
    /// </summary>
    public void SaveListInfo(List<CreateTestRoomCommissionTestClassificationDto> list)
    {
        ListInfo = JsonSerializer.Serialize(
            list.Select(d => new { d.TestClassification, d.DetectionResult, d.StandardRequirements, d.SingleItemJudgment }),
            new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
    }
}
