/*
 * Wires the context to SQLite during service registration and builds the schema during application
 * initialization, which the host runs before it serves requests.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.TestRoomGalsario.EntityFrameworkCore;

/// <summary>
/// Stores the module in SQLite (ConnectionStrings:Default); the schema is created at start.
/// </summary>
[DependsOn(typeof(TestRoomGalsarioDomainModule))]
public class TestRoomGalsarioEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var connectionString = context.Services.GetConfiguration().GetConnectionString("Default");
        context.Services.AddAbpDbContext<TestRoomGalsarioDbContext>(options => options.UseSqlite(connectionString));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        // EnsureCreated leaves a database that already has tables untouched, so entities or
        // columns added later are not created there.
        scope.ServiceProvider.GetRequiredService<TestRoomGalsarioDbContext>().Database.EnsureCreated();
    }
}
