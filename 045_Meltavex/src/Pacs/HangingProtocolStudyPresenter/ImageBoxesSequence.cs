/*
 * Keeps the image boxes of one display set and stamps each added box with the parent set and a
 * running number. Removal detaches the box from its parent, and clearing resets the counter to 1.
 * Changing the parent through the internal setter re-parents every box already held. Clone copies
 * the boxes into a new sequence under the same parent, and equality ignores order.
 */
using System;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class ImageBoxesSequence : CollectionEx<ImageBox>, ICloneable
    {
        /// <summary>
        /// Null after the parameterless constructor, so boxes added then get a null DisplaySet
        /// until the internal setter runs.
        /// </summary>
        private DisplaySet _displaySet;
        // This var must represent the next Meltavex.Pacs.HangingProtocolStudyPresenter.ImageBox.Number.
        // It just gets incremented by 1 every time a Meltavex.Pacs.HangingProtocolStudyPresenter.ImageBox 
        // is added (onAdd event) to this sequence.
        private uint _nextImageBoxNumber = 1;

        public ImageBoxesSequence()
        {
        }

        public ImageBoxesSequence(DisplaySet displaySet)
        {
            if (displaySet == null)
            {
                // The resource string is passed as the exception's parameter name.
                throw new ArgumentNullException(Strings.R_ImageBox0001);
            }
            _displaySet = displaySet;
        }

        /// <summary>
        /// Gets a reference to its parent <see cref="DisplaySet"/>.
        /// </summary>
        public DisplaySet DisplaySet
        { 
            get
            {
                return _displaySet;
            }
            internal set
            {
                // Assigned before the loop, so each box reads back the new parent.
                _displaySet = value;

                foreach (ImageBox imageBox in this)
                {
                    imageBox.DisplaySet = this.DisplaySet;
                }
            }
        }

        public ImageBoxesSequence Clone()
        {
            // The clone shares this sequence's parent, but nothing assigns it to that parent's
            // ImageBoxesSequence.
            ImageBoxesSequence imageBoxesSequence = new ImageBoxesSequence(_displaySet);
            foreach (ImageBox imageBox in this)
            {
                // Each added clone is renumbered 1..n by OnItemAdded, and the counter is then
                // overwritten with this sequence's value.
                imageBoxesSequence.Add(imageBox.Clone());
            }
            imageBoxesSequence._nextImageBoxNumber = _nextImageBoxNumber;
            return imageBoxesSequence;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ImageBoxesSequence);
        }

        private bool Equals(ImageBoxesSequence obj)
        {
            // The base comparison comes from CollectionEx; when it already holds, the content
            // check is skipped.
            bool result = base.Equals(obj);

            if (!result && obj != null)
            {
                // The counts must match and each box of obj must be found here through
                // ImageBox.Equals; order is ignored.
                result = this.Count == obj.Count;
                if (result)
                {
                    foreach (ImageBox imageBox in obj)
                    {
                        if (!this.Contains(imageBox))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            
            return result;
        }

        public static bool operator ==(ImageBoxesSequence lhs, ImageBoxesSequence rhs)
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

        public static bool operator !=(ImageBoxesSequence lhs, ImageBoxesSequence rhs)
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

        protected override void OnItemAdded(ImageBox item, uint index)
        {
            base.OnItemAdded(item, index);
            
            item.DisplaySet = this.DisplaySet;
            // Numbers come from the counter, not the index, and removal does not renumber. After
            // three boxes are added and the second is removed, the remaining numbers are 1 and 3,
            // and the next box gets 4.
            item.Number = _nextImageBoxNumber++;
        }

        protected override void OnItemRemoved(ImageBox item, uint index)
        {
            base.OnItemRemoved(item, index);

            // Only the parent is cleared; the box keeps its number.
            item.DisplaySet = null;
        }

        protected override void OnCollectionClear()
        {
            base.OnCollectionClear();

            // Runs after the base handling, so it clears the parent of every box the sequence
            // still enumerates at that point.
            foreach (ImageBox imageBox in this)
            {
                imageBox.DisplaySet = null;
            }

            // The next box added is numbered 1 again.
            _nextImageBoxNumber = 1;
        }
    }
}
