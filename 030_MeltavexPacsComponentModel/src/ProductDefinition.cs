/*
 * Abstract contract a product supplies to PacsApplication: the provider names, package setup and
 * per-provider service registration, plus the Unity container that the application assigns in its
 * constructor.
 */
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using Microsoft.Practices.Unity;

namespace Meltavex.Pacs.ComponentModel
{
    public abstract class ProductDefinition : Model
    {
        public abstract IEnumerable<string> ServiceProviders { get; }

        public abstract void InitializePackages();

        public abstract void RegisterServices(string name, IPacsServiceProvider serviceProvider);

        protected internal IUnityContainer UnityContainer { get; set; }
    }
}
