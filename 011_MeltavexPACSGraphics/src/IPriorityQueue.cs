/*
 * Queue that returns values by priority, each weighted with a TPriority.
 */
namespace Meltavex.PACS.Graphics {
	public interface IPriorityQueue<TPriority, TValue> {
		int Count { get; }
		void Enqueue(TValue data, TPriority weight);
		TValue Dequeue();
	}
}
