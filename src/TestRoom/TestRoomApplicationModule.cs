using Volo.Abp.Modularity;

namespace Zalvotia.Ics.TestRoom;

/// <summary>
/// The lab's TestRoom module, as far as this module uses it: its record events, clients, record
/// details and rules. Its records' data are stored with this module's (EntityFrameworkCore).
/// </summary>
public class TestRoomApplicationModule : AbpModule
{
}
