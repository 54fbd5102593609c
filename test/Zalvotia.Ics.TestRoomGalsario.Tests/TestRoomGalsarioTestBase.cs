/*
 * Starts a full application of the host module for each test and replaces its configuration with
 * an in-memory set that points the SQLite database and blob storage into the test's own temporary
 * folder. Tests reach services through CallAsync, which opens a scope per call and completes its
 * unit of work, so data one call stores is seen by the next. InitializeAsync must run before any
 * call; xUnit runs it through IAsyncLifetime.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;
using Zalvotia.Ics.TestRoomGalsario.Enums;
using Zalvotia.Ics.TestRoomGalsario.Records;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Tests;

/// <summary>
/// The module as the host joins it (its ABP module on SQLite), with a database and a blob folder of
/// its own for each test.
/// </summary>
public abstract class TestRoomGalsarioTestBase : IAsyncLifetime
{
    /// <summary>
    /// Created when the class is constructed; xUnit constructs one instance per test, so no two
    /// tests share a database or blob folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private IAbpApplicationWithInternalServiceProvider _application;

    /// <summary>
    /// Virtual so a derived test class can point the ApiBaseUrl setting at a server of its own.
    /// </summary>
    protected virtual string ApiBaseUrl => "http://127.0.0.1:9";

    public async Task InitializeAsync()
    {
        // ConfigurationSettingProvider reads keys under "Settings:" by setting name. Pooling=false
        // keeps pooled SQLite connections from holding the file open when DisposeAsync deletes the
        // folder.
        _application = await AbpApplicationFactory.CreateAsync<TestRoomGalsarioHostModule>(options =>
            options.Services.ReplaceConfiguration(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["Abp:Telemetry:IsEnabled"] = "false",
                ["ConnectionStrings:Default"] = $"Data Source={Path.Combine(_folder, "test.db")};Pooling=false",
                ["BlobStoring:BasePath"] = Path.Combine(_folder, "blobs"),
                ["Settings:Ics.TestRoomGalsario.ApiBaseUrl"] = ApiBaseUrl,
                ["Settings:Ics.TestRoomGalsario.DefTestCompanyName"] = "工地试验室"
            }).Build()));
        await _application.InitializeAsync();
    }

    public async Task DisposeAsync()
    {
        await _application.ShutdownAsync();
        _application.Dispose();
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// Calls a service in a scope and unit of work of its own, as the host does for a request.
    /// </summary>
    protected async Task CallAsync<TService>(Func<TService, Task> call) where TService : notnull
    {
        await using var scope = _application.ServiceProvider.CreateAsyncScope();
        await call(scope.ServiceProvider.GetRequiredService<TService>());
        // Runs only after the call succeeds; if the call throws, the unit of work is not completed
        // and the scope is disposed.
        await scope.ServiceProvider.GetRequiredService<UnitOfWork>().CompleteAsync();
    }

    protected async Task<T> CallAsync<TService, T>(Func<TService, Task<T>> call) where TService : notnull
    {
        T result = default!;
        // The lambda captures the result so this overload can reuse the scoped one.
        await CallAsync<TService>(async service => result = await call(service));
        return result;
    }

    protected Task<T> CommissionAsync<T>(Func<ITestRoomCommissionAppService, Task<T>> call) => CallAsync(call);

    /// <summary>
    /// A commission of contract "HT-01" with numbered samples (OrderNum 1, 2, ...).
    /// </summary>
    protected Task<TestRoomCommissionDto> CreateCommissionAsync(TestRoomCommissionType type, string entrustNumber, string?[] sampleNumbers,
        Action<CreateTestRoomCommissionDto>? set = null)
    {
        var input = new CreateTestRoomCommissionDto
        {
            Type = type,
            EntrustNumber = entrustNumber,
            ContractNumber = "HT-01",
            TestItem = ["拉伸性能", "弯曲性能"],
            SampleInfoList = sampleNumbers.Select((number, i) => new CreateUpdateTestRoomCommissionSampleInfoDto { OrderNum = i + 1, SampleNumber = number }).ToList()
        };
        // Runs after the defaults are filled in, so a test can change any of them, including the
        // sample list.
        set?.Invoke(input);
        return CommissionAsync(service => service.CreateAsync(input));
    }

    /// <summary>
    /// Published from the root provider, outside any scope or unit of work that CallAsync opens.
    /// </summary>
    protected Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class =>
        _application.ServiceProvider.GetRequiredService<IDistributedEventBus>().PublishAsync(eventData);
}
