// Stand-in for Prism (Composite Application Library) Microsoft.Practices.Composite.UnityExtensions.UnityBootstrapper:
// builds the Unity container, the module catalog and the shell, then initializes the modules.
using System.Windows;
using Microsoft.Practices.Composite.Modularity;
using Unity;

namespace Microsoft.Practices.Composite.UnityExtensions
{
    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; private set; }

        protected IModuleCatalog ModuleCatalog { get; private set; }

        public void Run()
        {
            Container = CreateContainer();
            ConfigureContainer();
            ModuleCatalog = GetModuleCatalog();
            if (ModuleCatalog != null)
            {
                Container.RegisterInstance(ModuleCatalog);
            }

            DependencyObject shell = CreateShell();
            if (shell != null)
            {
                InitializeModules();
            }
        }

        protected virtual IUnityContainer CreateContainer()
        {
            return new UnityContainer();
        }

        protected virtual void ConfigureContainer()
        {
            Container.RegisterInstance<IUnityContainer>(Container);
        }

        protected virtual IModuleCatalog GetModuleCatalog()
        {
            return null;
        }

        protected virtual void InitializeModules()
        {
            if (ModuleCatalog == null)
            {
                return;
            }

            ModuleCatalog.Initialize();
            // Modules start in catalog order, with no dependency ordering or on-demand loading,
            // where Prism's module manager orders them by their declared dependencies.
            foreach (var moduleType in ModuleCatalog.Modules)
            {
                ((IModule)Container.Resolve(moduleType)).Initialize();
            }
        }

        protected abstract DependencyObject CreateShell();
    }
}
