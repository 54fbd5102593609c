// Stand-in for the supervision platform's HTTP API, which cannot be reached here: the three paths
// that GalsarioApiService posts to. It keeps what it receives in a folder (DataFolder), logs each
// request and answers from what it received. The token is not checked.
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var folder = Directory.CreateDirectory(app.Configuration["DataFolder"]!).FullName;

foreach (var kind in new[] { "syncCommissionUpload", "syncReportUpload" })
{
    app.MapPost($"/tz/concrete/external/{kind}", async (HttpRequest request, ILogger<Program> logger) =>
    {
        var body = await JsonSerializer.DeserializeAsync<JsonElement>(request.Body);
        var number = body.GetProperty("entrustNumber").GetString();
        var path = Path.Combine(folder, $"{kind}-{number}.json");
        await File.WriteAllTextAsync(path, body.GetRawText());
        logger.LogInformation("{Kind}: {Number} kept in {Path}", kind, number, path);
        return Results.Ok(new { code = 200, msg = $"{kind} {number} received", data = new { number, samples = body.GetProperty("sampleInfoList").GetArrayLength() } });
    });
}

app.MapPost("/tz/concrete/external/commissionOrReportUpload", async (HttpRequest request, ILogger<Program> logger) =>
{
    var form = await request.ReadFormAsync();
    var file = form.Files["file"]!;
    var path = Path.Combine(folder, $"{form["number"]}-{form["type"]}-{Path.GetFileName(file.FileName)}");
    await using (var stream = File.Create(path))
    {
        await file.CopyToAsync(stream);
    }
    logger.LogInformation("commissionOrReportUpload: {Number} type {Type} {FileName} ({Length} bytes) kept in {Path}", form["number"], form["type"], file.FileName, file.Length, path);
    return Results.Ok(new { code = 200, msg = $"file {file.FileName} received", data = new { number = form["number"].ToString(), type = form["type"].ToString(), file.FileName, file.Length } });
});

app.Run();
