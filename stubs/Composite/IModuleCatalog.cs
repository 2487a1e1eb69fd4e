// Stand-in for Prism (Composite Application Library) Microsoft.Practices.Composite.Modularity.IModuleCatalog:
// the list of module types the bootstrapper initializes.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Composite.Modularity
{
    public interface IModuleCatalog
    {
        IEnumerable<Type> Modules { get; }

        void Initialize();
    }
}
