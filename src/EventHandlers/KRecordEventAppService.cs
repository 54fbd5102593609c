/*
 * Upserts a sample-info row and its test-item and test-classification rows from one KRecordEto
 * event, all inside one transactional unit of work. DoAsync finds or creates the sample by record
 * id and sample id. It copies event fields plus values from the commission record and the client,
 * then asks GetSNWTDTestItemList for the test items to write. That helper turns the event's
 * compressive and bending details into per-value and average classification DTOs, each with a pass
 * or fail judgment. DoAsync then matches items by test item code and classifications by code,
 * creates any that are missing, and numbers the entries within each code.
 */
using Zalvotia.Ics.TestRoom.Clients;
using Zalvotia.Ics.TestRoom.Records;
using Zalvotia.Ics.TestRoom.Records.Etos;
using Zalvotia.Ics.TestRoomGalsario.Records;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.BlobStoring;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Uow;

namespace Zalvotia.Ics.TestRoomGalsario.EventHandlers
{
    /// <summary>
    /// Injected as a transient service and called directly with an event payload; its only state is
    /// the injected repositories.
    /// </summary>
    public class KRecordEventAppService : TestRoomGalsarioAppService
        , ITransientDependency
    {
        private readonly ITestRoomCommissionRepository RecordRepository;
        /// <summary>
        /// Despite its generic name, this is the sample-info repository that DoAsync upserts into.
        /// </summary>
        private readonly ITestRoomCommissionSampleInfoRepository Repository;        
        private readonly ITestRoomCommissionSampleInfoTestItemRepository TestItemRepository;
        private readonly IKClientRepository ClientRepository;
        private readonly IKDetailRepository DetailRepository;

        public KRecordEventAppService(ITestRoomCommissionRepository recordRepository
            , ITestRoomCommissionSampleInfoRepository repository
            , ITestRoomCommissionSampleInfoTestItemRepository testItemRepository
            , IKClientRepository clientRepository
            , IKDetailRepository detailRepository
            )
        {
            RecordRepository = recordRepository;
            Repository = repository;
            TestItemRepository = testItemRepository;
            ClientRepository = clientRepository;
            DetailRepository = detailRepository;
        }

        /// <summary>
        /// All inserts and updates below share one transaction, so a failure anywhere also rolls
        /// back a newly inserted sample row. UpdateAsync is never called for the sample entity, so
        /// its later field changes are left to this unit of work to persist.
        /// </summary>
        [UnitOfWork(isTransactional: true)]
        public virtual async Task DoAsync(KRecordEto eventData)
        {
            // The pair of record id and sample id identifies a sample row, so a repeated event for
            // the same pair updates that row instead of adding a duplicate.
            var entity = await Repository.FirstOrDefaultAsync(d => d.TestRoomRecordId == eventData.RecordId && d.CommissionSampleId == eventData.SampleId);
            if (null == entity)
            {
                entity = new TestRoomCommissionSampleInfo(GuidGenerator.Create());
                entity.CommissionSampleId = eventData.SampleId;
                entity.TestRoomRecordId = eventData.RecordId;
                // The commission id is filled with the same record id as TestRoomRecordId.
                entity.TestRoomCommissionId = eventData.RecordId;
                // Saved at once with autoSave, so the row and its Id exist before test items
                // reference entity.Id.
                entity = await Repository.InsertAsync(entity, true);
            }

            entity.CommissionRecordId = eventData.CommissionRecordId;
            entity.CommissionSampleNumber = eventData.Code;                                    
            entity.SampleBaseInfo = eventData.Name;
            entity.SampleBaseInfoEn = eventData.Name;

            var record = await RecordRepository.GetAsync(eventData.RecordId);
            if (null != record)
            {
                entity.SampleNumber = record.SampleNumber;
            }
                        
            var details = await DetailRepository.GetListByRecordIdAsync(eventData.RecordId);
            // The client is matched on the commission record id just copied from the event; when
            // none matches, the two client-derived fields below become null.
            var client = await ClientRepository.FirstOrDefaultAsync(d => d.CommissionRecordId == entity.CommissionRecordId);

            entity.SampleBaseInfo = eventData.Name;
            entity.SampleBaseInfoEn = eventData.Name;            
            entity.Age = eventData.Age;
            entity.DesignValue = eventData.RuleValue;
            entity.SampleComponentCategory = eventData.RuleName;            
            entity.CommissionUnit = client?.CreatorCompany;
            entity.CommissionSampleLocation = client?.CreatorCompany;
            entity.SampleMoldingDate = record.HandleDate;
            // A missing report date leaves TestingDate null; otherwise the date becomes a string
            // in the year-month-day pattern shown.
            entity.TestingDate = record?.ReportDate == null ? null : record?.ReportDate.Value.ToString("yyyy年MM月dd日");
            

            var testItemList = new List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>();
            testItemList.AddRange(GetSNWTDTestItemList(entity, eventData));

            // The list is empty only when the event carries no details, and then the existing test
            // items are left untouched.
            if (testItemList.Count > 0)
            {
                // includeDetails loads each item's TestClassificationList, which the lookup by
                // code further down depends on.
                var testItems = await TestItemRepository.GetListAsync(d => d.TestRoomCommissionSampleInfoId == entity.Id, includeDetails: true);
                foreach (var item in testItemList)
                {
                    // Items are matched by code, so each code maps either to the first existing
                    // row for this sample or to a newly inserted one.
                    var testItem = testItems.FirstOrDefault(d => d.TestItemCode == item.TestItemCode);
                    if (null == testItem)
                    {
                        testItem = new TestRoomCommissionSampleInfoTestItem(GuidGenerator.Create());
                        testItem.TestRoomCommissionSampleInfoId = entity.Id;
                        testItem.TestItemCode = item.TestItemCode;
                        testItem.TestItemName = item.TestItemName;
                        testItem = await TestItemRepository.InsertAsync(testItem, true);
                    }

                    testItem.IsQualified = item.IsQualified;
                    testItem.CommissionRecordId = eventData.CommissionRecordId;
                    testItem.CommissionSampleId = eventData.SampleId;
                    testItem = await TestItemRepository.UpdateAsync(testItem, true);

                    // All single values for one age share a code and form one group, while the
                    // average forms its own group of one.
                    var groups = item.TestClassificationList.GroupBy(d => d.Code);
                    foreach (var group in groups)
                    {
                        var classification = testItem.TestClassificationList.FirstOrDefault(d => d.Code == group.Key);
                        if (null == classification)
                        {
                            classification= new TestRoomCommissionTestClassification(GuidGenerator.Create());
                            classification.TestRoomCommissionSampleInfoTestItemId = testItem.Id;
                            classification.Code = group.Key;
                            // A new classification takes its label from the first DTO in the
                            // group, while an existing one keeps its stored label; that label is
                            // then used for numbering.
                            classification.TestClassification = group.FirstOrDefault()?.TestClassification ?? "";
                            // Added to the loaded collection rather than through a repository, and
                            // after the item's UpdateAsync call, so saving it rests on the unit of
                            // work.
                            testItem.TestClassificationList.Add(classification);

                        }

                        var entries=group.ToList();
                        int i = 1;
                        foreach (var entry in entries)
                        {
                            // Example: a group of three single values under the label '3d-单块值'
                            // yields the entry labels '3d-单块值-1', '3d-单块值-2' and '3d-单块值-3'. The
                            // counter restarts at 1 for each group.
                            entry.TestClassification = classification.TestClassification + "-" + i;
                            i++;
                        }

                        classification.SaveListInfo(entries);
                      
                    }

                }
            }
        }

        /// <summary>
        /// 获得水泥物理性能检测项目节点集合
        /// </summary>
        /// <returns></returns>
        protected virtual List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto> GetSNWTDTestItemList(TestRoomCommissionSampleInfo entity,KRecordEto input)
        {
            var testItemList = new List<CreateUpdateTestRoomCommissionSampleInfoTestItemDto>();           

            // With no details, no items are returned. With details, both items are returned even
            // when the age matches neither value, and in that case their classification lists stay
            // empty.
            if (input.Details.Count > 0)
            {
                var kItem = new CreateUpdateTestRoomCommissionSampleInfoTestItemDto()
                {
                    TestItemCode = "KYQD",
                    TestItemName = "抗压强度",
                    TestClassificationList = new List<CreateTestRoomCommissionTestClassificationDto>()
                };

                var zItem= new CreateUpdateTestRoomCommissionSampleInfoTestItemDto()
                {
                    TestItemCode = "KZQD",
                    TestItemName = "抗折强度",
                    TestClassificationList = new List<CreateTestRoomCommissionTestClassificationDto>()
                };

                // Only an event age equal to one of these values produces classifications, and
                // each one is prefixed with that age, e.g. '28d-DKZ'.
                int[] ages = new int[] { 3, 28 };
                foreach (var age in ages)
                {
                    if (input.Age == age)
                    {
                        // Compressive details fill the KYQD item and are judged against
                        // RuleYMinValue; bending details below fill KZQD and are judged against
                        // RuleZMinValue.
                        var kDetails = input.Details.Where(d => d.Type == TestRoom.Enums.KDetailType.Compressive).ToList();                        
                        if (kDetails.Count > 0)
                        {
                            foreach (var detail in kDetails)
                            {
                                kItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto
                                {
                                    Code = $"{age}d-DKZ",
                                    TestClassification = $"{age}d-单块值",                                   
                                    DetectionResult = FormatFloat(detail.Stress),
                                    StandardRequirements = "≥" + FormatFloat(input.RuleYMinValue),
                                    SingleItemJudgment = detail.Stress >= input.RuleYMinValue ? "合格" : "不合格"
                                });

                            }

                            // Example: stresses of 30.0, 32.0 and 34.0 with RuleYMinValue 32.5
                            // give an average of 32.0. The result is '32.0' with the requirement
                            // '≥32.5' and the fail label, even though one single value passes.
                            var avgV= kDetails.Average(d => d.Stress);
                            kItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto
                            {
                                Code = $"{age}d-PJZ",
                                TestClassification = $"{age}d-平均值",
                                DetectionResult = FormatFloat(avgV),
                                StandardRequirements = "≥" + FormatFloat(input.RuleYMinValue),
                                SingleItemJudgment = avgV >= input.RuleYMinValue ? "合格" : "不合格"
                            });
                        }

                        var zDetails = input.Details.Where(d => d.Type == TestRoom.Enums.KDetailType.Bending).ToList();
                        if (zDetails.Count > 0)
                        {
                            foreach (var detail in zDetails)
                            {
                                zItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto
                                {
                                    Code = $"{age}d-DKZ",
                                    TestClassification = $"{age}d-单块值",                                   
                                    DetectionResult = FormatFloat(detail.Stress),
                                    StandardRequirements = "≥" + FormatFloat(input.RuleZMinValue),
                                    SingleItemJudgment = detail.Stress >= input.RuleZMinValue ? "合格" : "不合格"
                                });
                            }

                            var avgV = zDetails.Average(d => d.Stress);
                            zItem.TestClassificationList.Add(new CreateTestRoomCommissionTestClassificationDto
                            {
                                Code = $"{age}d-PJZ",
                                TestClassification = $"{age}d-平均值",
                                DetectionResult = FormatFloat(avgV),
                                StandardRequirements = "≥" + FormatFloat(input.RuleZMinValue),
                                SingleItemJudgment = avgV >= input.RuleZMinValue ? "合格" : "不合格"
                            });
                        }
                    }
                }
                
                testItemList.AddRange(new[] { kItem,zItem});
            }

            return testItemList;
        }

        private string FormatFloat(double v)
        {
            // The '0.0' format rounds to one decimal place, so 32.46 becomes '32.5' and 7 becomes
            // '7.0'. The judgments compare the unrounded values.
            return v.ToString("0.0");
        }
    }
}
