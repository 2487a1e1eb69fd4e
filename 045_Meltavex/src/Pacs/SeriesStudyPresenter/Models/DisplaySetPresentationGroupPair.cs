/*
 * Pairs one numbered layout for single-study viewing with one for multi-study viewing, and keeps
 * both layouts carrying the pair's number. The Number setter pushes a new value into whichever
 * layouts are set. Each layout setter stamps the current number onto the layout it receives, so
 * either order of assignment ends with matching numbers. Clone builds a new pair with a clone of
 * each non-null layout. Equality compares the number and both layouts with ==, and the null-safe
 * operators route through it.
 */
using System.Diagnostics.CodeAnalysis;
using Meltavex.Pacs.HangingProtocol;
using System;

namespace Meltavex.Pacs.SeriesStudyPresenter.Models
{
    public sealed class DisplaySetPresentationGroupPair : ICloneable
    {
        public uint _number;
        private DisplaySetPresentationGroupDefinition _singleStudyLayout;
        private DisplaySetPresentationGroupDefinition _multiStudyLayout;
        
        public uint Number
        {
            get
            {
                return _number;
            }

            set
            {
                // Equal values are skipped, so the layouts are touched only when the number really
                // changes.
                if (value != _number)
                {
                    _number = value;

                    if (_singleStudyLayout != null)
                    {
                        _singleStudyLayout.Number = _number;
                    }

                    if (_multiStudyLayout != null)
                    {
                        _multiStudyLayout.Number = _number;
                    }
                }
            }
        }

        public DisplaySetPresentationGroupDefinition SingleStudyLayout
        {
            get
            {
                return _singleStudyLayout;
            }

            set
            {
                // Assigning the same layout again does nothing; a new non-null layout takes the
                // pair's number, e.g. a layout numbered 7 put into pair 3 becomes 3.
                if (_singleStudyLayout != value)
                {
                    _singleStudyLayout = value;

                    if (_singleStudyLayout != null)
                    {
                        _singleStudyLayout.Number = this.Number;
                    }
                }
            }
        }

        public DisplaySetPresentationGroupDefinition MultiStudyLayout
        {
            get
            {
                return _multiStudyLayout;
            }

            set
            {
                if (_multiStudyLayout != value)
                {
                    _multiStudyLayout = value;

                    if (_multiStudyLayout != null)
                    {
                        _multiStudyLayout.Number = this.Number;
                    }
                }
            }
        }

        public DisplaySetPresentationGroupPair Clone()
        {
            // Number is set first in the initializer, so the cloned layouts are stamped with it as
            // they are assigned; null layouts stay null in the copy.
            return new DisplaySetPresentationGroupPair()
                   {
                       Number = this.Number,
                       
                       SingleStudyLayout = this.SingleStudyLayout == null
                                           ? null
                                           : this.SingleStudyLayout.Clone(),
                       
                       MultiStudyLayout = this.MultiStudyLayout == null
                                          ? null
                                          : this.MultiStudyLayout.Clone()
                   };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override bool Equals(object obj)
        {
            // A non-pair or null argument becomes null through the as cast, which the typed
            // overload answers with false.
            return this.Equals(obj as DisplaySetPresentationGroupPair);
        }

        public bool Equals(DisplaySetPresentationGroupPair obj)
        {
            // object.Equals here is reference equality, so the same instance matches at once;
            // otherwise a non-null argument matches when its number and both layouts compare equal
            // under ==.
            var result = base.Equals((object)obj);

            if (!result && obj != null)
            {
                result = this.Number == obj.Number
                         && this.SingleStudyLayout == obj.SingleStudyLayout
                         && this.MultiStudyLayout == obj.MultiStudyLayout;
            }

            return result;
        }

        public static bool operator ==(DisplaySetPresentationGroupPair lhs, DisplaySetPresentationGroupPair rhs)
        {
            var result = false;

            // The object casts make these reference null checks and avoid a recursive call back
            // into this operator; two nulls are equal, and a null left side is unequal to any
            // instance.
            if ((object)lhs == null)
            {
                result = (object)rhs == null;
            }
            else
            {
                result = lhs.Equals(rhs);
            }

            return result;
        }

        public static bool operator !=(DisplaySetPresentationGroupPair lhs, DisplaySetPresentationGroupPair rhs)
        {
            var result = false;

            if ((object)lhs == null)
            {
                result = (object)rhs != null;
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
