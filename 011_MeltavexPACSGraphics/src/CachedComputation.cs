using System;

namespace Meltavex.PACS.Graphics
{
	/// <summary>
	/// Represents a lazy computation, where you can store the result of something
	/// that is expensive and avoid having it be recomputed unless something changes
	/// it.
	/// Initialized as defaultvalue^T, false when created.
	/// </summary>
	/// <typeparam name="T">The resulting type of a lazy computation</typeparam>
	public struct CachedComputation<T>
	{
		/// <summary>
		/// As a struct, copies hold separate caches; call it on a field, not a copy.
		/// </summary>
		T currentResult;
		bool isValid;

		/// <summary>Returns the stored result, or computes the value if there is no current cached value</summary>
		/// <param name="toCompute">A function which generates the cached values</param>
		public T Cache(Func<T> toCompute) {
			if (isValid) {
				return currentResult;
			} else {
				// A null function returns default(T) and leaves the cache invalid.
				if (toCompute != null) {
					currentResult = toCompute();
					isValid = true;
                    return currentResult;
				} else {
                    return default(T);
				}
			}
		}

		/// <summary>
		/// Indicates that the cached result is no longer useful and will force a 
		/// recalculation next time one is requested.
		/// </summary>
		public void Invalidate() {
			isValid = false;
            // Drops the reference so the old result can be collected.
            currentResult = default(T);
		}
	}
}
