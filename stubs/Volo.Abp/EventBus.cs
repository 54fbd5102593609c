// Stand-in for ABP's Volo.Abp.EventBus packages, which are not served: an in-process distributed
// event bus, as ABP's local one. Handlers are found among the registered services; each runs in
// its own scope and unit of work.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.Uow;

namespace Volo.Abp.EventBus.Distributed
{
    public interface IDistributedEventHandler<in TEvent>
    {
        Task HandleEventAsync(TEvent eventData);
    }

    public interface IDistributedEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class;
    }

    public class AbpDistributedEventBusOptions
    {
        public List<Type> Handlers { get; } = new();
    }

    public class AbpEventBusModule : AbpModule
    {
        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            var handlers = context.Services
                .Select(descriptor => descriptor.ImplementationType)
                .Where(type => type != null && type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDistributedEventHandler<>)))
                .Distinct()
                .ToList();
            Configure<AbpDistributedEventBusOptions>(options => options.Handlers.AddRange(handlers!));
        }
    }

    public class LocalDistributedEventBus : IDistributedEventBus, ISingletonDependency
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly AbpDistributedEventBusOptions _options;

        public LocalDistributedEventBus(IServiceScopeFactory scopeFactory, IOptions<AbpDistributedEventBusOptions> options)
        {
            _scopeFactory = scopeFactory;
            _options = options.Value;
        }

        public async Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class
        {
            foreach (var handlerType in _options.Handlers.Where(typeof(IDistributedEventHandler<TEvent>).IsAssignableFrom))
            {
                await using var scope = _scopeFactory.CreateAsyncScope();
                var handler = (IDistributedEventHandler<TEvent>)scope.ServiceProvider.GetRequiredService(handlerType);
                // Handlers run in turn at publish time. A throwing handler ends the loop, so later
                // handlers never run and its unit of work is not saved. ABP's event bus runs every
                // handler and then rethrows.
                await handler.HandleEventAsync(eventData);
                await scope.ServiceProvider.GetRequiredService<UnitOfWork>().CompleteAsync();
            }
        }
    }
}
