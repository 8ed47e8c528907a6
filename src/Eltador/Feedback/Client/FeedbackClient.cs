/*
 * Posts a FeedbackData object as JSON to the configured feedback URL. A missing URL or a
 * non-success reply becomes an exception.
 */
using System.Net.Http.Json;
using Eltador.Feedback.Dto;
using Eltador.Network;

namespace Eltador.Feedback.Client;

public interface IFeedbackClient
{
    Task SendFeedbackAsync(FeedbackData data);
}

public class FeedbackClient : IFeedbackClient
{
    private readonly IHttpProvider _httpProvider;
    private readonly Uri? _endpoint;

    public FeedbackClient(IHttpProvider httpProvider, Uri? endpoint)
    {
        _httpProvider = httpProvider;
        _endpoint = endpoint;
    }

    public async Task SendFeedbackAsync(FeedbackData data)
    {
        // A null endpoint is reported only here, at send time, so construction succeeds without
        // configuration.
        var endpoint = _endpoint ?? throw new InvalidOperationException("The feedback service is not set (EltadorWebServicesUrl).");
        using var response = await _httpProvider.Client.PostAsJsonAsync(endpoint, data);
        // Throws HttpRequestException for any non-2xx status, and FeedbackViewModel shows that
        // message.
        response.EnsureSuccessStatusCode();
    }
}
