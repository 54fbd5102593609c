/*
 * Sends data to an external HTTP API whose base URL is read from the setting
 * Ics.TestRoomGalsario.ApiBaseUrl on every call. PostAsync serializes any object to camel-cased
 * JSON and posts it. The two sync methods fill in fixed fields on their input and then delegate to
 * PostAsync. CommissionOrReportUploadAsync builds its own multipart request for a file. Every
 * request carries a token header and uses a new RestClient that is disposed when the method
 * returns. The URL, the request data and the response status and content are logged before error
 * checking, so failed calls are logged too; an error response is then thrown rather than returned.
 */
using System;
using System.Threading.Tasks;
using Zalvotia.Ics.TestRoomGalsario.Galsario.Dtos;
using Volo.Abp.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.Settings;
using RestSharp;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Json;

namespace Zalvotia.Ics.TestRoomGalsario.Galsario;

public class GalsarioApiService : IGalsarioApiService, ITransientDependency
{
    private readonly ILogger<GalsarioApiService> Logger;
    private readonly ISettingProvider SettingProvider;
    private readonly IJsonSerializer JsonSerializer;
    /// <summary>
    /// GetRequiredService throws at construction if the logger, setting provider or JSON serializer
    /// is not registered.
    /// </summary>
    public GalsarioApiService(IServiceProvider serviceProvider)
    {
        Logger = serviceProvider.GetRequiredService<ILogger<GalsarioApiService>>();
        SettingProvider = serviceProvider.GetRequiredService<ISettingProvider>();
        JsonSerializer = serviceProvider.GetRequiredService<IJsonSerializer>();
    }
    /// <summary>
    /// Posts input as JSON to url relative to the configured base URL. The response body is
    /// returned; an HTTP error status, or no answer, is logged and thrown.
    /// </summary>
    public virtual async Task<string> PostAsync(string url, object input)
    {
        // A missing or empty setting throws before any request is built.
        var baseUrl = await SettingProvider.GetOrNullAsync("Ics.TestRoomGalsario.ApiBaseUrl");
        if (string.IsNullOrEmpty(baseUrl)) {
            throw new Exception("ApiBaseUrl is not configured.");
        }
        // The client is created per call and disposed by using when the method returns.
        using var client = new RestClient(new RestClientOptions(baseUrl));
        var request = new RestRequest(url, Method.Post);
        request.AddHeader("token", "YOUR_API_TOKEN");
        request.AddHeader("Content-Type", "application/json");
        // ABP's Serialize(obj, camelCase, indented) is called with camelCase on and indenting off,
        // so AcceptorSign is sent as acceptorSign on one line.
        var body =  JsonSerializer.Serialize(input, true, false );
        request.AddStringBody(body, DataFormat.Json);
        var response = await client.ExecuteAsync(request);
        // Logging comes before ThrowIfError so that the body and status of a failing call are
        // still recorded.
        Logger.LogInformation("url:{0}", request.Resource);
        Logger.LogInformation("body:{0}", body);
        Logger.LogInformation("response:[{0}]{1}", response.StatusCode, response.Content);
        // RestSharp's ThrowIfError throws for an unsuccessful response, so callers only receive
        // the content of successful calls.
        response.ThrowIfError();
        return response.Content;
    }

    /// <summary>
    /// Sends one file as multipart form data along with its number and type. As with PostAsync, an
    /// error status is thrown.
    /// </summary>
    public virtual async Task<string> CommissionOrReportUploadAsync(CommissionOrReportUploadDto input)
    {
        var baseUrl = await SettingProvider.GetOrNullAsync("Ics.TestRoomGalsario.ApiBaseUrl");
        if (string.IsNullOrEmpty(baseUrl)) {
            throw new Exception("ApiBaseUrl is not configured.");
        }

        using var client = new RestClient(new RestClientOptions(baseUrl));
        var request = new RestRequest("/tz/concrete/external/commissionOrReportUpload", Method.Post);
        request.AddHeader("token", "YOUR_API_TOKEN");
        // Forces multipart encoding, so number and type go as form fields beside the file part
        // named "file".
        request.AlwaysMultipartFormData = true;
        request.AddFile("file", input.FileBytes, input.FileName);
        request.AddParameter("number", input.Number);
        request.AddParameter("type", input.Type);
        var response = await client.ExecuteAsync(request);
        Logger.LogInformation("url:{0}", request.Resource);
        Logger.LogInformation("number:{0}", input.Number);
        Logger.LogInformation("type:{0}", input.Type);
        Logger.LogInformation("response:[{0}]{1}", response.StatusCode, response.Content);
        response.ThrowIfError();
        return response.Content;
    }

    public virtual async Task<string> SyncCommissionUploadAsync(SyncCommissionUploadInputDto input)
    {
        // Mutates the caller's object, which keeps DataType 2 after the call.
        input.DataType = 2;
        return await PostAsync("/tz/concrete/external/syncCommissionUpload", input);
    }

    public virtual async Task<string> SyncReportUploadAsync(SyncReportUploadInputDto input)
    {
        input.DataType = 2;
        // These copies overwrite the caller's ReportNumber and SampleTitle on the passed object
        // before it is serialized.
        input.ReportNumber = input.EntrustNumber;
        input.SampleTitle = input.EntrustTitle;
        return await PostAsync("/tz/concrete/external/syncReportUpload", input);
    }
}
