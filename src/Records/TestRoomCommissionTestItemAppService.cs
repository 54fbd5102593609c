/*
 * Application service for commission test items that inherits create, read, update, delete and
 * paged listing from the ABP CRUD base over the injected repository. It sets the permission names
 * for the write operations and narrows the paged list with optional filters. It also adds an
 * unpaged list of every item of one type.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;
using Zalvotia.Ics.TestRoomGalsario.Enums;

namespace Zalvotia.Ics.TestRoomGalsario.Records
{
    public class TestRoomCommissionTestItemAppService : CrudAppService<
            TestRoomCommissionTestItem, //The TestRoomCommissionTestItem entity
            TestRoomCommissionTestItemDto, //Used to show TestRoomCommissionTestItems
            Guid, //Primary key of the TestRoomCommissionTestItem entity
            TestRoomCommissionTestItemGetListInput, //Used for paging/sorting
            CreateTestRoomCommissionTestItemDto, //Used to create TestRoomCommissionTestItems
            UpdateTestRoomCommissionTestItemDto>, //Used to update TestRoomCommissionTestItems
        ITestRoomCommissionTestItemAppService //implement the ITestRoomCommissionTestItemAppService
    {
        private readonly ITestRoomCommissionTestItemRepository _repository;
        
        public TestRoomCommissionTestItemAppService(ITestRoomCommissionTestItemRepository repository)
            : base(repository)
        {
            _repository = repository;
        }
        /// <summary>
        /// The base class checks these permission names before create, update and delete
        /// respectively.
        /// </summary>
        protected override string? CreatePolicyName { get; set; } = "TestRoomGalsario.TestRoomCommissionTestItem.Create";
        protected override string? UpdatePolicyName { get; set; } = "TestRoomGalsario.TestRoomCommissionTestItem.Update";
        protected override string? DeletePolicyName { get; set; } = "TestRoomGalsario.TestRoomCommissionTestItem.Delete";

        protected override async Task<IQueryable<TestRoomCommissionTestItem>> CreateFilteredQueryAsync(TestRoomCommissionTestItemGetListInput input)
        {
            // WhereIf adds each condition only when its flag is true, so a null Type or blank Name
            // leaves that filter off; for example Name "ab" matches "Cabin" through substring
            // matching.
            return (await base.CreateFilteredQueryAsync(input))
                .WhereIf(input.Type.HasValue, x => x.Type == input.Type)
                .WhereIf(!input.Name.IsNullOrWhiteSpace(), x => x.Name.Contains(input.Name!));
        }



        public async Task<ListResultDto<TestRoomCommissionTestItemDto>> GetAllListAsync(TestRoomCommissionType type)
        {
            // Only the type filter applies here, with no paging or sorting, so every matching row
            // is loaded.
            var data = (await ReadOnlyRepository.GetQueryableAsync()).Where(x => x.Type == type);
            var result = await AsyncExecuter.ToListAsync(data);
            return new ListResultDto<TestRoomCommissionTestItemDto>(
        await MapToGetListOutputDtosAsync(result!)
    );
        }
    }
}
