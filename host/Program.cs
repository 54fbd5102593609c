/*
 * Runs the module as a minimal-API web app: the ABP host module's services are added to the
 * builder, ABP is initialized on the built provider, and the app services are exposed as HTTP
 * routes under /api/app. An endpoint filter on that group wraps every route. MapCrud gives each
 * CRUD service its five standard routes and returns the group so that more routes can be chained,
 * with list inputs built by FromQuery. File routes pass the raw request body in and send stored
 * bytes back.
 */
using System.ComponentModel;
using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Uow;
using Zalvotia.Ics.TestRoomGalsario;
using Zalvotia.Ics.TestRoomGalsario.Enums;
using Zalvotia.Ics.TestRoomGalsario.Infos;
using Zalvotia.Ics.TestRoomGalsario.Infos.Dtos;
using Zalvotia.Ics.TestRoomGalsario.Records;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

var builder = WebApplication.CreateBuilder(args);
// Registers the services of the host module and of every module it depends on; this has to happen
// before Build fixes the container.
await builder.Services.AddApplicationAsync<TestRoomGalsarioHostModule>();
var app = builder.Build();
// Runs the modules' initialization with the built provider, including the EF Core module's schema
// creation, before app.Run serves any request.
await app.Services.GetRequiredService<IAbpApplicationWithExternalServiceProvider>().InitializeAsync(app.Services);

// The routes that ABP's conventional API controllers give the app services; each request is a
// unit of work, saved when the service call returns.
var api = app.MapGroup("/api/app").AddEndpointFilter(async (context, next) =>
{
    try
    {
        var result = await next(context);
        // Reached only when the handler returns normally; if it throws, nothing is completed, and
        // exceptions other than EntityNotFoundException pass on to the host.
        await context.HttpContext.RequestServices.GetRequiredService<UnitOfWork>().CompleteAsync();
        return result;
    }
    catch (EntityNotFoundException e)
    {
        // The 404 carries the exception's message as its JSON body.
        return Results.NotFound(e.Message);
    }
});

var commission = MapCrud<ITestRoomCommissionAppService, TestRoomCommissionDto, TestRoomCommissionGetListInput, CreateTestRoomCommissionDto, UpdateTestRoomCommissionDto>(api, "/test-room-commission");
commission.MapGet("default", (ITestRoomCommissionAppService service, TestRoomCommissionType type) => service.GetDefaultAsync(type));
commission.MapGet("new-entrust-serial-number", (ITestRoomCommissionAppService service) => service.GetNewEntrustSerialNumberAsync());
commission.MapGet("new-entrust-number", (ITestRoomCommissionAppService service, string contractNumber) => service.GetNewEntrustNumberAsync(contractNumber));
commission.MapPost("{id:guid}/submit-report", (ITestRoomCommissionAppService service, Guid id) => service.SubmitReportAsync(id));
commission.MapPut("{id:guid}/report", (ITestRoomCommissionAppService service, Guid id, UpdateReportTestRoomCommissionDto input) => service.UpdateReportAsync(id, input));

MapCrud<ITestRoomCommissionTestItemAppService, TestRoomCommissionTestItemDto, TestRoomCommissionTestItemGetListInput, CreateTestRoomCommissionTestItemDto, UpdateTestRoomCommissionTestItemDto>(api, "/test-room-commission-test-item")
    .MapGet("all-list", (ITestRoomCommissionTestItemAppService service, TestRoomCommissionType type) => service.GetAllListAsync(type));

MapCrud<ITestRoomCommissionSectionAppService, TestRoomCommissionSectionDto, TestRoomCommissionSectionGetListInput, CreateTestRoomCommissionSectionDto, UpdateTestRoomCommissionSectionDto>(api, "/test-room-commission-section")
    .MapGet("all-list", (ITestRoomCommissionSectionAppService service) => service.GetAllListAsync());

var file = api.MapGroup("/test-room-galsario-file");
file.MapPost("save", async (ITestRoomGalsarioFileAppService service, string name, HttpRequest request) =>
{
    // The whole body is buffered in memory because SaveAsync takes a byte array; the name comes
    // from the query string.
    using var bytes = new MemoryStream();
    await request.Body.CopyToAsync(bytes);
    await service.SaveAsync(name, bytes.ToArray());
});
file.MapGet("bytes", async (ITestRoomGalsarioFileAppService service, string name) =>
    await service.GetBytesAsync(name) is { } bytes ? Results.File(bytes) : Results.NotFound());

app.Run();

static RouteGroupBuilder MapCrud<TService, TDto, TGetListInput, TCreateInput, TUpdateInput>(RouteGroupBuilder api, string path)
    where TService : ICrudAppService<TDto, Guid, TGetListInput, TCreateInput, TUpdateInput>
{
    var group = api.MapGroup(path);
    group.MapGet("", (TService service, HttpRequest request) => service.GetListAsync(FromQuery<TGetListInput>(request.Query)));
    group.MapGet("{id:guid}", (TService service, Guid id) => service.GetAsync(id));
    group.MapPost("", (TService service, TCreateInput input) => service.CreateAsync(input));
    group.MapPut("{id:guid}", (TService service, Guid id, TUpdateInput input) => service.UpdateAsync(id, input));
    group.MapDelete("{id:guid}", (TService service, Guid id) => service.DeleteAsync(id));
    return group;
}

// Binds the query's parameters to the input's properties by name; those not given keep their
// defaults (as MaxResultCount's).
static T FromQuery<T>(IQueryCollection query)
{
    var input = Activator.CreateInstance<T>();
    // Query keys match property names without regard to case, so maxResultCount fills
    // MaxResultCount; keys that match no property are ignored.
    foreach (var property in typeof(T).GetProperties().Where(p => query.ContainsKey(p.Name)))
    {
        // Nullable properties use the converter of their underlying type, so ?Type=1 on a
        // TestRoomCommissionType? property goes through the enum converter.
        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        // A repeated key arrives joined with commas, and a value that the converter cannot read
        // throws; the filter above does not catch that.
        property.SetValue(input, TypeDescriptor.GetConverter(type).ConvertFromInvariantString(query[property.Name]!));
    }
    return input;
}
