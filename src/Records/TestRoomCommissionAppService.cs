/*
 * Manages test-room commission records through the standard create, read, update and delete flow,
 * and adds defaults for a new form, report updates and an upload to the external Galsario service.
 * Reads go through GetEntityByIdAsync, which loads sample rows in OrderNum order and attaches
 * their test items; UpdateReportAsync uses the same loader. GetDefaultAsync builds an unsaved
 * form, and its two numbering methods scan saved records for the highest number with the same
 * prefix. SubmitReportAsync reads a commission and pushes commission data, commission file, report
 * data and report file, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.TestRoom;

using Zalvotia.Ics.TestRoomGalsario;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;
using Microsoft.Extensions.DependencyInjection;
using Zalvotia.Ics.TestRoomGalsario.Galsario;
using Zalvotia.Ics.TestRoomGalsario.Galsario.Dtos;
using Zalvotia.Ics.TestRoomGalsario.Infos;
using Zalvotia.Ics.TestRoomGalsario.Enums;
using Microsoft.Extensions.Logging;
using Zalvotia.Ics.TestRoomGalsario.Localization;

namespace Zalvotia.Ics.TestRoomGalsario.Records
{
    public class TestRoomCommissionAppService : CrudAppService<TestRoomCommission, TestRoomCommissionDto, Guid, TestRoomCommissionGetListInput, CreateTestRoomCommissionDto, UpdateTestRoomCommissionDto>, ITestRoomCommissionAppService
    {
        /// <summary>
        /// Reading a single record and listing records share one permission, while create, update
        /// and delete each need their own child permission.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "TestRoomGalsario.TestRoomCommission";
        protected override string GetListPolicyName { get; set; } = "TestRoomGalsario.TestRoomCommission";
        protected override string CreatePolicyName { get; set; } = "TestRoomGalsario.TestRoomCommission.Create";
        protected override string UpdatePolicyName { get; set; } = "TestRoomGalsario.TestRoomCommission.Update";
        protected override string DeletePolicyName { get; set; } = "TestRoomGalsario.TestRoomCommission.Delete";

        private readonly ITestRoomCommissionRepository _repository;

        /// <summary>
        /// These services are resolved from LazyServiceProvider each time the property is read, so
        /// the constructor only needs the main repository.
        /// </summary>
        private ITestRoomCommissionSampleInfoRepository SampleInfoRepository => LazyServiceProvider.GetRequiredService<ITestRoomCommissionSampleInfoRepository>();
        private ITestRoomCommissionSampleInfoTestItemRepository TestItemRepository => LazyServiceProvider.GetRequiredService<ITestRoomCommissionSampleInfoTestItemRepository>();

        private ITestRoomGalsarioFileAppService FileService => LazyServiceProvider.GetRequiredService<ITestRoomGalsarioFileAppService>();
        private IGalsarioApiService ApiService => LazyServiceProvider.GetRequiredService<IGalsarioApiService>();

        public TestRoomCommissionAppService(ITestRoomCommissionRepository repository) : base(repository)
        {
            _repository = repository;
            // Sets the resource behind L, which supplies the entrust and sample titles and the
            // submit success message.
            LocalizationResource = typeof(TestRoomGalsarioResource);

        }

        protected override async Task<TestRoomCommission> GetEntityByIdAsync(Guid id)
        {
            // Loads the commission with its details, then reorders its sample rows so position
            // matches OrderNum, which MapToEntityAsync relies on.
            var entity = await _repository.GetAsync(id, true);

            entity.SampleInfoList = entity.SampleInfoList.OrderBy(d => d.OrderNum).ToList();
            foreach (var item in entity.SampleInfoList)
            {
                // Test items are fetched with one query per sample row and replace whatever the
                // detail load put there.
                item.TestItemList = await TestItemRepository.GetListAsync(_ => _.TestRoomCommissionSampleInfoId == item.Id, true);
            }


            return entity;

        }


        protected override async Task MapToEntityAsync(UpdateTestRoomCommissionDto updateInput, TestRoomCommission entity)
        {

             // The company name and both titles are set before the base mapping, so the titles
             // come from the Type the entity already has.
             entity.ConstructionCompany = await SettingProvider.GetOrNullAsync("Ics.TestRoomGalsario.DefTestCompanyName");
             entity.EntrustTitle = L[$"TestRoomCommissionType.{entity.Type}"];
             entity.SampleTitle = L[$"TestRoomCommissionTypeReport.{entity.Type}"];
             await base.MapToEntityAsync(updateInput, entity);
             var sampleInfoList = (await SampleInfoRepository.GetListAsync(_ => _.TestRoomCommissionId == entity.Id, true)).OrderBy(d => d.OrderNum).ToList();
             // Input rows and stored rows are paired by position after sorting by OrderNum. Rows
             // beyond the shorter list are left alone: with 4 stored rows and 2 input rows, only
             // rows 1 and 2 change.
             for (int i = 0; i < sampleInfoList.Count && i < updateInput.SampleInfoList.Count; i++)
             {
                 ObjectMapper.Map(updateInput.SampleInfoList[i], sampleInfoList[i]);
             }
             entity.SampleInfoList = sampleInfoList;
             foreach (var item in entity.SampleInfoList)
             {
                 // A sample row with no SampleNumber loses its test items, which are replaced by
                 // an empty list.
                 if (string.IsNullOrEmpty(item.SampleNumber))
                 {
                     if (item.TestItemList!=null && item.TestItemList.Count > 0)
                     {
                         item.TestItemList = new List<TestRoomCommissionSampleInfoTestItem>();
                     }

                 }
             }


        }


        protected override async Task<IQueryable<TestRoomCommission>> CreateFilteredQueryAsync(TestRoomCommissionGetListInput input)
        {
            var queryable = await base.CreateFilteredQueryAsync(input);

            // Each filter is a substring match and is skipped when its input is null or
            // whitespace.
            queryable = queryable
                .WhereIf(!input.EntrustNumber.IsNullOrWhiteSpace(), _ => _.EntrustNumber.Contains(input.EntrustNumber))
                .WhereIf(!input.ContractNumber.IsNullOrWhiteSpace(), _ => _.ContractNumber.Contains(input.ContractNumber))
               ;

            return queryable;
        }

        public virtual async Task<TestRoomCommissionDto> GetDefaultAsync(TestRoomCommissionType type)
        {
            // Builds an unsaved form. Settings that are not configured come back as null, and both
            // numbers are computed from saved records at call time without storing anything.
            return new TestRoomCommissionDto()
            {
                Type = type,
                EntrustTitle=L[$"TestRoomCommissionType.{type}"],


                TestCompanyName = await SettingProvider.GetOrNullAsync("Ics.TestRoomGalsario.DefTestCompanyName"),

                TesterPartyPromise = await SettingProvider.GetOrNullAsync("Ics.TestRoomGalsario.DefTesterPartyPromise"),
                PrincipalPromise = await SettingProvider.GetOrNullAsync("Ics.TestRoomGalsario.DefPrincipalPromise"),
                Remark = await SettingProvider.GetOrNullAsync("Ics.TestRoomGalsario.DefRemark"),
                AgencyAddress = await SettingProvider.GetOrNullAsync("Ics.TestRoomGalsario.DefAgencyAddress"),
                AgencyContactsPhone = await SettingProvider.GetOrNullAsync("Ics.TestRoomGalsario.DefAgencyContactsPhone"),

                EntrustSerialNumber= await GetNewEntrustSerialNumberAsync(),
                

                EntrustNumber = await GetNewEntrustNumberAsync("JC-Z2024-0326"),

                SampleInfoList = new List<TestRoomCommissionSampleInfoDto>(type==TestRoomCommissionType.CzjgjwlgcZdjcqk?
                    new List<TestRoomCommissionSampleInfoDto>() { 
                        new TestRoomCommissionSampleInfoDto() {
                        // This commission type starts with two sample rows carrying age groups "3"
                        // and "28". Every other type gets four blank rows numbered 1 to 4.
                        OrderNum=1,
                        AgeGroup="3"
                        },
                        new TestRoomCommissionSampleInfoDto()
                        {
                        OrderNum=2,
                        AgeGroup="28"
                        }
                    }:
                    Enumerable.Range(0, 4).Select(i => new TestRoomCommissionSampleInfoDto()
                {
                    OrderNum = i + 1,
                }).ToList())
            };
        }




        public virtual async Task<string> SubmitReportAsync(Guid id)
        {
            // GetAsync applies the read permission and loads through GetEntityByIdAsync. Samples
            // without a SampleNumber are then dropped, so they are never sent.
            var dto = await GetAsync(id);
            dto.SampleInfoList = dto.SampleInfoList.Where(d => !string.IsNullOrEmpty(d.SampleNumber)).ToList();

            // Each service response is only logged and never checked, so the method always returns
            // the success message unless a call throws.
            var rs = await ApiService.SyncCommissionUploadAsync(ObjectMapper.Map<TestRoomCommissionDto, SyncCommissionUploadInputDto>(dto));
            Logger.LogInformation(rs);

            if (!string.IsNullOrEmpty(dto.FilePath))
            {
                // A file is uploaded only when its path is set and the file service returns bytes.
                // Type 0 marks the commission file and Type 1 the report file, both keyed by
                // EntrustNumber.
                var bytes = await FileService.GetBytesAsync(dto.FilePath);
                if (bytes != null)
                {
                    rs = await ApiService.CommissionOrReportUploadAsync(new CommissionOrReportUploadDto()
                    {
                        FileBytes = bytes,
                        FileName = dto.FileName,
                        Number = dto.EntrustNumber,
                        Type = 0,
                    });

                    Logger.LogInformation(rs);

                }
            }

             rs = await ApiService.SyncReportUploadAsync(ObjectMapper.Map<TestRoomCommissionDto, SyncReportUploadInputDto>(dto));

            Logger.LogInformation(rs);

            if (!string.IsNullOrEmpty(dto.ReportFilePath))
            {
                var bytes = await FileService.GetBytesAsync(dto.ReportFilePath);

                if (bytes != null)
                {
                    rs = await ApiService.CommissionOrReportUploadAsync(new CommissionOrReportUploadDto()
                    {
                        FileBytes = bytes,
                        FileName = dto.ReportFileName,
                        Number = dto.EntrustNumber,
                        Type = 1,
                    });

                    Logger.LogInformation(rs);

                }
            }

            return L["TestRoomCommissionSubmitReportSuccessfully"];
        }

        public virtual async Task<TestRoomCommissionDto> UpdateReportAsync(Guid id, UpdateReportTestRoomCommissionDto input)
        {
            // This is a custom method, so it checks the update permission itself.
            await CheckUpdatePolicyAsync();
            var entity = await GetEntityByIdAsync(id);

          // The report file is replaced only when a new path is given. The fields below are always
          // overwritten, even with null.
          if (!string.IsNullOrEmpty(input.ReportFilePath))
            {
                entity.ReportFilePath = input.ReportFilePath;
                entity.ReportFileName = input.ReportFileName;
            }
    
            entity.SubmissionSign = input.SubmissionSign;
            entity.TestDate = input.TestDate;
            entity.IssuanceDate = input.IssuanceDate;
            entity.TestConclusion = input.TestConclusion;
            entity.TestEquipment = input.TestEquipment;

            await Repository.UpdateAsync(entity);

            return await MapToGetOutputDtoAsync(entity);
        }


        public virtual async Task<string> GetNewEntrustSerialNumberAsync()
        {
            // The prefix carries the current year, so numbering starts again at 0001 each year.
            var prefix = $"TZFZ-{DateTime.Today.Year}-";
            // Ordering descending by string finds the highest suffix only while all suffixes have
            // the same width, which the four-digit output keeps.
            var q = (await _repository.GetQueryableAsync()).Where(_ => _.EntrustSerialNumber.StartsWith(prefix)).OrderByDescending(_=>_.EntrustSerialNumber);


            var entity = await _repository.AsyncExecuter.FirstOrDefaultAsync(q);

            if (entity != null && !string.IsNullOrEmpty(entity.EntrustSerialNumber))
            {
                // Prefixing "1" keeps leading zeros through the integer round trip: "0042" becomes
                // 10042, then 10043, and dropping the first digit gives "0043". After "9999",
                // 19999 becomes 20000 and the result is "0000". A suffix that does not parse falls
                // through to "0001".
                if (int.TryParse("1" + entity.EntrustSerialNumber.Replace(prefix, ""), out int number))
                {
                    return prefix + (number + 1).ToString().Substring(1);
                }
            }

            return prefix + "0001";
        }

        public virtual async Task<string> GetNewEntrustNumberAsync(string contractNumber)
        {
            var prefix = $"{contractNumber}-";
            // The same scheme as the serial number, but the prefix is the given contract number
            // plus a dash. GetDefaultAsync passes "JC-Z2024-0326".
            var q = (await _repository.GetQueryableAsync()).Where(_ => _.EntrustNumber.StartsWith(prefix)).OrderByDescending(_ => _.EntrustNumber);

            var entity = await _repository.AsyncExecuter.FirstOrDefaultAsync(q);

            if (entity != null && !string.IsNullOrEmpty(entity.EntrustNumber))
            {
                if (int.TryParse("1" + entity.EntrustNumber.Replace(prefix, ""), out int number))
                {
                    return prefix + (number + 1).ToString().Substring(1);
                }
            }

            return prefix + "0001";
        }
    }


}
