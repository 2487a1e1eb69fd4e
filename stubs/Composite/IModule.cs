// Stand-in for Prism (Composite Application Library) Microsoft.Practices.Composite.Modularity.IModule,
// which no package registry serves: a module the bootstrapper initializes.
namespace Microsoft.Practices.Composite.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}
