// Stand-in for Devart's CompiledQueryCache (Devart.Data.Linq): one cache registered per
// DataContext type. Queries here are answered in memory, so it keeps nothing else.
using System;
using System.Collections.Generic;

namespace Devart.Data.Linq
{
	public sealed class CompiledQueryCache
	{
		private static readonly Dictionary<Type, CompiledQueryCache> _caches = new Dictionary<Type, CompiledQueryCache>();

		private CompiledQueryCache()
		{
		}

		public static CompiledQueryCache RegisterDataContext(Type dataContextType)
		{
			lock (_caches)
			{
				CompiledQueryCache cache;
				if (!_caches.TryGetValue(dataContextType, out cache))
					_caches[dataContextType] = cache = new CompiledQueryCache();
				return cache;
			}
		}
	}
}
