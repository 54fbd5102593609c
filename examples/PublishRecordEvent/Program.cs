// Publishes one record event of the TestRoom module, as that module does when a K, W or Y record is
// done, to the back end started with the host's module and settings (run it in host/, so that it
// uses the host's database).
// Usage: PublishRecordEvent K|W|Y <event.json> [<commission id>, which replaces the file's recordId]
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.EventBus.Distributed;
using Zalvotia.Ics.TestRoom.Records.Etos;
using Zalvotia.Ics.TestRoomGalsario;

var json = JsonNode.Parse(await File.ReadAllTextAsync(args[1]))!;
if (args.Length > 2)
{
    json["recordId"] = args[2];
}

using var application = await AbpApplicationFactory.CreateAsync<TestRoomGalsarioHostModule>();
await application.InitializeAsync();
var eventBus = application.ServiceProvider.GetRequiredService<IDistributedEventBus>();
await (args[0].ToUpperInvariant() switch
{
    "K" => eventBus.PublishAsync(Read<KRecordEto>(json)),
    "W" => eventBus.PublishAsync(Read<WRecordEto>(json)),
    "Y" => eventBus.PublishAsync(Read<YRecordEto>(json)),
    _ => throw new ArgumentException("The kind of record is K, W or Y.")
});
Console.WriteLine($"{args[0]} record event of commission {json["recordId"]} published.");
await application.ShutdownAsync();

static T Read<T>(JsonNode json) => json.Deserialize<T>(new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
