// Stand-in for the static Resolve of the old Unity container (Microsoft.Practices.Unity.UnityContainerExtensions),
// which the code calls by its full name. It hands on to the served Unity 5 package's UnityContainerExtensions.
// Not an extension method, so container.Resolve<T>() calls keep resolving to Unity 5 alone.
using Unity;
using Unity.Resolution;

namespace Microsoft.Practices.Unity
{
    public static class UnityContainerExtensions
    {
        public static T Resolve<T>(IUnityContainer container, params ResolverOverride[] overrides)
        {
            return global::Unity.UnityContainerExtensions.Resolve<T>(container, overrides);
        }
    }
}
