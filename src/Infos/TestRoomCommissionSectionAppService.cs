/*
 * Provides create, read, update and delete operations for TestRoomCommissionSection entities
 * through ABP's CrudAppService, which checks the permission configured for each operation before
 * running it. List queries start from the base filtered query and narrow it by optional name and
 * code substrings. A separate method returns every entity with no paging.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.TestRoomGalsario.Infos.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Content;
using Zalvotia.Ics.TestRoom.Records;
using System.Linq.Expressions;
using Volo.Abp;

namespace Zalvotia.Ics.TestRoomGalsario.Infos
{
    public class TestRoomCommissionSectionAppService : CrudAppService<TestRoomCommissionSection, TestRoomCommissionSectionDto, Guid, TestRoomCommissionSectionGetListInput, CreateTestRoomCommissionSectionDto, UpdateTestRoomCommissionSectionDto>, ITestRoomCommissionSectionAppService
    {

        /// <summary>
        /// Get and GetList share one read permission, while create, update and delete each need
        /// their own.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "TestRoomGalsario.TestRoomCommissionSection";
        protected override string GetListPolicyName { get; set; } = "TestRoomGalsario.TestRoomCommissionSection";
        protected override string CreatePolicyName { get; set; } = "TestRoomGalsario.TestRoomCommissionSection.Create";
        protected override string UpdatePolicyName { get; set; } = "TestRoomGalsario.TestRoomCommissionSection.Update";
        protected override string DeletePolicyName { get; set; } = "TestRoomGalsario.TestRoomCommissionSection.Delete";

        private readonly ITestRoomCommissionSectionRepository _repository;

        public TestRoomCommissionSectionAppService(ITestRoomCommissionSectionRepository repository)
            : base(repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// 创建条件查询
        /// </summary>
        protected override async Task<IQueryable<TestRoomCommissionSection>> CreateFilteredQueryAsync(TestRoomCommissionSectionGetListInput input)
        {
            var query = await base.CreateFilteredQueryAsync(input);

            // Each filter is applied only when its input is not null or whitespace, so blank
            // inputs return the query unfiltered; for example, Name "ab" with a blank Code matches
            // names containing "ab" with any code.
            return query
                    .WhereIf(!input.Name.IsNullOrWhiteSpace(), x => x.Name.Contains(input.Name))
                        .WhereIf(!input.Code.IsNullOrWhiteSpace(), x => x.Code.Contains(input.Code))
                    ;
        }

        /// <summary>
        /// 获取所有记录
        /// </summary>
        public virtual async Task<ListResultDto<TestRoomCommissionSectionDto>> GetAllListAsync()
        {
            // Loads all rows with no filter, sorting or paging, then maps them with the same
            // list-output mapping that GetList uses.
            var entities = await Repository.GetListAsync();
            return new ListResultDto<TestRoomCommissionSectionDto>(await MapToGetListOutputDtosAsync(entities));
        }


    }
}
