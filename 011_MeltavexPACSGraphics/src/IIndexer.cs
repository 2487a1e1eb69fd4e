/*
 * Minimal get/set indexer keyed by TKey; IBitStream uses Vector3s keys.
 */
namespace Meltavex.PACS.Graphics {
	public interface IIndexer<TKey, TVal> {
		TVal this[TKey k] { get; set; }
	}
}
