using System;

namespace Meltavex.PACS.Graphics
{
	/// <summary>
	/// Represents a lazy computation, where you can store the result of something
	/// that is expensive and avoid having it be recomputed unless something changes
	/// it, or a certain amount of time has elapsed since the last computation.
	/// Initialized as defaultvalue^T, with the time being a time long before the current one
	/// </summary>
	/// <typeparam name="T">The resulting type of a lazy computation</typeparam>
	public struct PeriodicComputation<T>
	{
        T currentResult;
        /// <summary>
        /// Defaults to DateTime.MinValue, so the first Cache call always computes.
        /// </summary>
        DateTime refreshAfter;

		/// <summary>Returns the stored result, or recomputes the value if there is no current cached value</summary>
		/// <param name="toCompute">A function which generates the cached values</param>
		public T Cache(TimeSpan goodFor, Func<T> toCompute) {
            // UTC avoids the cache being held or cut short by local clock shifts.
            DateTime now = DateTime.UtcNow;
            if (now < refreshAfter) {
                return currentResult;
            } else {
				if (toCompute != null) {
					currentResult = toCompute();
                    // Expiry counts from the start of the computation, not its end.
                    refreshAfter = now + goodFor;
					return currentResult;
				} else {
                    // Nothing is stored, so the next call tries again.
                    return default(T);
				}
			}
		}

		/// <summary>
		/// Indicates that the cached result is no longer useful and will force a 
		/// recalculation next time one is requested.
		/// </summary>
		public void Invalidate() {
			// Setting expiry to now makes the next call recompute, since now < refreshAfter is
			// then false.
			refreshAfter = DateTime.UtcNow;
            currentResult = default(T);
		}
	}
}
