// Stand-in for ABP's Volo.Abp.EntityFrameworkCore and Volo.Abp.Uow packages, which are not served:
// a repository base over a DbContext, and a unit of work per scope that saves its DbContext when the
// request or the event handler completes. EF Core does the storing.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using Volo.Abp.Linq;

namespace Volo.Abp.EntityFrameworkCore
{
    public abstract class AbpDbContext<TDbContext> : DbContext where TDbContext : DbContext
    {
        protected AbpDbContext(DbContextOptions<TDbContext> options) : base(options)
        {
            // As ABP does, an entity added with an empty Guid key gets a new one.
            ChangeTracker.Tracked += (_, e) => SetNewGuidId(e.Entry);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            // Keys are set by the application, so an entity with a key reached through a
            // navigation is inserted, not taken for an existing row.
            foreach (var key in modelBuilder.Model.GetEntityTypes().Select(t => t.FindPrimaryKey()))
            {
                foreach (var property in key?.Properties ?? [])
                {
                    property.ValueGenerated = Microsoft.EntityFrameworkCore.Metadata.ValueGenerated.Never;
                }
            }
        }

        private static void SetNewGuidId(EntityEntry entry)
        {
            if (entry.State == EntityState.Added && entry.Entity is Entity<Guid> { Id: var id } && id == Guid.Empty)
            {
                entry.Property(nameof(Entity<Guid>.Id)).CurrentValue = SequentialGuidGenerator.NewGuid();
            }
        }
    }

    public static class AbpDbContextServiceCollectionExtensions
    {
        public static IServiceCollection AddAbpDbContext<TDbContext>(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
            where TDbContext : DbContext
        {
            services.AddDbContext<TDbContext>(optionsAction);
            return services.AddScoped<DbContext>(provider => provider.GetRequiredService<TDbContext>());
        }
    }

    public abstract class EfCoreRepository<TDbContext, TEntity, TKey> : IRepository<TEntity, TKey>, ITransientDependency
        where TDbContext : DbContext
        where TEntity : Entity<TKey>
    {
        protected TDbContext DbContext { get; }

        protected DbSet<TEntity> DbSet => DbContext.Set<TEntity>();

        public IAsyncQueryableExecuter AsyncExecuter { get; } = new EfCoreAsyncQueryableExecuter();

        protected EfCoreRepository(TDbContext dbContext)
        {
            DbContext = dbContext;
        }

        /// <summary>The entity's navigations included.</summary>
        protected virtual IQueryable<TEntity> WithDetails()
        {
            // Includes every navigation of TEntity, one level deep. ABP's default WithDetails
            // includes none unless a DefaultWithDetailsFunc is configured.
            return DbContext.Model.FindEntityType(typeof(TEntity))!.GetNavigations()
                .Aggregate((IQueryable<TEntity>)DbSet, (query, navigation) => query.Include(navigation.Name));
        }

        public virtual async Task<TEntity> GetAsync(TKey id, bool includeDetails = true)
        {
            // Finds by key, then loads each direct navigation one level deep. A commission's
            // SampleInfoList comes back, but its samples' TestItemList is not loaded by this call.
            // ABP loads only what the configured details function names.
            var entity = await DbSet.FindAsync(id) ?? throw new EntityNotFoundException(typeof(TEntity), id);
            if (includeDetails)
            {
                foreach (var navigation in DbContext.Entry(entity).Navigations)
                {
                    await navigation.LoadAsync();
                }
            }
            return entity;
        }

        public virtual Task<List<TEntity>> GetListAsync(bool includeDetails = false)
        {
            return (includeDetails ? WithDetails() : DbSet).ToListAsync();
        }

        public virtual Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false)
        {
            return (includeDetails ? WithDetails() : DbSet).Where(predicate).ToListAsync();
        }

        public virtual Task<IQueryable<TEntity>> GetQueryableAsync()
        {
            return Task.FromResult<IQueryable<TEntity>>(DbSet);
        }

        public virtual async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false)
        {
            await DbSet.AddAsync(entity);
            await SaveIfAsync(autoSave);
            return entity;
        }

        public virtual async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false)
        {
            if (DbContext.Entry(entity).State == EntityState.Detached)
            {
                DbSet.Update(entity);
            }
            await SaveIfAsync(autoSave);
            return entity;
        }

        public virtual async Task DeleteAsync(TKey id, bool autoSave = false)
        {
            var entity = await DbSet.FindAsync(id);
            if (entity != null)
            {
                DbSet.Remove(entity);
                await SaveIfAsync(autoSave);
            }
        }

        private async Task SaveIfAsync(bool autoSave)
        {
            if (autoSave)
            {
                await DbContext.SaveChangesAsync();
            }
        }
    }
}

namespace Volo.Abp.Uow
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class UnitOfWorkAttribute : Attribute
    {
        public bool? IsTransactional { get; set; }

        public UnitOfWorkAttribute() { }

        public UnitOfWorkAttribute(bool isTransactional)
        {
            IsTransactional = isTransactional;
        }
    }

    /// <summary>
    /// The unit of work of a scope: completing it saves what the scope's DbContexts still hold.
    /// </summary>
    public class UnitOfWork : IScopedDependency
    {
        private readonly IServiceProvider _serviceProvider;

        public UnitOfWork(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Each DbContext saves on its own, with no transaction around them, so a failure in one
        /// leaves earlier saves in place. ABP's transactional unit of work commits or rolls back
        /// them together.
        /// </summary>
        public async Task CompleteAsync()
        {
            foreach (var dbContext in _serviceProvider.GetServices<DbContext>())
            {
                await dbContext.SaveChangesAsync();
            }
        }
    }
}
