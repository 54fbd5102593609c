/*
 * Turns one record event into a stored sample entry with a compressive-strength test item. DoAsync
 * finds or inserts the sample-info entity for the event's record and sample ids and loads the
 * commission record. It also looks up the client by commission record id and passes all of these
 * to SetRecord. It then saves the test item built by GetHNTKYQDTestItemList. GetDesignStress maps
 * the strength grade to the design value that the percent entry divides by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvotia.Ics.TestRoom.Clients;
using Zalvotia.Ics.TestRoom.Records;
using Zalvotia.Ics.TestRoom.Records.Etos;
using Zalvotia.Ics.TestRoomGalsario.Records;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Uow;

namespace Zalvotia.Ics.TestRoomGalsario.EventHandlers;

/// <summary>
/// With UnitOfWork(true) the class's virtual methods run in a transactional unit of work, so the
/// entity insert, the SetRecord changes and the test-item save in DoAsync share one transaction.
/// </summary>
[UnitOfWork(true)]
public class YRecordEventAppService : TestRoomGalsarioAppService, ITransientDependency
{
    private readonly ITestRoomCommissionRepository RecordRepository;
    private readonly ITestRoomCommissionSampleInfoRepository Repository;
    private readonly ITestRoomCommissionSampleInfoTestItemRepository TestItemRepository;
    private readonly IYClientRepository YClientRepository;
    private readonly IYDetailRepository DetailRepository;
    public YRecordEventAppService(
        ITestRoomCommissionRepository recordRepository,
        ITestRoomCommissionSampleInfoRepository repository,
        ITestRoomCommissionSampleInfoTestItemRepository testItemRepository,
        IYClientRepository yClientRepository,
        IYDetailRepository detailRepository
        )
    {
        RecordRepository = recordRepository;
        Repository = repository;
        TestItemRepository = testItemRepository;
        YClientRepository = yClientRepository;
        DetailRepository = detailRepository;
    }

    public virtual async Task DoAsync(YRecordEto eventData)
    {
        // GuidGenerator is passed so that a new entity can be given an id when none matches the
        // record and sample ids.
        var entity = await Repository.FindOrInsertAsync(GuidGenerator, eventData.RecordId, eventData.SampleId);
        // The record is read before SetRecord, which takes it as an argument.
        var record = await RecordRepository.GetAsync(eventData.RecordId);
        // FirstOrDefaultAsync yields null when no client matches, and the ?. on the next line then
        // passes a null creator company.
        var client = await YClientRepository.FirstOrDefaultAsync(d => d.CommissionRecordId == eventData.CommissionRecordId);
        entity.SetRecord(record, eventData.CommissionRecordId, eventData.Code, eventData.Name, client?.CreatorCompany);

        // The items are built from the same event and saved against the entity only after
        // SetRecord has filled it.
        await TestItemRepository.SaveTestItemsAsync(GuidGenerator, entity, GetHNTKYQDTestItemList(eventData));
    }
    
    /// <summary>
    /// Builds the single compressive-strength test item for one record. Entries go in a fixed
    /// order: one load per detail, one stress per detail, then the conversion factor, the group
    /// representative value and the percent of design strength.
    /// </summary>
    protected virtual List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto> GetHNTKYQDTestItemList(YRecordEto eventData)
    {
        // The classification list starts empty, and the steps below append to it in the order the
        // summary gives.
        var item = new CreateUpdateTestRoomCommissionSampleInfoTestItemDto
        {
            TestItemCode = "KYQD",
            TestItemName = "抗压强度",
            TestClassificationList = new List<CreateTestRoomCommissionTestClassificationDto>
            {
            }
        };
        // One load entry is added per detail, formatted to one decimal, so 452.37 becomes "452.4".
        // With no details, no load or stress entries are added.
        foreach (var d in eventData.Details)
        {
            item.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto
            {
                Code = "PHHZ",
                TestClassification = "破坏荷载",
                DetectionResult = d.Load.ToString("0.0")
            });
        }

        // 抗压强度
        foreach (var d in eventData.Details)
        {
            item.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto
            {
                Code = "KYQD", 
                TestClassification = "抗压强度",
                DetectionResult = d.Stress.ToString("0.0"),
            });
        }

        // This is the first detail. Its Coefficient is read, and "1" is sent when it is null or
        // there is no detail.
        var firstDetail = eventData.Details.FirstOrDefault();
        item.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto
        {
            Code = "HSXS",
            TestClassification = "换算系数",
            DetectionResult = firstDetail?.Coefficient ?? "1",
        });
        //（试件平均值/设计值）×100%
        var average = Convert.ToInt32(eventData.Details.Sum(d => d.Stress) / Math.Max(eventData.Details.Count, 1) * 10) / 10d;
        // An unrecognised grade yields 0 here, and no percent is sent.
        var designStress = GetDesignStress(eventData.StrengthLevel); // 单位 mpa
        item.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto
        {
            Code = "ZSJKYQDDBZ",
            TestClassification = "组试件抗压强度代表值",
            DetectionResult = average.ToString("0.0"),
        });
        // For average 31.2 and C30 this is 104, sent as "104". With a design stress of 0 the
        // double division gives Infinity or NaN rather than throwing, and the ternary below sends
        // "" instead.
        var percent = average / designStress*100;
        item.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto
        {
            Code = "DDSJQD",
            TestClassification = "达到设计强度",
            DetectionResult = designStress > 0 ? percent.ToString("0") : "",
        });
        return new List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>{
            item,
        };
    }

    /// <summary>
    /// strengthLevel must not be null, because Trim is called on it. Case and surrounding spaces
    /// are ignored, so " c30 " gives 30, while "C12" or "C100" gives 0.
    /// </summary>
    private double GetDesignStress(string strengthLevel)
    {
        var dictionary = new Dictionary<string, double>();
        // Builds the 18 grades C10, C15, …, C95, each mapped to its number. The map is rebuilt on
        // every call.
        for (var i = 10; i < 100; i += 5)
        {
            dictionary.Add($"C{i}", i);
        }
        var level = strengthLevel.Trim().ToUpper();
        if (dictionary.ContainsKey(level))
        {
            return dictionary[level];
        }
        return 0;
    }
}
