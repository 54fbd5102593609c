/*
 * Holds one classification row of a report test item: its result, average, coefficient,
 * representative value, design level reached, requirement and judgment, all as strings.
 */
using System;

namespace Zalvotia.Ics.TestRoomGalsario.Galsario.Dtos;

[Serializable]
public class TestClassificationListDto
{
    public string AttainDesignLevel { get; set; }
    public string AvgDetectionResult { get; set; }
    public string Coefficient { get; set; }
    public string DetectionResult { get; set; }
    public string RepresentativeValues { get; set; }
    public string SingleItemJudgment { get; set; }
    public string StandardRequirements { get; set; }
    public string TestClassification { get; set; }
}
