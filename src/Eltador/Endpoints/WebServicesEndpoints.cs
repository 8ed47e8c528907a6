/*
 * Builds the feedback URL from the EltadorWebServicesUrl environment variable, or returns null
 * when it is unset or empty.
 */
namespace Eltador.Endpoints;

public interface IWebServiceEndpoints
{
    Uri? Feedback { get; }
}

public class WebServicesEndpoints : IWebServiceEndpoints
{
    public Uri? Feedback => Environment.GetEnvironmentVariable("EltadorWebServicesUrl") is { Length: > 0 } baseAddress
        ? new Uri(new Uri(baseAddress.TrimEnd('/') + "/"), "feedback")
        : null;
}
