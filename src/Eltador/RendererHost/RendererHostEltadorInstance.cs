using Eltador.RendererApi;

namespace Eltador.RendererHost;

public class RendererHostEltadorInstance : EltadorInstance, IEltadorApiInstanceProvider
{
    private readonly IEltadorApiNative _native;

    public RendererHostEltadorInstance(IEltadorApiNative native) : base(native)
    {
        _native = native;
    }

    public nint ApiInstance => _native.Handle;
}
