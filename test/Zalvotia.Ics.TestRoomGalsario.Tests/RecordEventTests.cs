/*
 * Publishes KRecordEto, WRecordEto and YRecordEto events for a commission and reads the resulting
 * sample rows back through the commission service, checking how each record becomes test items and
 * classification rows. Each event's RecordId is the commission Id, and its SampleId becomes the
 * row's CommissionSampleId, which SampleAsync uses to find the row. Classification rows are
 * compared as flat strings built by Entries, so the formatting of results, requirements and
 * verdicts is checked along with the values.
 */
using System.Text.Json;
using Zalvotia.Ics.TestRoom.Clients;
using Zalvotia.Ics.TestRoom.Enums;
using Zalvotia.Ics.TestRoom.Records.Etos;
using Zalvotia.Ics.TestRoom.Rules;
using Zalvotia.Ics.TestRoomGalsario.Enums;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Tests;

/// <summary>
/// Record events published on the bus, read back through ITestRoomCommissionAppService.GetAsync.
/// </summary>
public class RecordEventTests : TestRoomGalsarioTestBase
{
    /// <summary>
    /// Shared by every event built here and by the KClient and WClient rows the tests insert, so a
    /// client's CreatorCompany can be matched to the event and shown as CommissionUnit.
    /// </summary>
    private static readonly Guid CommissionRecordId = Guid.NewGuid();

    private async Task<TestRoomCommissionSampleInfoDto> SampleAsync(Guid commissionId, Guid sampleId) =>
        (await CommissionAsync(s => s.GetAsync(commissionId))).SampleInfoList.Single(d => d.CommissionSampleId == sampleId);

    /// <summary>The entries of an item's classification: label, result, requirement, verdict.</summary>
    private static List<string> Entries(TestRoomCommissionSampleInfoDto sample, string testItemCode, string code) =>
        JsonSerializer.Deserialize<List<Dictionary<string, string>>>(sample.TestItemList.Single(t => t.TestItemCode == testItemCode)
                .TestClassificationList.Single(c => c.Code == code).ListInfo)!
            .Select(e => $"{e["TestClassification"]} {e["DetectionResult"]} {e["StandardRequirements"]} {e["SingleItemJudgment"]}").ToList();

    /// <summary>
    /// Two compressive and two bending details, checked against minimums of 42.5 and 6.5. In each
    /// pair one value is above the minimum and one below, so every judged classification shows both
    /// verdicts.
    /// </summary>
    private static KRecordEto KEvent(Guid commissionId, int age) => new()
    {
        RecordId = commissionId, SampleId = Guid.NewGuid(), CommissionRecordId = CommissionRecordId, Code = "SN-1", Name = "水泥",
        Age = age, RuleValue = 42.5, RuleName = "P·O 42.5", RuleYMinValue = 42.5, RuleZMinValue = 6.5,
        Details =
        [
            new() { Type = KDetailType.Compressive, Stress = 45.2 }, new() { Type = KDetailType.Compressive, Stress = 41.9 },
            new() { Type = KDetailType.Bending, Stress = 7.1 }, new() { Type = KDetailType.Bending, Stress = 6.0 }
        ]
    };

    /// <summary>
    /// The first detail meets the HRB400E rule inserted in the rebar test (ReL 450 ≥ 400, At 24.5 ≥
    /// 16), and the second falls short on both (390, 15).
    /// </summary>
    private static WRecordEto WEvent(Guid commissionId, string materialType) => new()
    {
        RecordId = commissionId, SampleId = Guid.NewGuid(), CommissionRecordId = CommissionRecordId, MaterialType = materialType,
        Details = [new() { FeLLoad = 141.4, ReL = 450, FmLoad = 194.2, Rm = 618, At = 24.5, Agt = 12 }, new() { ReL = 390, Rm = 600, At = 15, Agt = 8 }]
    };

