/*
 * Describes an image set as two ordered lists: image set selectors and time-based image sets. The
 * lists are created lazily, and Clone copies them element by element through each element's own
 * Clone. Equals and the == / != operators compare both lists in order. Reading either list
 * property creates an empty list on first use, so an instance that was never touched compares
 * equal to one whose lists were emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter.Models
{
    public sealed class ImageSetDefinition : ICloneable
    {
        /// <summary>
        /// The list has no setter. Callers fill it in place, and the getter replaces a null backing
        /// field with a new empty list, so it never returns null.
        /// </summary>
        private List<ImageSetSelectorDefinition> _imageSetSelectorSequence;
        public List<ImageSetSelectorDefinition> ImageSetSelectorSequence
        {
            get
            {
                if (_imageSetSelectorSequence == null)
                {
                    _imageSetSelectorSequence = new List<ImageSetSelectorDefinition>();
                }

                return _imageSetSelectorSequence;
            }
        }
        

        private List<TimeBasedImageSetDefinition> _timeBasedImageSetsSequence;
        public List<TimeBasedImageSetDefinition> TimeBasedImageSetsSequence
        {
            get
            {
                if (_timeBasedImageSetsSequence == null)
                {
                    _timeBasedImageSetsSequence = new List<TimeBasedImageSetDefinition>();
                }

                return _timeBasedImageSetsSequence;
            }
        }

        /// <summary>
        /// Builds a deep copy. The clone starts with empty lists and receives each element's Clone
        /// result in the same order, so editing the clone's elements leaves this instance
        /// unchanged.
        /// </summary>
        public ImageSetDefinition Clone()
        {
            var clone = new ImageSetDefinition();
            foreach (var imageSetSelector in ImageSetSelectorSequence)
            {
                clone.ImageSetSelectorSequence.Add(imageSetSelector.Clone());
            }
            foreach (var timeBasedImageSet in TimeBasedImageSetsSequence)
            {
                clone.TimeBasedImageSetsSequence.Add(timeBasedImageSet.Clone());
            }
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ImageSetDefinition);
        }

        /// <summary>
        /// Null gives false; otherwise both lists must match element by element using the elements'
        /// Equals, with order counting. For example, selectors [A, B] against [B, A] are unequal,
        /// and so are lists of different lengths.
        /// </summary>
        private bool Equals(ImageSetDefinition obj)
        {
            return !ReferenceEquals(obj, null) &&
                   ImageSetSelectorSequence.SequenceEqual(obj.ImageSetSelectorSequence) &&
                   TimeBasedImageSetsSequence.SequenceEqual(obj.TimeBasedImageSetsSequence);
        }

        /// <summary>
        /// Two null references are equal, and a null on the left is unequal to any instance;
        /// otherwise the check goes to the private Equals.
        /// </summary>
        public static bool operator ==(ImageSetDefinition lhs, ImageSetDefinition rhs)
        {
            var result = false;
            if (ReferenceEquals(lhs, null))
            {
                result = ReferenceEquals(rhs, null);
            }
            else
            {
                result = lhs.Equals(rhs);
            }
            return result;
        }

        public static bool operator !=(ImageSetDefinition lhs, ImageSetDefinition rhs)
        {
            var result = false;
            if (ReferenceEquals(lhs, null))
            {
                result = !ReferenceEquals(rhs, null);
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
    }
}
