namespace Meltavex.Common.ComponentModel
{
	using System.Collections.Generic;
	using System.Collections.Specialized;

	/// <summary>
	/// A sequence that tells its listeners when items are added, removed or replaced.
	/// </summary>
	public interface IObservableEnumerable<T> : IEnumerable<T>, INotifyCollectionChanged
	{
	}
}
