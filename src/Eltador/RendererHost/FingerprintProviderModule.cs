using Autofac;
using Eltador.License;
using Module = Autofac.Module;

namespace Eltador.RendererHost;

public class FingerprintProviderModule : Module
{
    protected override void Load(ContainerBuilder builder)
        => builder.RegisterType<FingerprintProvider>().As<IFingerprintProvider>().SingleInstance();
}
