// Stand-in for Prism (Composite Application Library) Microsoft.Practices.Composite.Modularity.DirectoryModuleCatalog:
// finds the public IModule types in the assemblies of one folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.Composite.Modularity
{
    public class DirectoryModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> _modules = new List<Type>();

        public string ModulePath { get; set; }

        public IEnumerable<Type> Modules
        {
            get { return _modules; }
        }

        public virtual void Initialize()
        {
            _modules.Clear();
            if (string.IsNullOrEmpty(ModulePath) || !Directory.Exists(ModulePath))
            {
                throw new InvalidOperationException("The module path is not set or does not exist: " + ModulePath);
            }

            foreach (string file in Directory.GetFiles(ModulePath, "*.dll"))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetExportedTypes();
                }
                catch (Exception)
                {
                    // Not a .NET assembly, or one whose references cannot be loaded: it holds no module.
                    continue;
                }
                _modules.AddRange(types.Where(t => t.IsClass && !t.IsAbstract && typeof(IModule).IsAssignableFrom(t)));
            }
        }
    }
}