    [Fact]
    public async Task K_event_fills_a_sample_row_with_judged_and_numbered_results_and_a_repeat_updates_it()
    {
        var commission = await CreateCommissionAsync(TestRoomCommissionType.CzjgjwlgcZdjcqk, "JC-01-0001", [], d =>
        {
            d.SampleNumber = "YP-1";
            d.ReportDate = new DateTime(2026, 12, 1);
        });
        await CallAsync<IKClientRepository, KClient>(r => r.InsertAsync(new KClient { CommissionRecordId = CommissionRecordId, CreatorCompany = "一工区" }, true));
        var eventData = KEvent(commission.Id, 28);
        // The same event, with one SampleId, is published twice. It must leave a single row
        // updated in place rather than a second row, as Assert.Single below checks.
        await PublishAsync(eventData);
        await PublishAsync(eventData);

        var sample = Assert.Single((await CommissionAsync(s => s.GetAsync(commission.Id))).SampleInfoList);
        // TestingDate comes from the commission's ReportDate, in the 2026年12月01日 form, and
        // CommissionUnit comes from the KClient row.
        Assert.Equal((28, "YP-1", "一工区", "2026年12月01日"), (sample.Age, sample.SampleNumber, sample.CommissionUnit, sample.TestingDate));
        Assert.Equal(["KYQD", "KZQD"], sample.TestItemList.Select(t => t.TestItemCode).Order());
        Assert.All(sample.TestItemList, t => Assert.Equal(2, t.TestClassificationList.Count));
        Assert.Equal(["28d-单块值-1 45.2 ≥42.5 合格", "28d-单块值-2 41.9 ≥42.5 不合格"], Entries(sample, "KYQD", "28d-DKZ"));
        // The average row is (45.2 + 41.9) / 2 = 43.55, shown as 43.6 and judged against the same
        // 42.5.
        Assert.Equal(["28d-平均值-1 43.6 ≥42.5 合格"], Entries(sample, "KYQD", "28d-PJZ"));
        Assert.Equal(["28d-单块值-1 7.1 ≥6.5 合格", "28d-单块值-2 6.0 ≥6.5 不合格"], Entries(sample, "KZQD", "28d-DKZ"));
    }

    [Fact]
    public async Task K_event_fills_classifications_only_for_ages_3_and_28()
    {
        var commission = await CreateCommissionAsync(TestRoomCommissionType.CzjgjwlgcZdjcqk, "JC-01-0001", []);
        var threeDays = KEvent(commission.Id, 3);
        var sevenDays = KEvent(commission.Id, 7);
        await PublishAsync(threeDays);
        await PublishAsync(sevenDays);

        // The 7-day event still produces both test items, but only ages 3 and 28 get
        // classification rows. Each label starts with the age, as 3d- here.
        Assert.Equal(["3d-单块值-1 45.2 ≥42.5 合格", "3d-单块值-2 41.9 ≥42.5 不合格"], Entries(await SampleAsync(commission.Id, threeDays.SampleId), "KYQD", "3d-DKZ"));
        var week = await SampleAsync(commission.Id, sevenDays.SampleId);
        Assert.Equal(2, week.TestItemList.Count);
        Assert.All(week.TestItemList, t => Assert.Empty(t.TestClassificationList));
    }

    [Fact]
    public async Task W_event_judges_rebar_by_the_rule_of_its_material_or_passes_it_without_one()
    {
        var commission = await CreateCommissionAsync(TestRoomCommissionType.钢筋原材料检测, "HT-01-0001", [], d => d.SampleNumber = "YP-2");
        await CallAsync<IWClientRepository, WClient>(r => r.InsertAsync(new WClient { CommissionRecordId = CommissionRecordId, CreatorCompany = "二工区" }, true));
        // Of these arguments, the figures asserted below use 400 as the ReL minimum, 1.25 as the
        // R0m/ReL minimum, 1.05 as the R0eL/ReL ceiling and 16 as the elongation minimum.
        await CallAsync<IWRuleRepository, WRule>(r => r.InsertAsync(new WRule(Guid.NewGuid(), "HRB400E", "GB/T 1499.2", 400, 540, 1.25, 1.05, 16, 9), true));
        var ruled = WEvent(commission.Id, "HRB400E");
        // No WRule exists for HRB500E, so the rows of this sample keep their results but have an
        // empty requirement and the verdict 合格.
        var unruled = WEvent(commission.Id, "HRB500E");
        await PublishAsync(ruled);
        await PublishAsync(unruled);

        var sample = await SampleAsync(commission.Id, ruled.SampleId);
        Assert.Equal(("YP-2", "二工区"), (sample.SampleNumber, sample.CommissionUnit));
        Assert.Equal("LSXN", Assert.Single(sample.TestItemList).TestItemCode);
        Assert.Equal(["下屈服强度-强度-1 450.0 ≥400 合格", "下屈服强度-强度-2 390.0 ≥400 不合格"], Entries(sample, "LSXN", "XQFQD-QD"));
        Assert.Equal(["断后伸长率-1 24.5 ≥16 合格", "断后伸长率-2 15.0 ≥16 不合格"], Entries(sample, "LSXN", "A"));
        Assert.Equal(["R0m/ReL-1 1.5 ≥1.25 合格", "R0m/ReL-2 1.5 ≥1.25 合格"], Entries(sample, "LSXN", "R0mReL"));
        // The shown ratios fit ReL divided by the rule's 400. 450/400 = 1.125 gives 1.1, which is
        // above the 1.05 ceiling and so fails. 390/400 = 0.975 gives 1.0, which passes.
        Assert.Equal(["R0eL/ReL-1 1.1 ≤1.05 不合格", "R0eL/ReL-2 1.0 ≤1.05 合格"], Entries(sample, "LSXN", "R0eLReL"));
        Assert.Equal(["下屈服强度-强度-1 450.0  合格", "下屈服强度-强度-2 390.0  合格"], Entries(await SampleAsync(commission.Id, unruled.SampleId), "LSXN", "XQFQD-QD"));
    }

