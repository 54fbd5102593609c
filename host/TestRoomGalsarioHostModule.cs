using Volo.Abp.Modularity;
using Zalvotia.Ics.TestRoomGalsario.EntityFrameworkCore;

namespace Zalvotia.Ics.TestRoomGalsario;

/// <summary>
/// The back end: the application module stored with EF Core.
/// </summary>
[DependsOn(
    typeof(TestRoomGalsarioApplicationModule),
    typeof(TestRoomGalsarioEntityFrameworkCoreModule)
    )]
public class TestRoomGalsarioHostModule : AbpModule
{
}
