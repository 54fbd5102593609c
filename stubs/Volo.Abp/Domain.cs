// Stand-in for ABP's Volo.Abp.Ddd.Domain package, which is not served: entities, the repository
// contract and the async query executer that this module calls.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Linq;

namespace Volo.Abp.Domain.Entities
{
    public abstract class Entity<TKey>
    {
        public virtual TKey Id { get; protected set; }

        protected Entity() { }

        protected Entity(TKey id)
        {
            Id = id;
        }
    }

    /// <summary>
    /// ABP's AggregateRoot also carries ExtraProperties and a ConcurrencyStamp; this one adds
    /// nothing to Entity.
    /// </summary>
    public abstract class AggregateRoot<TKey> : Entity<TKey>
    {
        protected AggregateRoot() { }

        protected AggregateRoot(TKey id) : base(id) { }
    }

    public class EntityNotFoundException : AbpException
    {
        public EntityNotFoundException(Type entityType, object? id)
            : base($"There is no such an entity. Entity type: {entityType.FullName}, id: {id}") { }
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey> where TEntity : Entity<TKey>
    {
        IAsyncQueryableExecuter AsyncExecuter { get; }

        /// <exception cref="EntityNotFoundException">no entity has that id</exception>
        Task<TEntity> GetAsync(TKey id, bool includeDetails = true);

        Task<List<TEntity>> GetListAsync(bool includeDetails = false);

        Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false);

        Task<IQueryable<TEntity>> GetQueryableAsync();

        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false);

        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false);

        /// <summary>Deletes the entity with that id; an unknown id deletes nothing.</summary>
        Task DeleteAsync(TKey id, bool autoSave = false);
    }

    public static class RepositoryAsyncExtensions
    {
        public static async Task<TEntity?> FirstOrDefaultAsync<TEntity, TKey>(this IRepository<TEntity, TKey> repository, Expression<Func<TEntity, bool>> predicate)
            where TEntity : Entity<TKey>
        {
            return await repository.AsyncExecuter.FirstOrDefaultAsync((await repository.GetQueryableAsync()).Where(predicate));
        }
    }
}

namespace Volo.Abp.Linq
{
    public interface IAsyncQueryableExecuter
    {
        Task<int> CountAsync<T>(IQueryable<T> queryable);
        Task<List<T>> ToListAsync<T>(IQueryable<T> queryable);
        Task<T?> FirstOrDefaultAsync<T>(IQueryable<T> queryable);
    }

    /// <summary>Runs the queries through EF Core, the only query provider here.</summary>
    public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
    {
        /// <summary>
        /// Every call goes to EF Core's async extensions, which throw for an IQueryable not backed
        /// by EF Core, such as a list's AsQueryable(). ABP's executer runs such queries
        /// synchronously instead.
        /// </summary>
        public Task<int> CountAsync<T>(IQueryable<T> queryable) => queryable.CountAsync();

        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable) => queryable.ToListAsync();

        public Task<T?> FirstOrDefaultAsync<T>(IQueryable<T> queryable) => queryable.FirstOrDefaultAsync();
    }
}
