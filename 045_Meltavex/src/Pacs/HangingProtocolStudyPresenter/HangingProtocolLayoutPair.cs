/*
 * Pairs a single-study layout and a multi-study layout under one number and keeps that number
 * pushed into both. Changing Number updates whichever layouts are set, and assigning a layout
 * stamps it with the pair's current number. Clone deep-copies both layouts, Equals compares the
 * number and both layouts, and the generated hash mixes the layouts' Guids.
 */
using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class HangingProtocolLayoutPair : Model, ICloneable
    {
        /// <summary>
        /// Writing this field directly bypasses the push to the layouts and the change notification
        /// that the Number setter performs.
        /// </summary>
        public uint _number;
        private HangingProtocolDisplay _singleStudyLayout;
        private HangingProtocolDisplay _multiStudyLayout;

        public uint Number
        {
            get
            {
                return _number;
            }
            set
            {
                if (value != _number)
                {
                    _number = value;
                    // An absent layout is skipped here; it receives the number when it is assigned
                    // later.
                    if (_singleStudyLayout != null)
                    {
                        _singleStudyLayout.Number = _number;
                    }

                    if (_multiStudyLayout != null)
                    {
                        _multiStudyLayout.Number = _number;
                    }

                    OnPropertyChanged("Number");
                }
            }
        }

        public HangingProtocolDisplay SingleStudyLayout
        {
            get
            {
                return _singleStudyLayout;
            }
            set
            {
                if (_singleStudyLayout != value)
                {
                    _singleStudyLayout = value;
                    // Assigning a layout overwrites that layout's own number with the pair's.
                    // Assigning null empties the slot without touching the old layout, which keeps
                    // the number it had.
                    if (_singleStudyLayout != null)
                    {
                        _singleStudyLayout.Number = this.Number;
                    }
                    OnPropertyChanged("SingleStudyLayout");
                }
            }
        }

        public HangingProtocolDisplay MultiStudyLayout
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
                    OnPropertyChanged("MultiStudyLayout");
                }
            }
        }

        public HangingProtocolLayoutPair Clone()
        {
            // Object initializers run in order, so Number is set first while no layouts are
            // present, and each cloned layout then receives it from its setter.
            return new HangingProtocolLayoutPair
                       {
                           Number = this.Number,
                           SingleStudyLayout = (this.SingleStudyLayout == null) ? null : this.SingleStudyLayout.Clone(),
                           MultiStudyLayout = (this.MultiStudyLayout == null) ? null : this.MultiStudyLayout.Clone()
                       };
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HangingProtocolLayoutPair);
        }

        public bool Equals(HangingProtocolLayoutPair obj)
        {
            bool result = base.Equals(obj);
            
            if (!result && obj != null)
            {
                // Layouts are compared with HangingProtocolDisplay's == operator.
                result = (this.Number == obj.Number) &&
                         (this.SingleStudyLayout == obj.SingleStudyLayout) &&
                         (this.MultiStudyLayout == obj.MultiStudyLayout);
            }
            
            return result;
        }

        public static bool operator ==(HangingProtocolLayoutPair lhs, HangingProtocolLayoutPair rhs)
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

        public static bool operator !=(HangingProtocolLayoutPair lhs, HangingProtocolLayoutPair rhs)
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

        protected override int GenerateHashCode()
        {
            // A missing layout contributes 255, so with both missing the result is 255 ^ 255 = 0.
            // Two layouts with the same Guid also give 0.
            int singleHash = (this.SingleStudyLayout == null) ? 255 : this.SingleStudyLayout.Guid.GetHashCode();
            int multiHash = (this.MultiStudyLayout == null) ? 255 : this.MultiStudyLayout.Guid.GetHashCode();
            
            return (singleHash ^ multiHash);
        }
    }
}
