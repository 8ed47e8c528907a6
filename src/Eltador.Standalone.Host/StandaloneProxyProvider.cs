using Eltador.Network;
using System.Net;

namespace Eltador.StandaloneHost;

/// <summary>
/// This class implements the <see cref="IWebProxyProvider"/> by using the system's proxy settings from Windows.
/// </summary>
public class StandaloneProxyProvider : IWebProxyProvider
{
    public event EventHandler? ProxyChanged
    {
        add { } //nothing to do here
        remove { } //nothing to do here
    }

    public IWebProxy GetProxy(Uri? requestUri = null) => WebRequest.GetSystemWebProxy();
}
