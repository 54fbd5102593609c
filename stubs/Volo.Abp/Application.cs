// Stand-in for ABP's Volo.Abp.Ddd.Application packages, which are not served: the application
// service bases and DTOs that this module calls. Sign-in is not rebuilt: policy names are kept and
// no user is checked.
using System.Linq.Dynamic.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Guids;
using Volo.Abp.Linq;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Settings;

namespace Volo.Abp.Application
{
    [DependsOn(typeof(AbpEventBusModule))]
    public class AbpDddApplicationModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddConventionalRegistrar(new Services.ApplicationServiceConventionalRegistrar());
        }
    }
}

namespace Volo.Abp.Application.Dtos
{
    public class EntityDto<TKey>
    {
        public TKey Id { get; set; }
    }

    public class ListResultDto<T>
    {
        public IReadOnlyList<T> Items { get; set; }

        public ListResultDto(IReadOnlyList<T> items)
        {
            Items = items;
        }
    }

    public class PagedResultDto<T> : ListResultDto<T>
    {
        public long TotalCount { get; set; }

        public PagedResultDto(long totalCount, IReadOnlyList<T> items) : base(items)
        {
            TotalCount = totalCount;
        }
    }

    public class PagedAndSortedResultRequestDto
    {
        public int SkipCount { get; set; }
        /// <summary>
        /// Nothing bounds this value in the stub, unlike ABP, whose request DTO rejects a
        /// MaxResultCount below 1 or above its limit of 1000 when the input is validated.
        /// </summary>
        public int MaxResultCount { get; set; } = 10;
        public string? Sorting { get; set; }
    }
}

namespace Volo.Abp.Application.Services
{
    /// <summary>
    /// Registers application services as transient and sets LazyServiceProvider on each new
    /// instance, which ABP does by property injection.
    /// </summary>
    public class ApplicationServiceConventionalRegistrar : ConventionalRegistrarBase
    {
        public override void AddType(IServiceCollection services, Type type)
        {
            if (!typeof(ApplicationService).IsAssignableFrom(type) || IsConventionalRegistrationDisabled(type))
            {
                return;
            }

            foreach (var serviceType in GetExposedServiceTypes(type))
            {
                services.RemoveAll(serviceType);
                services.AddTransient(serviceType, serviceType == type
                    ? provider =>
                    {
                        var service = (ApplicationService)ActivatorUtilities.CreateInstance(provider, type);
                        service.LazyServiceProvider = provider.GetRequiredService<IAbpLazyServiceProvider>();
                        return service;
                    }
                    : provider => provider.GetRequiredService(type));
            }
        }
    }

    public abstract class ApplicationService
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

        protected Type? LocalizationResource { get; set; }

        protected Type? ObjectMapperContext { get; set; }

        protected IObjectMapper ObjectMapper => ObjectMapperContext == null
            ? LazyServiceProvider.GetRequiredService<IObjectMapper>()
            : (IObjectMapper)LazyServiceProvider.GetRequiredService(typeof(IObjectMapper<>).MakeGenericType(ObjectMapperContext));

        protected IStringLocalizer L => LazyServiceProvider.GetRequiredService<IStringLocalizerFactory>().Create(LocalizationResource!);

        protected ISettingProvider SettingProvider => LazyServiceProvider.GetRequiredService<ISettingProvider>();

        protected IGuidGenerator GuidGenerator => LazyServiceProvider.GetRequiredService<IGuidGenerator>();

        protected ILogger Logger => LazyServiceProvider.GetRequiredService<ILoggerFactory>().CreateLogger(GetType().FullName!);

        protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.GetRequiredService<IAsyncQueryableExecuter>();
    }

    public interface ICrudAppService<TEntityDto, in TKey, in TGetListInput, in TCreateInput, in TUpdateInput>
    {
        Task<TEntityDto> GetAsync(TKey id);
        Task<PagedResultDto<TEntityDto>> GetListAsync(TGetListInput input);
        Task<TEntityDto> CreateAsync(TCreateInput input);
        Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input);
        Task DeleteAsync(TKey id);
    }

    public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        : ApplicationService, ICrudAppService<TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        where TEntity : Entity<TKey>
    {
        protected IRepository<TEntity, TKey> Repository { get; }

        protected IRepository<TEntity, TKey> ReadOnlyRepository => Repository;

        protected virtual string? GetPolicyName { get; set; }
        protected virtual string? GetListPolicyName { get; set; }
        protected virtual string? CreatePolicyName { get; set; }
        protected virtual string? UpdatePolicyName { get; set; }
        protected virtual string? DeletePolicyName { get; set; }

        protected CrudAppService(IRepository<TEntity, TKey> repository)
        {
            Repository = repository;
        }

        public virtual async Task<TEntityDto> GetAsync(TKey id)
        {
            return await MapToGetOutputDtoAsync(await GetEntityByIdAsync(id));
        }

        public virtual async Task<PagedResultDto<TEntityDto>> GetListAsync(TGetListInput input)
        {
            var query = await CreateFilteredQueryAsync(input);
            var totalCount = await AsyncExecuter.CountAsync(query);
            if (input is PagedAndSortedResultRequestDto paging)
            {
                if (!paging.Sorting.IsNullOrWhiteSpace())
                {
                    query = query.OrderBy(paging.Sorting!);
                }
                query = query.Skip(paging.SkipCount).Take(paging.MaxResultCount);
            }
            var entities = await AsyncExecuter.ToListAsync(query);
            return new PagedResultDto<TEntityDto>(totalCount, await MapToGetListOutputDtosAsync(entities));
        }

        public virtual async Task<TEntityDto> CreateAsync(TCreateInput input)
        {
            // The mapped entity is inserted with whatever Id the mapping gives it and no tenant,
            // unlike ABP's CrudAppService, which first gives an empty Guid key a new value from
            // GuidGenerator and sets the current tenant.
            var entity = ObjectMapper.Map<TCreateInput, TEntity>(input);
            await Repository.InsertAsync(entity, autoSave: true);
            return await MapToGetOutputDtoAsync(entity);
        }

        public virtual async Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input)
        {
            var entity = await GetEntityByIdAsync(id);
            await MapToEntityAsync(input, entity);
            await Repository.UpdateAsync(entity, autoSave: true);
            return await MapToGetOutputDtoAsync(entity);
        }

        public virtual async Task DeleteAsync(TKey id)
        {
            await Repository.DeleteAsync(id, autoSave: true);
        }

        /// <summary>
        /// Sign-in is not rebuilt: no user is checked against UpdatePolicyName.
        /// </summary>
        protected virtual Task CheckUpdatePolicyAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual async Task<TEntity> GetEntityByIdAsync(TKey id)
        {
            return await Repository.GetAsync(id);
        }

        protected virtual async Task MapToEntityAsync(TUpdateInput updateInput, TEntity entity)
        {
            ObjectMapper.Map(updateInput, entity);
        }

        protected virtual async Task<IQueryable<TEntity>> CreateFilteredQueryAsync(TGetListInput input)
        {
            return await ReadOnlyRepository.GetQueryableAsync();
        }

        protected virtual async Task<TEntityDto> MapToGetOutputDtoAsync(TEntity entity)
        {
            return ObjectMapper.Map<TEntity, TEntityDto>(entity);
        }

        protected virtual async Task<List<TEntityDto>> MapToGetListOutputDtosAsync(List<TEntity> entities)
        {
            return ObjectMapper.Map<List<TEntity>, List<TEntityDto>>(entities);
        }
    }
}
