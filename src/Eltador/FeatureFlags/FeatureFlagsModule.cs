/*
 * Autofac module that registers the memberless feature-flag provider as one shared instance for
 * IFeatureFlagProvider.
 */
using Autofac;

namespace Eltador.FeatureFlags;

public interface IFeatureFlagProvider;

public class FeatureFlagProvider : IFeatureFlagProvider;

public class FeatureFlagsModule : Module
{
    protected override void Load(ContainerBuilder builder)
        => builder.RegisterType<FeatureFlagProvider>().As<IFeatureFlagProvider>().SingleInstance();
}
