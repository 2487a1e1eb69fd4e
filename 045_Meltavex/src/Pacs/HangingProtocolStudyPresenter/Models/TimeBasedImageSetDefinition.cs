/*
 * Holds one time-based image set definition: a number, a label, a selector category, relative-time
 * units, and two int pairs for relative time and an abstract prior value. Both pairs are created
 * lazily as (0, 0), so their getters never return null. Clone copies the scalars and builds new
 * pairs with the same values. Equality holds either for the same instance or when every field
 * matches.
 */
using System;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter.Models
{
    public sealed class TimeBasedImageSetDefinition : ICloneable
    {
        /// <summary>
        /// Defaults: image set number 0, category RelativeTime and units Unknown; the label stays
        /// null.
        /// </summary>
        public TimeBasedImageSetDefinition()
        {
            ImageSetNumber = 0;
            SelectorCategory = ImageSetSelectorCategory.RelativeTime;
            RelativeTimeUnits = RelativeTimeUnits.Unknown;
        }

        public uint ImageSetNumber { get; set; }

        public string ImageSetLabel { get; set; }

        public ImageSetSelectorCategory SelectorCategory { get; set; }

        /// <summary>
        /// The setter accepts null. The next get then replaces it with a new (0, 0) pair, so
        /// reading right after assigning null yields (0, 0).
        /// </summary>
        private ObjectPair<int, int> _relativeTime;
        public ObjectPair<int, int> RelativeTime
        {
            get
            {
                if (_relativeTime == null)
                {
                    _relativeTime = new ObjectPair<int, int>(0, 0);
                }

                return _relativeTime;
            }
            set
            {
                _relativeTime = value;
            }
        }

        public RelativeTimeUnits RelativeTimeUnits { get; set; }

        private ObjectPair<int, int> _abstractPriorValue;
        public ObjectPair<int, int> AbstractPriorValue
        {
            get
            {
                if (_abstractPriorValue == null)
                {
                    _abstractPriorValue = new ObjectPair<int, int>(0, 0);
                }
                return _abstractPriorValue;
            }
            set
            {
                _abstractPriorValue = value;
            }
        }

        /// <summary>
        /// A pair is copied only when its backing field exists. A pair never read on the source
        /// stays null on the clone, and the clone's getter then produces (0, 0) anyway, so the
        /// values match either way.
        /// </summary>
        public TimeBasedImageSetDefinition Clone()
        {
            var clone = new TimeBasedImageSetDefinition
            {
                ImageSetNumber = ImageSetNumber,
                SelectorCategory = SelectorCategory,
                RelativeTimeUnits = RelativeTimeUnits,
                ImageSetLabel = ImageSetLabel,
            };

            if (_relativeTime != null)
            {
                clone.RelativeTime = new ObjectPair<int, int>(RelativeTime.Value1, RelativeTime.Value2);
            }

            if (_abstractPriorValue != null)
            {
                clone.AbstractPriorValue = new ObjectPair<int, int>(AbstractPriorValue.Value1, AbstractPriorValue.Value2);
            }

            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TimeBasedImageSetDefinition);
        }

        /// <summary>
        /// base.Equals is object reference equality, so the same instance returns true at once.
        /// Otherwise a non-null argument must match on number, category, both pairs, units and
        /// label. Reading the pair properties here creates (0, 0) pairs on both objects if they
        /// were absent.
        /// </summary>
        private bool Equals(TimeBasedImageSetDefinition obj)
        {
            var result = base.Equals(obj);
            if (!result && obj != null)
            {
                result = ImageSetNumber == obj.ImageSetNumber &&
                         SelectorCategory == obj.SelectorCategory &&
                         RelativeTime == obj.RelativeTime &&
                         RelativeTimeUnits == obj.RelativeTimeUnits &&
                         AbstractPriorValue == obj.AbstractPriorValue &&
                         string.Equals(ImageSetLabel, obj.ImageSetLabel, StringComparison.CurrentCulture);
            }
            return result;
        }

        /// <summary>
        /// Two nulls are equal, and a null left side differs from any instance; otherwise the check
        /// goes to the private Equals.
        /// </summary>
        public static bool operator ==(TimeBasedImageSetDefinition lhs, TimeBasedImageSetDefinition rhs)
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

        public static bool operator !=(TimeBasedImageSetDefinition lhs, TimeBasedImageSetDefinition rhs)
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
