/*
 * Turns an incoming W record event into a stored sample with its test items. DoAsync gets or
 * creates the sample info for the event's record and sample ids, loads the commission record,
 * looks up an optional client, copies record fields onto the sample, then saves a test item list
 * chosen by the record's type, all in one transactional unit of work. Each type's builder turns
 * the event details into classification rows formatted by FormatFloat, adding requirement text and
 * pass or fail results from a rule found by material type. A separate builder does the same for
 * compressive strength from Y event details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvotia.Ics.TestRoom.Clients;
using Zalvotia.Ics.TestRoom.Records.Etos;
using Zalvotia.Ics.TestRoom.Rules;
using Zalvotia.Ics.TestRoomGalsario.Enums;
using Zalvotia.Ics.TestRoomGalsario.Records;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;
using Zalvotia.Ics.TestRoom.Records;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using Volo.Abp.Guids;

namespace Zalvotia.Ics.TestRoomGalsario.EventHandlers;

/// <summary>
/// Registered as transient and marked for a unit of work, so repository reads and writes in one
/// call share a single unit of work.
/// </summary>
[UnitOfWork]
public class WRecordEventAppService : TestRoomGalsarioAppService
    , ITransientDependency
{
    /// <summary>
    /// Repositories are set once by the constructor and only read afterwards.
    /// </summary>
    private readonly ITestRoomCommissionRepository RecordRepository;
    private readonly ITestRoomCommissionSampleInfoRepository SampleInfoRepository;
    private readonly ITestRoomCommissionSampleInfoTestItemRepository TestItemRepository;
    private readonly IWClientRepository ClientRepository;
    private readonly IWRuleRepository RuleRepository;
    private readonly IWDetailRepository DetailRepository;

    public WRecordEventAppService(
        ITestRoomCommissionRepository recordRepository,
        ITestRoomCommissionSampleInfoRepository sampleInfoRepository,
        ITestRoomCommissionSampleInfoTestItemRepository testItemRepository,
        IWClientRepository clientRepository,
        IWRuleRepository ruleRepository,
        IWDetailRepository detailRepository
    )
    {
        RecordRepository = recordRepository;
        SampleInfoRepository = sampleInfoRepository;
        TestItemRepository = testItemRepository;
        ClientRepository = clientRepository;
        RuleRepository = ruleRepository;
        DetailRepository = detailRepository;
    }

    /// <summary>
    /// Transactional, so the sample changes and the test item save commit together or roll back
    /// together; if GetAsync cannot find the record it throws, and nothing from this event is kept.
    /// </summary>
    [UnitOfWork(isTransactional: true)]
    public virtual async Task DoAsync(WRecordEto eventData)
    {
        // GuidGenerator is passed in so that any new row gets its id from the application's
        // generator.
        var entity = await SampleInfoRepository.FindOrInsertAsync(GuidGenerator, eventData.RecordId, eventData.SampleId);
        var record = await RecordRepository.GetAsync(eventData.RecordId);
        // The client is optional: if no client matches the commission record id, null is passed as
        // the creator company.
        var client = await ClientRepository.FirstOrDefaultAsync(d => d.CommissionRecordId == eventData.CommissionRecordId);
        entity.SetRecord(record, eventData.CommissionRecordId, eventData.Code, eventData.Name, client?.CreatorCompany);

        // The builder is chosen by the loaded record's type, so the record has to be fetched
        // before this line, and the list is saved against the sample entity.
        await TestItemRepository.SaveTestItemsAsync(GuidGenerator, entity, await GetTestItemListAsync(record.Type, eventData));
    }


    /// <summary>
    /// Builds one compressive strength test item with a failure load row and a strength row for
    /// each detail, then a coefficient row, a representative value row and a percent of design
    /// strength row. For three details that is 3 + 3 + 1 + 1 + 1 = 9 rows.
    /// </summary>
    protected virtual List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto> GetHNTKYQDTestItemList(YRecordEto eventData)
    {
        CreateUpdateTestRoomCommissionSampleInfoTestItemDto testItem = new CreateUpdateTestRoomCommissionSampleInfoTestItemDto()
        {
            TestItemCode = "KYQD",
            TestItemName = "抗压强度",
            TestClassificationList = new List<CreateTestRoomCommissionTestClassificationDto>()
        };

        // The details are walked twice, so all load rows come before all strength rows instead of
        // alternating with them.
        foreach (YDetailEto item in eventData.Details)
            testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
            {
                Code = "PHHZ",
                TestClassification = "破坏荷载",
                DetectionResult = item.Load.ToString("0.0"),
            });

        foreach (YDetailEto item in eventData.Details)
            testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
            {
                Code = "KYQD",
                TestClassification = "抗压强度",
                DetectionResult = item.Stress.ToString("0.0")
            });

        // The first detail's coefficient. With none, or no detail, it is reported as "1".
        YDetailEto firstDetail = eventData.Details.FirstOrDefault();
        testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
        {
            Code = "HSXS",
            TestClassification = "换算系数",
            DetectionResult = firstDetail?.Coefficient ?? "1",
        });

        // The stress total is divided by the number of details and kept to one decimal. Example:
        // 30.2 + 31.5 + 29.9 = 91.6, /3 = 30.533, *10 = 305.33, Convert.ToInt32 gives 305, /10
        // gives 30.5.
        double average = Convert.ToInt32(eventData.Details.Sum(d => d.Stress) / Math.Max(eventData.Details.Count, 1) * 10) / 10d;
        // An unknown grade gives 0 here, and the percent row below checks for that.
        double designStress = GetDesignStress(eventData.StrengthLevel);
        testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
        {
            Code = "ZSJKYQDDBZ",
            TestClassification = "组试件抗压强度代表值",
            DetectionResult = average.ToString("0.0"),
        });

        // This is a percentage of the design strength. Example: 30.5 / 30 * 100 = 101.67, shown as
        // "102". A grade that is not listed gives none.
        double percent = average / designStress * 100;

        // With a design stress of 0 the percent is infinite or NaN, so the row is left empty
        // rather than printing that value.
        testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
        {
            Code = "DDSJQD",
            TestClassification = "达到设计强度",
            DetectionResult = designStress > 0 ? percent.ToString("0") : "",
        });

        return new List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>() { testItem };
    }
    /// <summary>
    /// Looks up a grade name such as " c30 ", which is trimmed and upper-cased to C30 and gives 30;
    /// names outside the table, such as C32 or C100, give 0.
    /// </summary>
    private double GetDesignStress(string strengthLevel)
    {
        Dictionary<string, double> dictionary = new Dictionary<string, double>();

        // The table is rebuilt on every call and holds 18 entries, C10 through C95 in steps of 5.
        for (int d = 10; d < 100; d += 5)
            dictionary.Add($"C{d}", d);

        string level = strengthLevel.Trim().ToUpper();

        if (dictionary.ContainsKey(level))
            return dictionary[level];

        return 0;
    }

    /// <summary>
    /// Picks a builder by commission type; any other type yields an empty list, which DoAsync then
    /// passes on to be saved.
    /// </summary>
    protected virtual async Task<List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>> GetTestItemListAsync(TestRoomCommissionType type, WRecordEto input)
    {
        return type switch
        {
            TestRoomCommissionType.钢筋接头极限抗拉强度 => await GetGJJXLJTWTDTestItemListAsync(input),
            TestRoomCommissionType.钢筋原材料检测 => await GetGJYCLJCWTDTestItemListAsync(input),
            TestRoomCommissionType.钢绞线拉力试验 => await GetGJHJJTJYWTDTestItemListAsync(input),
            _ => new List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>()
        };
    }
    /// <summary>
    /// Steel bar joint tensile test: with no details it returns an empty list. Otherwise it returns
    /// one item whose limit load and measured strength rows alternate, two rows per detail.
    /// </summary>
    protected virtual async Task<List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>> GetGJJXLJTWTDTestItemListAsync(WRecordEto input)
    {
        var testItemList = new List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>();

        if (input.Details.Count > 0)
        {
            CreateUpdateTestRoomCommissionSampleInfoTestItemDto testItem = new()
            {
                TestItemCode = "JTJXKLQD",
                TestItemName = "接头极限抗拉强度",
                TestClassificationList = new List<CreateTestRoomCommissionTestClassificationDto>()
            };

            // Every row carries the same requirement text, and its judgment is the fixed pass
            // value, whatever the measured numbers are.
            const string judgment = "f0mst≥fstk钢筋拉断 或 f0mst≥1.10fstk";
            foreach (var item in input.Details)
            {
                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    Code = "JXHZ",
                    TestClassification = "极限荷载",
                    DetectionResult = FormatFloat(item.FmLoad),
                    StandardRequirements = judgment,
                    SingleItemJudgment = "合格",
                });

                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    Code = "KLQDSCHZ",
                    TestClassification = "抗拉强度实测荷载f0mst",
                    DetectionResult = FormatFloat(item.Rm),
                    StandardRequirements = judgment,
                    SingleItemJudgment = "合格",
                });
            }

            testItemList.Add(testItem);
        }

        return testItemList;
    }

    protected virtual async Task<List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>> GetGJYCLJCWTDTestItemListAsync(WRecordEto input)
    {
        var testItemList = new List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>();

        WRule? rule = await RuleRepository.GetByNameAsync(input.MaterialType);
        // With no rule for the material type, a rule built from zeros and empty strings is used
        // instead, so the rows below can read limits without null checks.
        rule ??= new WRule(Guid.Empty, "", "", 0, 0, 0, 0, 0, 0);

        // With no details, no test item is added and the list stays empty.
        if (input.Details.Count > 0)
        {
            CreateUpdateTestRoomCommissionSampleInfoTestItemDto testItem = new CreateUpdateTestRoomCommissionSampleInfoTestItemDto()
            {
                TestItemCode = "LSXN",
                TestItemName = "拉伸性能",
                TestClassificationList = new List<CreateTestRoomCommissionTestClassificationDto>()
            };

            // 下屈服强度-荷载
            foreach (var item in input.Details)
                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    Code = "XQFQD-HZ",
                    TestClassification = "下屈服强度-荷载",
                    DetectionResult = FormatFloat(item.FeLLoad),
                });

            // Requirement text appears only when the rule minimum is positive, but the judgment
            // compares either way: with MinReL 400 and ReL 385.0 the row shows "≥400" and fails.
            foreach (var item in input.Details)
            {
                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    Code = "XQFQD-QD",
                    TestClassification = "下屈服强度-强度",
                    DetectionResult = FormatFloat(item.ReL),
                    StandardRequirements = rule.MinReL > 0 ? "≥" + rule.MinReL.ToString() : "",
                    SingleItemJudgment = item.ReL < rule.MinReL ? "不合格" : "合格",
                });
            }

            // 抗拉强度-荷载
            foreach (var item in input.Details)
            {
                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    Code = "KLQD-HZ",
                    TestClassification = "抗拉强度-荷载",
                    DetectionResult = FormatFloat(item.FmLoad),
                });
            }

            foreach (var item in input.Details)
            {
                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    Code = "KLQD-QD",
                    TestClassification = "抗拉强度-强度",
                    DetectionResult = FormatFloat(item.Rm),
                    StandardRequirements = rule.MinRm > 0 ? "≥" + rule.MinRm.ToString() : "",
                    SingleItemJudgment = item.Rm < rule.MinRm ? "不合格" : "合格",
                });
            }

            // The ratio of measured tensile strength to measured yield strength for each detail:
            // Rm 570 and ReL 430 give 1.3256, shown as "1.3".
            foreach (var item in input.Details)
            {
                double value = item.Rm / item.ReL;
                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    Code = "R0mR0eL",
                    TestClassification = "R0m/R0eL",
                    DetectionResult = FormatFloat(value),
                    StandardRequirements = rule.MinRmReL > 0 ? "≥" + rule.MinRmReL.ToString() : "",
                    SingleItemJudgment = value < rule.MinRmReL ? "不合格" : "合格",
                });
            }
            foreach (var item in input.Details)
            {
                // Tensile strength to the rule's minimum ReL; 0 when the rule sets no minimum.
                double value = rule.MinReL > 0 ? item.Rm / rule.MinReL : 0;
                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    Code = "R0mReL",
                    TestClassification = "R0m/ReL",
                    DetectionResult = FormatFloat(value),
                    StandardRequirements = rule.MinRmReL > 0 ? "≥" + rule.MinRmReL.ToString() : "",
                    SingleItemJudgment = value < rule.MinRmReL ? "不合格" : "合格",
                });
            }
            foreach (var item in input.Details)
            {
                // Measured yield strength over the rule's minimum: ReL 460 with MinReL 400 gives
                // 1.15, and a missing minimum gives 0.
                double value = rule.MinReL > 0 ? item.ReL / rule.MinReL : 0;
                // Unlike the minimum checks, this is an upper bound and is judged only when
                // MaxRelRel is positive. A limit of 0 or less always passes.
                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    Code = "R0eLReL",
                    TestClassification = "R0eL/ReL",
                    DetectionResult = FormatFloat(value),
                    StandardRequirements = rule.MaxRelRel > 0 ? "≤" + rule.MaxRelRel.ToString() : "",
                    SingleItemJudgment = rule.MaxRelRel > 0 && value > rule.MaxRelRel ? "不合格" : "合格",
                });
            }

            // 断后伸长率
            foreach (var item in input.Details)
            {
                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    Code = "A",
                    TestClassification = "断后伸长率",
                    DetectionResult = FormatFloat(item.At),
                    StandardRequirements = rule.MinA > 0 ? "≥" + rule.MinA.ToString() : "",
                    SingleItemJudgment = item.At < rule.MinA ? "不合格" : "合格",
                });
            }

            foreach (var item in input.Details)
            {
                testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
                {
                    TestClassification = "最大力总延伸率",
                    DetectionResult = FormatFloat(item.Agt),
                    StandardRequirements = rule.MinAgt > 0 ? "≥" + rule.MinAgt.ToString() : "",
                    SingleItemJudgment = item.Agt < rule.MinAgt ? "不合格" : "合格",
                });
            }

            // All rows go into one item, grouped by measure: with two details there are 2 rows for
            // each of nine measures, 18 in all.
            testItemList.Add(testItem);
        }

        return testItemList;
    }

    /// <summary>
    /// Strand tensile test: unlike the other steel builders, it returns one item even with no
    /// details, in which case the item has no rows.
    /// </summary>
    protected virtual async Task<List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>> GetGJHJJTJYWTDTestItemListAsync(WRecordEto input)
    {
        WRule? rule = await RuleRepository.GetByNameAsync(input.MaterialType);

        CreateUpdateTestRoomCommissionSampleInfoTestItemDto testItem = new CreateUpdateTestRoomCommissionSampleInfoTestItemDto()
        {
            TestItemCode = "LSXN",
            TestItemName = "拉伸性能",
            TestClassificationList = new List<CreateTestRoomCommissionTestClassificationDto>()
        };

        foreach (var item in input.Details)
        {
            testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
            {
                Code = "JCJG-HZ",
                TestClassification = "荷载",
                DetectionResult = FormatFloat(item.FmLoad),
            });

            // A missing rule counts as a minimum of 0, which gives no requirement text, and Rm is
            // then judged against 0.
            double minRm = rule?.MinRm ?? 0;
            testItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto()
            {
                Code = "JCJG-QD",
                TestClassification = "强度",
                StandardRequirements = minRm > 0 ? "≥" + minRm.ToString() : "",
                DetectionResult = FormatFloat(item.Rm),
                SingleItemJudgment = item.Rm < minRm ? "不合格" : "合格",
            });
        }

        return new List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>(1) { testItem };
    }

    /// <summary>
    /// Formats with one decimal in the current culture: 1.3256 gives "1.3" and 12 gives "12.0".
    /// </summary>
    private string FormatFloat(double v)
    {
        return v.ToString("0.0");
    }
}
