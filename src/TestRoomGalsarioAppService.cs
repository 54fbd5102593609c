/*
 * Abstract base for this module's application services, whose constructor sets their localization
 * resource and object-mapper context.
 */
using Zalvotia.Ics.TestRoomGalsario.Localization;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.TestRoomGalsario;

public abstract class TestRoomGalsarioAppService : ApplicationService
{
    protected TestRoomGalsarioAppService()
    {
        LocalizationResource = typeof(TestRoomGalsarioResource);
        ObjectMapperContext = typeof(TestRoomGalsarioApplicationModule);
    }
}
