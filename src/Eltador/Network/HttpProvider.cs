/*
 * Shares one HttpClient for every request. Its handler uses a proxy chosen once at construction,
 * without a request URI.
 */
using System.Net;

namespace Eltador.Network;

public interface IWebProxyProvider
{
    IWebProxy GetProxy(Uri? requestUri = null);
}

public interface IHttpProvider
{
    HttpClient Client { get; }
}

public class HttpProvider : IHttpProvider
{
    public HttpProvider(IWebProxyProvider webProxyProvider)
    {
        Client = new HttpClient(new HttpClientHandler { Proxy = webProxyProvider.GetProxy() });
    }

    public HttpClient Client { get; }
}
