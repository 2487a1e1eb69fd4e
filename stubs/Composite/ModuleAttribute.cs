// Stand-in for Prism (Composite Application Library) Microsoft.Practices.Composite.Modularity.ModuleAttribute:
// names the module an IModule class declares.
using System;

namespace Microsoft.Practices.Composite.Modularity
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }
}
