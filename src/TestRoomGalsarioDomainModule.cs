/*
 * Sets AbpLocalizationOptions while services are configured, tying the TestRoomGalsarioResource
 * type to the path TestRoomGalsario/zh-Hans.json.
 */
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Zalvotia.Ics.TestRoomGalsario.Localization;

namespace Zalvotia.Ics.TestRoomGalsario;

public class TestRoomGalsarioDomainModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpLocalizationOptions>(options =>
        {
            options.Resources[typeof(TestRoomGalsarioResource)] = "TestRoomGalsario/zh-Hans.json";
        });
    }
}
