/*
 * Keeps an ordered collection of display sets and stamps each added set's Number from a counter.
 * The counter starts at 1 and is reset only when the collection is cleared. Clone deep-copies the
 * sets along with the counter, and equality ignores order.
 */
using System;
using Meltavex.Applications.PacsViewer.AppCore;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class DisplaySetsSequence : CollectionEx<DisplaySet>, ICloneable
    {
        /// <summary>
        /// Removal neither lowers nor reuses this counter: after three sets are added and one is
        /// removed, the next set added gets 4.
        /// </summary>
        private uint _nextDisplaySetNumber = 1;

        public DisplaySetsSequence Clone()
        {
            DisplaySetsSequence displaySetsSequence = new DisplaySetsSequence();
            foreach (DisplaySet displaySet in this)
            {
                // Each cloned set is renumbered 1..n by OnItemAdded as it is added, overriding the
                // number DisplaySet.Clone copied.
                displaySetsSequence.Add(displaySet.Clone());
            }

            // Copied after the adds, so the clone hands out the same next number as this sequence.
            displaySetsSequence._nextDisplaySetNumber = _nextDisplaySetNumber;
            return displaySetsSequence;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as DisplaySetsSequence);
        }

        private bool Equals(DisplaySetsSequence obj)
        {
            // The base comparison comes from CollectionEx; when it already holds, the content
            // check is skipped.
            bool result = base.Equals(obj);

            if (!result && obj != null)
            {
                // The counts must match and each set of obj must be found here through
                // DisplaySet.Equals. Order is ignored and duplicates are not matched one to one.
                result = this.Count == obj.Count;
                if (result)
                {
                    foreach (DisplaySet displaySet in obj)
                    {
                        if (!this.Contains(displaySet))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            
            return result;
        }

        public static bool operator ==(DisplaySetsSequence lhs, DisplaySetsSequence rhs)
        {
            bool result = false;
            if ((object)lhs == null)
            {
                result = ((object)rhs == null);
            }
            else
            {
                result = lhs.Equals(rhs);
            }

            return result;
        }

        public static bool operator !=(DisplaySetsSequence lhs, DisplaySetsSequence rhs)
        {
            bool result = false;
            if ((object)lhs == null)
            {
                result = ((object)rhs != null);
            }
            else
            {
                result = !lhs.Equals(rhs);
            }

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        protected override void OnItemAdded(DisplaySet item, uint index)
        {
            base.OnItemAdded(item, index);

            // Set after the base handling, overwriting whatever number the added set carried.
            item.Number = _nextDisplaySetNumber++;
        }

        protected override void OnCollectionClear()
        {
            base.OnCollectionClear();

            // The next set added is numbered 1 again.
            _nextDisplaySetNumber = 1;
        }
    }
}
