/*
 * Wires the application layer into its ABP dependencies and makes AutoMapper the object mapper for
 * this module. The profile needs a lazy service provider, so it is added through a configurator
 * instead of being registered by type.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.BlobStoring;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.TestRoomGalsario;

[DependsOn(
    typeof(TestRoomGalsarioDomainModule),
    typeof(TestRoomGalsarioApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule)
    )]
[DependsOn(typeof(TestRoom.TestRoomApplicationModule))]
[DependsOn(typeof(AbpBlobStoringModule))]
public class TestRoomGalsarioApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Binds the mapper to this module's context, which is the ObjectMapperContext the service
        // base sets.
        context.Services.AddAutoMapperObjectMapper<TestRoomGalsarioApplicationModule>();

        Configure<AbpAutoMapperOptions>(options =>
        {
            // Runs as the mapper configuration is built, resolving the provider from the container
            // to construct the profile.
            options.Configurators.Add(context =>
            {
                var lazyServiceProvider = context.ServiceProvider.GetRequiredService<Volo.Abp.DependencyInjection.IAbpLazyServiceProvider>();
                context.MapperConfiguration.AddProfile(new TestRoomGalsarioApplicationAutoMapperProfile(lazyServiceProvider));
            });
        });
    }
}
