/*
 * Exposes an observable collection of items, plus methods that save all of them or a single one.
 */
using System.Collections.ObjectModel;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface ICollectionProvider<T>
	{
		ObservableCollection<T> Collection { get; }
		void SaveAll();
		void SaveItem( T item );
	}
}
