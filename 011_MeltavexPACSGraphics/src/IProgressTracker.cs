/*
 * Hierarchical progress reporting with work and done item counts, weighted child trackers and a
 * CancellationTokenSource.
 */
using System.Threading;

namespace Meltavex.PACS.Graphics {
	public interface IProgressTracker {

		void AddDone(int items);

		void AddWork(int items);

		IProgressTracker NewChild(string operation, double weight);

		void SetProgress(double frac);

		CancellationTokenSource CancellationSource { get; }
	}
}
