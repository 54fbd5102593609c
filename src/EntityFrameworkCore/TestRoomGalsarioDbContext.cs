/*
 * Maps the module's commission entities and the TestRoom module's clients, details and W rules
 * into one EF Core model, with one DbSet per table, which the EF Core module creates through
 * EnsureCreated. Its one customization drops the convention that marks non-nullable reference
 * properties as required.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.TestRoom.Clients;
using Zalvotia.Ics.TestRoom.Records;
using Zalvotia.Ics.TestRoom.Rules;
using Zalvotia.Ics.TestRoomGalsario.Infos;
using Zalvotia.Ics.TestRoomGalsario.Records;

namespace Zalvotia.Ics.TestRoomGalsario.EntityFrameworkCore;

/// <summary>
/// The module's data, with the TestRoom module's records that it reads. Relations follow EF Core's
/// conventions: commission.SampleInfoList, sample.TestItemList, item.TestClassificationList.
/// </summary>
public class TestRoomGalsarioDbContext : AbpDbContext<TestRoomGalsarioDbContext>
{
    public DbSet<TestRoomCommission> TestRoomCommissions { get; set; }
    public DbSet<TestRoomCommissionSampleInfo> TestRoomCommissionSampleInfos { get; set; }
    public DbSet<TestRoomCommissionSampleInfoTestItem> TestRoomCommissionSampleInfoTestItems { get; set; }
    public DbSet<TestRoomCommissionTestClassification> TestRoomCommissionTestClassifications { get; set; }
    public DbSet<TestRoomCommissionTestItem> TestRoomCommissionTestItems { get; set; }
    public DbSet<TestRoomCommissionSection> TestRoomCommissionSections { get; set; }
    public DbSet<KClient> KClients { get; set; }
    public DbSet<WClient> WClients { get; set; }
    public DbSet<YClient> YClients { get; set; }
    public DbSet<KDetail> KDetails { get; set; }
    public DbSet<WDetail> WDetails { get; set; }
    public DbSet<YDetail> YDetails { get; set; }
    public DbSet<WRule> WRules { get; set; }

    /// <summary>
    /// The options come from the EF Core module's registration, which configures them for SQLite.
    /// </summary>
    public TestRoomGalsarioDbContext(DbContextOptions<TestRoomGalsarioDbContext> options) : base(options)
    {
    }

    /// <summary>
    /// With nullable reference types on, keeping that convention would make a string property such
    /// as a section's Name a NOT NULL column, and saving a row with a null text would fail.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // Texts of the entities are optional, though not annotated as nullable.
        configurationBuilder.Conventions.Remove<NonNullableReferencePropertyConvention>();
    }
}