    [Fact]
    public async Task W_event_builds_its_test_item_by_the_commission_type()
    {
        // Each call makes a fresh commission of the given type and publishes one W event to it. It
        // returns item:classification codes sorted, so the comparison ignores order.
        async Task<List<string>> CodesAsync(TestRoomCommissionType type)
        {
            var commission = await CreateCommissionAsync(type, "HT-01-0001", []);
            var eventData = WEvent(commission.Id, "1860");
            await PublishAsync(eventData);
            return (await SampleAsync(commission.Id, eventData.SampleId)).TestItemList
                .SelectMany(t => t.TestClassificationList.Select(c => $"{t.TestItemCode}:{c.Code}")).Order().ToList();
        }

        Assert.Equal(["JTJXKLQD:JXHZ", "JTJXKLQD:KLQDSCHZ"], await CodesAsync(TestRoomCommissionType.钢筋接头极限抗拉强度));
        Assert.Equal(["LSXN:JCJG-HZ", "LSXN:JCJG-QD"], await CodesAsync(TestRoomCommissionType.钢绞线拉力试验));
        // A W event on this commission type yields no classification rows at all.
        Assert.Empty(await CodesAsync(TestRoomCommissionType.CzjgjwlgcZdjcqk));
    }

    [Fact]
    public async Task Y_event_stores_the_coefficient_the_representative_value_and_the_percent_of_design_strength()
    {
        var commission = await CreateCommissionAsync(TestRoomCommissionType.CzjgjwlgcZdjcqk, "JC-01-0001", []);
        // The padded lowercase ' c30 ' still yields design strength 30. The stresses 30.2, 31.5
        // and 29.9 average 30.53, shown as 30.5, and 30.53 / 30 ≈ 101.8 % is stored as 102.
        var eventData = new YRecordEto
        {
            RecordId = commission.Id, SampleId = Guid.NewGuid(), StrengthLevel = " c30 ",
            Details = [new() { Load = 679.5, Stress = 30.2, Coefficient = "0.95" }, new() { Load = 708.8, Stress = 31.5 }, new() { Load = 672.8, Stress = 29.9 }]
        };
        await PublishAsync(eventData);
        // An event with no details still produces its HSXS row, with the coefficient 1 when none
        // is given.
        var empty = new YRecordEto { RecordId = commission.Id, SampleId = Guid.NewGuid(), StrengthLevel = "C30" };
        await PublishAsync(empty);

        var sample = await SampleAsync(commission.Id, eventData.SampleId);
        Assert.Equal(["组试件抗压强度代表值-1 30.5  "], Entries(sample, "KYQD", "ZSJKYQDDBZ"));
        Assert.Equal(["达到设计强度-1 102  "], Entries(sample, "KYQD", "DDSJQD"));
        Assert.Equal(["换算系数-1 0.95  "], Entries(sample, "KYQD", "HSXS"));
        Assert.Equal(3, Entries(sample, "KYQD", "PHHZ").Count);
        Assert.Equal(["换算系数-1 1  "], Entries(await SampleAsync(commission.Id, empty.SampleId), "KYQD", "HSXS"));
    }
}
