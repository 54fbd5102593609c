using Volo.Abp.Guids;
using Zalvotia.Ics.TestRoomGalsario.Records;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.EventHandlers;

/// <summary>
/// The steps that the W and Y record event services share, as K's does them: a repeated event
/// updates the rows it made before.
/// </summary>
public static class RecordEventExtensions
{
    /// <summary>
    /// The sample row of the record (the commission) and sample, made and saved when missing.
    /// </summary>
    public static async Task<TestRoomCommissionSampleInfo> FindOrInsertAsync(this ITestRoomCommissionSampleInfoRepository repository,
        IGuidGenerator guidGenerator, Guid recordId, Guid sampleId)
    {
        return await repository.FirstOrDefaultAsync(d => d.TestRoomRecordId == recordId && d.CommissionSampleId == sampleId)
            ?? await repository.InsertAsync(new TestRoomCommissionSampleInfo(guidGenerator.Create())
            {
                CommissionSampleId = sampleId,
                TestRoomRecordId = recordId,
                TestRoomCommissionId = recordId
            }, true);
    }

    /// <summary>
    /// Fills the sample row from the event's record (the commission), the event and its client.
    /// </summary>
    public static void SetRecord(this TestRoomCommissionSampleInfo sample, TestRoomCommission record,
        Guid commissionRecordId, string code, string name, string creatorCompany)
    {
        sample.CommissionRecordId = commissionRecordId;
        sample.CommissionSampleNumber = code;
        sample.SampleBaseInfo = name;
        sample.SampleBaseInfoEn = name;
        sample.SampleNumber = record.SampleNumber;
        sample.CommissionUnit = creatorCompany;
        sample.CommissionSampleLocation = creatorCompany;
        sample.SampleMoldingDate = record.HandleDate;
        sample.TestingDate = record.ReportDate?.ToString("yyyy年MM月dd日");
    }

    /// <summary>
    /// Stores the built test items of a sample, matched by test item code; the entries of each
    /// classification (same Code) are numbered and replace those it kept.
    /// </summary>
    public static async Task SaveTestItemsAsync(this ITestRoomCommissionSampleInfoTestItemRepository repository,
        IGuidGenerator guidGenerator, TestRoomCommissionSampleInfo sample, List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto> testItemList)
    {
        var testItems = await repository.GetListAsync(d => d.TestRoomCommissionSampleInfoId == sample.Id, includeDetails: true);
        foreach (var item in testItemList)
        {
            var testItem = testItems.FirstOrDefault(d => d.TestItemCode == item.TestItemCode);
            if (null == testItem)
            {
                testItem = await repository.InsertAsync(new TestRoomCommissionSampleInfoTestItem(guidGenerator.Create())
                {
                    TestRoomCommissionSampleInfoId = sample.Id,
                    TestItemCode = item.TestItemCode,
                    TestItemName = item.TestItemName
                }, true);
            }

            testItem.IsQualified = item.IsQualified;
            testItem.CommissionRecordId = sample.CommissionRecordId;
            testItem.CommissionSampleId = sample.CommissionSampleId;
            await repository.UpdateAsync(testItem, true);

            foreach (var group in item.TestClassificationList.GroupBy(d => d.Code))
            {
                var classification = testItem.TestClassificationList.FirstOrDefault(d => d.Code == group.Key);
                if (null == classification)
                {
                    classification = new TestRoomCommissionTestClassification(guidGenerator.Create())
                    {
                        TestRoomCommissionSampleInfoTestItemId = testItem.Id,
                        Code = group.Key,
                        TestClassification = group.First().TestClassification ?? ""
                    };
                    testItem.TestClassificationList.Add(classification);
                }

                var entries = group.ToList();
                for (var i = 0; i < entries.Count; i++)
                {
                    entries[i].TestClassification = classification.TestClassification + "-" + (i + 1);
                }
                classification.SaveListInfo(entries);
            }
        }
    }
}
