/*
 * Models a presentation group of display sets whose Enabled state and Number can be derived from
 * other groups. A caller fills DisplaySetDependencyIndices with positions in a shared list of
 * groups, then assigns that list to PrimaryPresentationSequence. The setter fixes Number from the
 * dependencies at that moment, while Enabled is recomputed on each read. Clone and Equals work on
 * these values and on the owned DisplaySetsSequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol
{
    #region DisplaySetPresentationGroupDefinition
    public class DisplaySetPresentationGroupDefinition : ICloneable
    {
        /// <summary>
        /// These are positions into PrimaryPresentationSequence, not group numbers. Only the upper
        /// bound is checked before indexing, and the list is kept out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public List<int> DisplaySetDependencyIndices = new List<int>();

        private DisplaySetsSequence _displaySetsSequence;

        private IList<DisplaySetPresentationGroupDefinition> _primaryPresentationSequence;
        private bool _enabled;
        private uint _number;
        private string _description;
        private PartialDataDisplayHandling _partialDataDisplayHandling;

        public DisplaySetPresentationGroupDefinition()
        {
            Enabled = true;
            PartialDataDisplayHandling = PartialDataDisplayHandling.DisplayInStudyLayoutOrientation;
        }

        [XmlIgnore]
        public IList<DisplaySetPresentationGroupDefinition> PrimaryPresentationSequence
        {
            get { return _primaryPresentationSequence; }
            // Number is computed only here. The indices must therefore be in place before this
            // assignment, and later changes to them or to the other groups do not update it. The
            // result is the smallest non-zero Number among in-range dependencies: indices [0,2]
            // over groups numbered 4, 7, 2 give 2. With no candidates, Number becomes 0, because
            // MaxValue marks "none found". Assigning null while any index is present throws on
            // Count.
            set
            {
                _primaryPresentationSequence = value;
                uint minNumber = UInt32.MaxValue;
                foreach (int depIndex in DisplaySetDependencyIndices)
                {
                    if (depIndex < PrimaryPresentationSequence.Count &&
                        PrimaryPresentationSequence[depIndex].Number < minNumber && PrimaryPresentationSequence[depIndex].Number > 0)
                    {
                        minNumber = PrimaryPresentationSequence[depIndex].Number;
                    }
                }
                if (minNumber == UInt32.MaxValue)
                {
                    minNumber = 0;
                }
                Number = minNumber;
            }
        }

        public bool Enabled
        {
            get
            {
                // Once a primary list is attached, the stored flag is ignored. The group is
                // enabled only if some in-range dependency reads as enabled, which may recurse
                // into that group's own dependencies. With no indices, or only out-of-range ones
                // such as [5] against three groups, the result is false.
                if (PrimaryPresentationSequence != null && DisplaySetDependencyIndices != null)
                {
                    bool boolState = false;
                    foreach (int depIndex in DisplaySetDependencyIndices)
                    {
                        if (depIndex < PrimaryPresentationSequence.Count ) 
                        {
                            boolState = PrimaryPresentationSequence[depIndex].Enabled;
                        }
                        // An out-of-range index leaves boolState at its last value. That value is
                        // false, because the loop stops on the first true.
                        if (boolState)
                        {
                            break;
                        }
                    }
                    return boolState;
                }
                return _enabled;
            }
            set { _enabled = value; }
        }

        public uint Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public PartialDataDisplayHandling PartialDataDisplayHandling
        {
            get { return _partialDataDisplayHandling; }
            set { _partialDataDisplayHandling = value; }
        }

        public DisplaySetsSequence DisplaySetsSequence
        {
            get
            {
                if (_displaySetsSequence == null)
                {
                    _displaySetsSequence = new DisplaySetsSequence();
                }
                return _displaySetsSequence;
            }
        }

        public DisplaySetPresentationGroupDefinition Clone()
        {
            // Enabled is copied as currently computed and PrimaryPresentationSequence is not
            // carried over, so the copy reports that snapshot from its stored flag. The display
            // sets are deep-cloned, and the indices are copied into the copy's own list.
            DisplaySetPresentationGroupDefinition dSPresge = new DisplaySetPresentationGroupDefinition
            {
                Enabled = this.Enabled,
                Number = this.Number,
                Description = this.Description,
                _displaySetsSequence = this.DisplaySetsSequence.Clone(),
            };
            dSPresge.DisplaySetDependencyIndices.AddRange(this.DisplaySetDependencyIndices);
            return dSPresge;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DisplaySetPresentationGroupDefinition);
        }

        public bool Equals(DisplaySetPresentationGroupDefinition obj)
        {
            bool Result = base.Equals((object)obj);
            if (!Result && obj != (DisplaySetPresentationGroupDefinition)null)
            {
                // Compares the possibly derived Enabled value, so two groups with the same stored
                // data can differ if their primary lists differ. Display sets must match in order.
                Result = (
                    this.Enabled == obj.Enabled &&
                    this.Number == obj.Number &&
                    this.Description == obj.Description &&
                    this.DisplaySetsSequence.SequenceEqual<DisplaySetDefinition>(obj.DisplaySetsSequence)
                    );
            }
            return Result;
        }

        public static bool operator ==(DisplaySetPresentationGroupDefinition lhs, DisplaySetPresentationGroupDefinition rhs)
        {
            bool Result = false;
            if ((object)lhs == null)
            {
                Result = ((object)rhs == null);
            }
            else
            {
                Result = lhs.Equals(rhs);
            }
            return Result;
        }

        public static bool operator !=(DisplaySetPresentationGroupDefinition lhs, DisplaySetPresentationGroupDefinition rhs)
        {
            bool Result = false;
            if ((object)lhs == null)
            {
                Result = ((object)rhs != null);
            }
            else
            {
                Result = !(lhs.Equals(rhs));
            }
            return Result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    #endregion
}
