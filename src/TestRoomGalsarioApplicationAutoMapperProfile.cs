/*
 * Defines the AutoMapper maps between the commission entities, their create, update and read DTOs,
 * and the DTOs sent when syncing commission and report data. The conversion that recurs is
 * TestItem, which the entity stores as one comma-joined string while the DTOs carry it as a list
 * of strings. Sample test items are flattened from JSON held in each classification's ListInfo.
 */
using Zalvotia.Ics.TestRoomGalsario.Galsario.Dtos;
using Zalvotia.Ics.TestRoomGalsario.Infos;
using Zalvotia.Ics.TestRoomGalsario.Infos.Dtos;
using Zalvotia.Ics.TestRoomGalsario.Records;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario;

public class TestRoomGalsarioApplicationAutoMapperProfile : AutoMapper.Profile
{
    public TestRoomGalsarioApplicationAutoMapperProfile(Volo.Abp.DependencyInjection.IAbpLazyServiceProvider lazyServiceProvider)
    {
        // A null or empty string gives an empty list; otherwise the string is split on commas with
        // empty entries kept, so "A,,B" becomes ["A", "", "B"].
        CreateMap<TestRoomCommission, TestRoomCommissionDto>().ForMember(_ => _.TestItem, opts =>
        {
            opts.MapFrom(
                (s, d) => s.TestItem != null && s.TestItem.Length >= 1
                    ? s.TestItem.Split(",").ToList()
                    : new List<string>()
            );
        });
        // MemberList.Source makes configuration validation require every source member to be
        // mapped. A null or empty list becomes "", and ["A", "B"] becomes "A,B", so an item that
        // itself contains a comma comes back as two items when read.
        CreateMap<CreateTestRoomCommissionDto, TestRoomCommission>(AutoMapper.MemberList.Source).ForMember(_ => _.TestItem, opts =>
        {
            opts.MapFrom((s, d) => s.TestItem != null && s.TestItem.Count >= 1 ? string.Join(",", s.TestItem) : "");
        });
        CreateMap<UpdateTestRoomCommissionDto, TestRoomCommission>(AutoMapper.MemberList.Source).ForMember(_ => _.TestItem, opts =>
        {
            opts.MapFrom((s, d) => s.TestItem != null && s.TestItem.Count >= 1 ? string.Join(",", s.TestItem) : "");
        }).ForMember(_ => _.ReportNumber, opts =>
        {
            opts.MapFrom((s, d) => s.EntrustNumber);
        });
        
        
        CreateMap<TestRoomCommissionSampleInfo, TestRoomCommissionSampleInfoDto>();
        // TestItemList is ignored, so mapping this DTO leaves the entity's TestItemList as it was,
        // or at its default on a new object.
        CreateMap<CreateUpdateTestRoomCommissionSampleInfoDto, TestRoomCommissionSampleInfo>(AutoMapper.MemberList.Source).ForMember(_ => _.TestItemList, opts => { opts.Ignore(); });
        CreateMap<TestRoomCommissionTestItem, TestRoomCommissionTestItemDto>();
        CreateMap<CreateTestRoomCommissionTestItemDto, TestRoomCommissionTestItem>(AutoMapper.MemberList.Source);
        CreateMap<UpdateTestRoomCommissionTestItemDto, TestRoomCommissionTestItem>(AutoMapper.MemberList.Source);
        CreateMap<TestRoomCommissionSampleInfoTestItem, TestRoomCommissionSampleInfoTestItemDto>();
        CreateMap<CreateUpdateTestRoomCommissionSampleInfoTestItemDto, TestRoomCommissionSampleInfoTestItem>(AutoMapper.MemberList.Source);
        CreateMap<TestRoomCommissionTestClassification, TestRoomCommissionTestClassificationDto>();
        CreateMap<CreateTestRoomCommissionTestClassificationDto, TestRoomCommissionTestClassification>(AutoMapper.MemberList.Source);
        CreateMap<UpdateTestRoomCommissionTestClassificationDto, TestRoomCommissionTestClassification>(AutoMapper.MemberList.Source);

        #region  同步组织机构提交数据

        //业务信息
        CreateMap<TestRoomCommissionDto, SyncCommissionUploadInputDto>(AutoMapper.MemberList.Source).ForMember(_ => _.TestItem, opts =>
        {
            opts.MapFrom((s, d) => s.TestItem != null && s.TestItem.Count >= 1 ? string.Join(",", s.TestItem) : "");
        });

        //报告信息
        CreateMap<TestRoomCommissionDto, SyncReportUploadInputDto>(AutoMapper.MemberList.Source).ForMember(_ => _.TestItem, opts =>
        {
            opts.MapFrom((s, d) => s.TestItem != null && s.TestItem.Count >= 1 ? string.Join(",", s.TestItem) : "");
        });
        CreateMap<TestRoomCommissionSampleInfoDto, SyncCommissionUploadSampleInfoListDto>(AutoMapper.MemberList.Source);
        CreateMap<TestRoomCommissionSampleInfoDto, SyncReportUploadInputSampleInfoListDto>(AutoMapper.MemberList.Source);
        
        // Each ListInfo must hold a JSON array of TestClassificationListDto; malformed JSON makes
        // System.Text.Json throw, and a null TestClassificationList makes SelectMany throw.
        CreateMap<TestRoomCommissionSampleInfoTestItemDto, TestItemListDto>(AutoMapper.MemberList.Source).ForMember(_ => _.TestClassificationList, opts =>
        {
            // The result rows are those that each classification keeps in ListInfo, in order.
            opts.MapFrom((s, d) => s.TestClassificationList.SelectMany(c => System.Text.Json.JsonSerializer.Deserialize<List<TestClassificationListDto>>(c.ListInfo)).ToList());
        });
        // A separate direct map from a classification DTO to a result row, used when a
        // classification is mapped on its own rather than through ListInfo.
        CreateMap<TestRoomCommissionTestClassificationDto, TestClassificationListDto>(AutoMapper.MemberList.Source);
        
        #endregion

        #region 授权合同信息与标段端口号

        // Entity-to-DTO maps keep AutoMapper's default destination member checking, while create
        // and update maps check source members.
        CreateMap<Infos.TestRoomCommissionSection, Infos.Dtos.TestRoomCommissionSectionDto>();
        CreateMap<CreateTestRoomCommissionSectionDto, Infos.TestRoomCommissionSection>(AutoMapper.MemberList.Source);
        CreateMap<UpdateTestRoomCommissionSectionDto, Infos.TestRoomCommissionSection>(AutoMapper.MemberList.Source);

        CreateMap<Infos.TestRoomCommissionContract, Infos.Dtos.TestRoomCommissionContractDto>();
        CreateMap<CreateTestRoomCommissionContractDto, Infos.TestRoomCommissionContract>(AutoMapper.MemberList.Source);
        CreateMap<UpdateTestRoomCommissionContractDto, Infos.TestRoomCommissionContract>(AutoMapper.MemberList.Source);
        #endregion
        
        
    }
}
