/*
 * Declares the contracts module, which loads the domain module first through DependsOn.
 */
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.TestRoomGalsario;

[DependsOn(typeof(TestRoomGalsarioDomainModule))]
public class TestRoomGalsarioApplicationContractsModule : AbpModule
{
}
