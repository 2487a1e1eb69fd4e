/*
 * Base for lazy sequences of pixel streams: a subclass returns the next stream from GetNextStream,
 * or null when none are left, and MoveNext stores that result as Current.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.TestPatterns
{
    // Enumerates pixel streams produced one at a time by a derived class.

    public abstract class PixelStreamEnumerator : IEnumerable<PixelStream>, IEnumerator<PixelStream>
    {
        protected PixelStream _stream;

        // ///////////////////////////////////////////////////////////////////
        protected abstract PixelStream GetNextStream();

        // ///////////////////////////////////////////////////////////////////
        public PixelStreamEnumerator() {
        }

        // ///////////////////////////////////////////////////////////////////
        public IEnumerator<PixelStream> GetEnumerator() {
            // The object is its own enumerator, so it can be walked only once; a second foreach
            // resumes where the first stopped, and Reset is not supported.
            return this;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this;
        }

        // ///////////////////////////////////////////////////////////////////
        public void Dispose() {
        }

        // ///////////////////////////////////////////////////////////////////
        public PixelStream Current {
            get {
                // The stream is null before the first MoveNext and again after the end, so Current
                // throws in either case.
                if (_stream == null) {
                    throw new InvalidOperationException();
                }
                return _stream;
            }
        }

        object IEnumerator.Current {
            get {
                return Current;
            }
        }

        // ///////////////////////////////////////////////////////////////////
        public bool MoveNext() {
            _stream = GetNextStream();
            return _stream != null;
        }

        // ///////////////////////////////////////////////////////////////////
        public void Reset() {
            throw new NotSupportedException();
        }
    }

}
