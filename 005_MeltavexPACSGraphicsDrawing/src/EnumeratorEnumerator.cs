/*
 * Chains a sequence of enumerators into one stream that yields every item of the first, then the
 * second, and so on. The object is its own enumerable, so GetEnumerator hands back this same
 * instance, and it can be walked only once because Reset is unsupported. Dispose releases the
 * inner enumerator being read and also every one not yet reached.
 */
namespace Meltavex.PACS.Graphics.Drawing {
    using System;
    using System.Collections.Generic;

    public class EnumeratorEnumerator<T> : IEnumerator<T>, IEnumerable<T> {
        IEnumerable<IEnumerator<T>> _enumerators;
        IEnumerator<IEnumerator<T>> _enumerator;
        IEnumerator<T> _current;

        public EnumeratorEnumerator(IEnumerable<IEnumerator<T>> enumerators) {
            _enumerators = enumerators;
            _enumerator = enumerators.GetEnumerator();
        }

        public T Current {
            get {
                // This is null before the first MoveNext and after the last item, so reading
                // Current at either time throws.
                if (_current == null) {
                    throw new InvalidOperationException();
                }
                return _current.Current;
            }
        }

        object System.Collections.IEnumerator.Current {
            get { return Current; }
        }

        public void Dispose() {
            if (_current != null) {
                _current.Dispose();
            }
            while (_enumerator.MoveNext()) {
                _enumerator.Current.Dispose();
            }
            _enumerator.Dispose();
        }

        public void Reset() {
            throw new NotSupportedException();
        }

        public bool MoveNext() {
            if (_current != null && _current.MoveNext()) {
                return true;
            }
            // The exhausted inner enumerator is disposed here, so its owner does not need to
            // dispose it.
            if (_current != null) {
                _current.Dispose();
                _current = null;
            }
            if (_enumerator.MoveNext()) {
                _current = _enumerator.Current;
                // This recursion skips empty inner enumerators. Each empty one in a row adds one
                // call level.
                return MoveNext();
            }
            else {
                return false;
            }
        }

        public IEnumerator<T> GetEnumerator() {
            return this;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return this;
        }
    }
}
