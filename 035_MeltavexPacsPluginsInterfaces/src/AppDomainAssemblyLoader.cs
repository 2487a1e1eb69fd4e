/*
 * Loads plugin assemblies into the current application domain, then creates one instance of each
 * non-interface type in that domain assignable to a requested type. Call LoadAssemblyFrom first so
 * its types are found. Deriving from MarshalByRefObject lets another domain call it through a
 * proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Meltavex.Pacs.Plugins.Interfaces
{
	public class AppDomainAssemblyLoader : MarshalByRefObject
	{
		public void LoadAssemblyFrom(string path)
		{
			// Null, empty or missing paths fail with ArgumentException before any load is tried.
			ThrowIfInvalidPath(path);
			Assembly.LoadFrom(path);
		}

		private void ThrowIfInvalidPath(string path)
		{
			if (String.IsNullOrEmpty(path))
			{
				throw new ArgumentException("path is null or empty");
			}

			if (! File.Exists(path))
			{
				throw new ArgumentException(String.Format("path \"{0}\" does not exist", path));
			}
		}

		public List<T> CreateImplementersOf<T>()
		{
			// Scans every assembly already in the domain, and each matching type needs a public
			// parameterless constructor.
			return AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(p => p.GetTypes())
				.Where(q => (!q.IsInterface) && (typeof(T).IsAssignableFrom(q)))
				.Select(r => (T)Activator.CreateInstance(r)).ToList();
		}
	}
}
