/*
 * Counter whose methods change ReferenceCount atomically through Interlocked and return the new
 * value; starting from 0, Increment returns 1.
 */
using System.Threading;

namespace Meltavex.Pacs.ComponentModel
{
    public sealed class ReferenceCounter
    {
        public long ReferenceCount = 0;

        public long Increment()
        {
            return Interlocked.Increment(ref ReferenceCount);
        }

        public long Decrement()
        {
            return Interlocked.Decrement(ref ReferenceCount);
        }
    }
}
