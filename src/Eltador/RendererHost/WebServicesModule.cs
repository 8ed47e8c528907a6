using Autofac;
using Eltador.Endpoints;

namespace Eltador.RendererHost;

public static class WebServicesModule
{
    public static class WebServiceResolver<TImpl, TService>
        where TImpl : notnull, TService
        where TService : notnull
    {
        public static void Register(ContainerBuilder builder, Func<IWebServiceEndpoints, Uri?> endpointOption)
            => builder.RegisterType<TImpl>().As<TService>().WithParameter(
                (parameter, _) => parameter.ParameterType == typeof(Uri),
                (_, context) => endpointOption(context.Resolve<IWebServiceEndpoints>())!);
    }
}
