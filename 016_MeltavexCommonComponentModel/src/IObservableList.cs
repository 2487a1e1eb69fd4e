namespace Meltavex.Common.ComponentModel
{
	using System.Collections.Generic;

	/// <summary>
	/// A list that tells its listeners when items are added, removed or replaced.
	/// </summary>
	public interface IObservableList<T> : IList<T>, IObservableEnumerable<T>
	{
	}
}
