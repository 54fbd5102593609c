/*
 * Runs SubmitReportAsync against an HttpListener on a loopback port, which this class gives the
 * base as its ApiBaseUrl. The first test records each request's path and body and answers every
 * one with code 200. It checks that the commission data, the commission file, the report with its
 * judged sample results and the report file arrive in that order. The second test answers the
 * first request with status 500 and expects the submission to throw.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Zalvotia.Ics.TestRoom.Enums;
using Zalvotia.Ics.TestRoom.Records.Etos;
using Zalvotia.Ics.TestRoomGalsario.Enums;
using Zalvotia.Ics.TestRoomGalsario.Infos;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Tests;

/// <summary>
/// SubmitReportAsync against a listener of this test's own at the ApiBaseUrl setting.
/// </summary>
public class SubmitReportTests : TestRoomGalsarioTestBase
{
    /// <summary>
    /// Field initializers run before the base constructor, so _port is already set even if the base
    /// class reads ApiBaseUrl while it is being built.
    /// </summary>
    private readonly int _port = GetFreePort();

    protected override string ApiBaseUrl => $"http://127.0.0.1:{_port}";

    [Fact]
    public async Task Submit_sends_the_commission_its_file_the_report_with_results_and_the_report_file()
    {
        using var listener = new HttpListener();
        listener.Prefixes.Add(ApiBaseUrl + "/");
        listener.Start();
        var received = new List<(string Path, string Body)>();
        // The loop stops after four requests, one per expected upload. received is read only after
        // this task has been awaited.
        var listening = Task.Run(async () =>
        {
            while (received.Count < 4)
            {
                var context = await listener.GetContextAsync();
                using var body = new StreamReader(context.Request.InputStream);
                received.Add((context.Request.Url!.AbsolutePath, await body.ReadToEndAsync()));
                context.Response.Close(Encoding.UTF8.GetBytes("{\"code\":200}"), false);
            }
        });
        await CallAsync<ITestRoomGalsarioFileAppService>(s => s.SaveAsync("c.pdf", "COMMISSION-FILE"u8.ToArray()));
        await CallAsync<ITestRoomGalsarioFileAppService>(s => s.SaveAsync("r.pdf", "REPORT-FILE"u8.ToArray()));
        var created = await CreateCommissionAsync(TestRoomCommissionType.CzjgjwlgcZdjcqk, "HT-01-0001", [null], d =>
        {
            d.SampleNumber = "YP-1";
            d.FilePath = "c.pdf";
            d.FileName = "commission.pdf";
        });
        await CommissionAsync(s => s.UpdateReportAsync(created.Id, new UpdateReportTestRoomCommissionDto { ReportFilePath = "r.pdf", ReportFileName = "report.pdf" }));
        // The first two details have no Type yet land in the 抗压强度 rows below, so they count as
        // compressive; only the third is bending.
        await PublishAsync(new KRecordEto
        {
            RecordId = created.Id, SampleId = Guid.NewGuid(), Age = 28, RuleYMinValue = 25, RuleZMinValue = 4,
            Details = [new() { Stress = 30 }, new() { Stress = 20 }, new() { Type = KDetailType.Bending, Stress = 5 }]
        });

        Assert.Equal("报告提交成功", await CommissionAsync(s => s.SubmitReportAsync(created.Id)));
        await listening;

        Assert.Equal(["syncCommissionUpload", "commissionOrReportUpload", "syncReportUpload", "commissionOrReportUpload"],
            received.Select(r => r.Path.Replace("/tz/concrete/external/", "")));
        var commission = JsonDocument.Parse(received[0].Body).RootElement;
        Assert.Equal(2, commission.GetProperty("dataType").GetInt32());
        Assert.Equal("拉伸性能,弯曲性能", commission.GetProperty("testItem").GetString());
        Assert.Equal("YP-1", Assert.Single(commission.GetProperty("sampleInfoList").EnumerateArray()).GetProperty("sampleNumber").GetString());
        Assert.Contains("commission.pdf", received[1].Body);
        Assert.Contains("COMMISSION-FILE", received[1].Body);

        var report = JsonDocument.Parse(received[2].Body).RootElement;
        Assert.Equal("HT-01-0001", report.GetProperty("reportNumber").GetString());
        var testItems = Assert.Single(report.GetProperty("sampleInfoList").EnumerateArray()).GetProperty("testItemList");
        var rows = testItems.EnumerateArray().ToDictionary(t => t.GetProperty("testItemName").GetString()!, t => t.GetProperty("testClassificationList")
            .EnumerateArray().Select(r => string.Join(" ", new[] { "testClassification", "detectionResult", "standardRequirements", "singleItemJudgment" }
                .Select(name => r.GetProperty(name).GetString()))));
        // The minimums 25 and 4 show with one decimal. The average (30 + 20) / 2 = 25.0 equals the
        // minimum and still passes, while 20.0 fails.
        Assert.Equal(["28d-单块值-1 30.0 ≥25.0 合格", "28d-单块值-2 20.0 ≥25.0 不合格", "28d-平均值-1 25.0 ≥25.0 合格"], rows["抗压强度"]);
        Assert.Equal(["28d-单块值-1 5.0 ≥4.0 合格", "28d-平均值-1 5.0 ≥4.0 合格"], rows["抗折强度"]);
        Assert.Contains("report.pdf", received[3].Body);
        Assert.Contains("REPORT-FILE", received[3].Body);
    }

    [Fact]
    public async Task Submit_fails_when_the_platform_answers_an_error_status()
    {
        using var listener = new HttpListener();
        listener.Prefixes.Add(ApiBaseUrl + "/");
        listener.Start();
        var answering = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            context.Response.StatusCode = 500;
            context.Response.Close(Encoding.UTF8.GetBytes("{\"code\":500}"), false);
        });
        var created = await CreateCommissionAsync(TestRoomCommissionType.CzjgjwlgcZdjcqk, "HT-01-0001", []);

        // Only one request is ever answered, so the 500 must end the submission at its first
        // upload.
        await Assert.ThrowsAsync<HttpRequestException>(() => CommissionAsync(s => s.SubmitReportAsync(created.Id)));
        await answering;
    }

    private static int GetFreePort()
    {
        // Binding to port 0 lets the system pick an unused port. The socket is closed on return,
        // so HttpListener can take that port.
        using var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        return ((IPEndPoint)socket.LocalEndpoint).Port;
    }
}
