using System;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol
{
    /// <summary>
    /// Definition of a Time Based Image Set object
    /// </summary>
    public class TimeBasedImageSetDefinition : ICloneable
    {
        private uint mImageSetNumber;
        private ImageSetSelectorCategory mSelectorCategory;
        /// <summary>
        /// RelativeTime starts as a (0, 0) pair, but AbstractPriorValue and
        /// AbstractPriorCodeSequence start as null. The setters accept null, so any of the three
        /// may be null.
        /// </summary>
        private ObjectPair<int, int> mRelativeTime;
        private RelativeTimeUnits mRelativeTimeUnits;
        private ObjectPair<int, int> mAbstractPriorValue;
        private CodeSequenceMacro mAbstractPriorCodeSequence;
        private string mImageSetLabel;

        /// <summary>
        /// Constructor. Creates an empty object.
        /// </summary>
        public TimeBasedImageSetDefinition()
        {
            ImageSetNumber = 0;
            ImageSetLabel = string.Empty;
            SelectorCategory = ImageSetSelectorCategory.NA;
            RelativeTime = new ObjectPair<int, int>(0, 0);
            RelativeTimeUnits = RelativeTimeUnits.NA;
        }

        /// <summary>
        /// The image set number that this time set applies to
        /// </summary>
        public uint ImageSetNumber
        {
            get { return mImageSetNumber; }
            set { mImageSetNumber = value; }
        }

        /// <summary>
        /// The type of time selector for this image set
        /// </summary>
        public ImageSetSelectorCategory SelectorCategory
        {
            get { return mSelectorCategory; }
            set { mSelectorCategory = value; }
        }

        /// <summary>
        /// The relative time for this image set
        /// </summary>
        public ObjectPair<int, int> RelativeTime
        {
            get { return mRelativeTime; }
            set { mRelativeTime = value; }
        }

        /// <summary>
        /// The units of time to compare
        /// </summary>
        public RelativeTimeUnits RelativeTimeUnits
        {
            get { return mRelativeTimeUnits; }
            set { mRelativeTimeUnits = value; }
        }

        /// <summary>
        /// The abstract prior value for this image set
        /// </summary>
        public ObjectPair<int, int> AbstractPriorValue
        {
            get { return mAbstractPriorValue; }
            set { mAbstractPriorValue = value; }
        }

        /// <summary>
        /// The abstract prior code for this image set
        /// </summary>
        public CodeSequenceMacro AbstractPriorCodeSequence
        {
            get { return mAbstractPriorCodeSequence; }
            set { mAbstractPriorCodeSequence = value; }
        }

        /// <summary>
        /// The label associated with this image set
        /// </summary>
        public string ImageSetLabel
        {
            get { return mImageSetLabel; }
            set { mImageSetLabel = value; }
        }

        #region ICloneable methods

        /// <summary>
        /// Create a deep clone of this object
        /// </summary>
        /// <returns>An independent copy of this object</returns>
        public TimeBasedImageSetDefinition Clone()
        {
            // The constructor puts a new (0, 0) pair in RelativeTime. If the source's RelativeTime
            // is null, the clone still holds (0, 0), so it is not null like the source.
            TimeBasedImageSetDefinition result = new TimeBasedImageSetDefinition()
            {
                ImageSetNumber = this.ImageSetNumber,
                SelectorCategory = this.SelectorCategory,
                RelativeTimeUnits = this.RelativeTimeUnits,
                ImageSetLabel = this.ImageSetLabel,
            };
            if (RelativeTime != null)
            {
                // New pairs are built so the clone does not share a mutable pair with this object.
                result.RelativeTime = new ObjectPair<int, int>(this.RelativeTime.Value1, this.RelativeTime.Value2);
            }
            if (AbstractPriorValue != null)
            {
                result.AbstractPriorValue = new ObjectPair<int, int>(this.AbstractPriorValue.Value1, this.AbstractPriorValue.Value2);
            }
            if (this.AbstractPriorCodeSequence != null)
            {
                // Only these four fields are copied into the new macro; any other state the source
                // CodeSequenceMacro holds does not reach the clone.
                result.AbstractPriorCodeSequence = new CodeSequenceMacro()
                    {
                        CodeMeaning = this.AbstractPriorCodeSequence.CodeMeaning,
                        CodeValue = this.AbstractPriorCodeSequence.CodeValue,
                        CodingSchemeDesignator = this.AbstractPriorCodeSequence.CodingSchemeDesignator,
                        CodingSchemeVersion = this.AbstractPriorCodeSequence.CodingSchemeVersion
                    };
            }
            return result;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region Equality functions

        /// <summary>
        /// Compare to objects for equality
        /// </summary>
        /// <param name="obj">The object to compare to this object</param>
        /// <returns>True or false</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as TimeBasedImageSetDefinition);
        }

        /// <summary>
        /// Compare to objects for equality
        /// </summary>
        /// <param name="obj">The object to compare to this object</param>
        /// <returns>True or false</returns>
        private bool Equals(TimeBasedImageSetDefinition obj)
        {
            bool eq = base.Equals(obj);
            if (!eq && obj != null)
            {
                eq = (ImageSetNumber == obj.ImageSetNumber) &&
                    (SelectorCategory == obj.SelectorCategory) &&
                    (RelativeTime == obj.RelativeTime) &&
                    (RelativeTimeUnits == obj.RelativeTimeUnits) &&
                    (AbstractPriorValue == obj.AbstractPriorValue) &&
                    (String.Equals(ImageSetLabel, obj.ImageSetLabel, StringComparison.CurrentCulture));
                if (eq)
                {
                    // Two null codes count as equal, one null and one set do not, and two set
                    // codes are compared field by field on the same four fields that Clone copies.
                    eq = AbstractPriorCodeSequence == null && obj.AbstractPriorCodeSequence == null ||
                                AbstractPriorCodeSequence != null && obj.AbstractPriorCodeSequence != null &&
                                (AbstractPriorCodeSequence.CodeMeaning == obj.AbstractPriorCodeSequence.CodeMeaning) &&
                                (AbstractPriorCodeSequence.CodeValue == obj.AbstractPriorCodeSequence.CodeValue) &&
                                (AbstractPriorCodeSequence.CodingSchemeDesignator == obj.AbstractPriorCodeSequence.CodingSchemeDesignator) &&
                                (AbstractPriorCodeSequence.CodingSchemeVersion == obj.AbstractPriorCodeSequence.CodingSchemeVersion);
                }
            }
            return eq;
        }

        /// <summary>
        /// == comparison operator for a \c TimeBasedImageSetDefinition
        /// </summary>
        /// <param name="lhs">The \c TimeBasedImageSetDefinition to test on the left</param>
        /// <param name="rhs">The \c TimeBasedImageSetDefinition to test on the right</param>
        /// <returns>True, if equal, false otherwise</returns>
        public static bool operator ==(TimeBasedImageSetDefinition lhs, TimeBasedImageSetDefinition rhs)
        {
            bool result = false;
            if (Object.ReferenceEquals(lhs, null))
            {
                result = Object.ReferenceEquals(rhs, null);
            }
            else
            {
                result = lhs.Equals(rhs);
            }
            return result;
        }

        /// <summary>
        /// != comparison operator for a \c TimeBasedImageSetDefinition
        /// </summary>
        /// <param name="lhs">The \c TimeBasedImageSetDefinition to test on the left</param>
        /// <param name="rhs">The \c TimeBasedImageSetDefinition to test on the right</param>
        /// <returns>True, if not equal, false otherwise</returns>
        public static bool operator !=(TimeBasedImageSetDefinition lhs, TimeBasedImageSetDefinition rhs)
        {
            bool result = false;
            if (Object.ReferenceEquals(lhs, null))
            {
                result = !Object.ReferenceEquals(rhs, null);
            }
            else
            {
                result = !lhs.Equals(rhs);
            }
            return result;
        }

        /// <summary>
        /// Provide a hash code for this object
        /// </summary>
        /// <returns>A hash code of this object</returns>
        public override int GetHashCode()
        {
            // The hash is based on reference while Equals compares by value, so two equal
            // definitions can hash differently.
            return base.GetHashCode();
        }
        #endregion

    }
}
