/*
 * Describes one display set in a hanging protocol layout: numbering and label, display flags,
 * justification, orientation, and three owned sequences of image boxes, filter operations and
 * sorting operations. The sequences are created lazily by their getters and have no setters, so
 * callers fill them in place. Clone writes cloned sequences straight into the copy's backing
 * fields. Equality is structural over the numbers, label, orientation, justifications, single-file
 * flag and the three sequences in order. The == and != operators handle null and then defer to it.
 */
using System;
using System.Linq;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol
{
    #region DisplaySetDefinition
    public class DisplaySetDefinition : ICloneable
    {
        /// <summary>
        /// These three fields stay null until first read through their getters, so the rest of the
        /// class reads them only through the properties.
        /// </summary>
        private ImageBoxesSequence _imageBoxesSequence;
        private FilterOperationsSequence _filterOperationsSequence;
        private SortingOperationsSequence _sortingOperationsSequence;

        private bool _applyOperationsToSingleFileOnly;
        private uint _number;
        private uint _imageSetNumber;
        private string _label;
        private bool _allowNonFilteredContent;
        private bool _showGreyScaleInverted;
        private bool _showGraphicAnnotations;
        private bool _showPatientDemographics;
        private DisplaySetJustification _displaySetHorizontaJustification;
        private DisplaySetJustification _displaySetVerticalJustification;

        private DisplaySetPatientOrientation _displaySetPatientOrientation;

        /// <summary>
        /// Sets the non-default starting values. The remaining flags start false, the
        /// justifications at their enum default and the orientation at null.
        /// </summary>
        public DisplaySetDefinition()
        {
            Number = 0;
            ImageSetNumber = 0;
            Label = String.Empty;
            AllowNonFilteredContent = true;
        }

        public bool ApplyOperationsToSingleFileOnly
        {
            get { return _applyOperationsToSingleFileOnly; }
            set { _applyOperationsToSingleFileOnly = value; }
        }

        public uint Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public uint ImageSetNumber
        {
            get { return _imageSetNumber; }
            set { _imageSetNumber = value; }
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public bool AllowNonFilteredContent
        {
            get { return _allowNonFilteredContent; }
            set { _allowNonFilteredContent = value; }
        }

        public bool ShowGreyScaleInverted
        {
            get { return _showGreyScaleInverted; }
            set { _showGreyScaleInverted = value; }
        }

        public bool ShowGraphicAnnotations
        {
            get { return _showGraphicAnnotations; }
            set { _showGraphicAnnotations = value; }
        }

        public bool ShowPatientDemographics
        {
            get { return _showPatientDemographics; }
            set { _showPatientDemographics = value; }
        }

        public DisplaySetJustification DisplaySetHorizontaJustification
        {
            get { return _displaySetHorizontaJustification; }
            set { _displaySetHorizontaJustification = value; }
        }

        public DisplaySetJustification DisplaySetVerticalJustification
        {
            get { return _displaySetVerticalJustification; }
            set { _displaySetVerticalJustification = value; }
        }

        public ImageBoxesSequence ImageBoxesSequence
        {
            get
            {
                // Because the sequence is created on first read, the getter never returns null.
                // Even Clone or Equals on an untouched instance allocates an empty sequence here.
                if (_imageBoxesSequence == null)
                {
                    _imageBoxesSequence = new ImageBoxesSequence();
                }
                return _imageBoxesSequence;
            }
        }

        public FilterOperationsSequence FilterOperationsSequence
        {
            get
            {
                if (_filterOperationsSequence == null)
                {
                    _filterOperationsSequence = new FilterOperationsSequence();
                }
                return _filterOperationsSequence;
            }
        }

        public SortingOperationsSequence SortingOperationsSequence
        {
            get
            {
                if (_sortingOperationsSequence == null)
                {
                    _sortingOperationsSequence = new SortingOperationsSequence();
                }
                return _sortingOperationsSequence;
            }
        }

        public DisplaySetPatientOrientation DisplaySetPatientOrientation
        {
            get { return _displaySetPatientOrientation; }
            set { _displaySetPatientOrientation = value; }
        }

        public DisplaySetDefinition Clone()
        {
            // Copies the scalar settings through the public setters; strings and enum values need
            // no deeper copy.
            DisplaySetDefinition displaySet = new DisplaySetDefinition
            {
                Number = Number,
                ImageSetNumber = ImageSetNumber,
                Label = Label,
                AllowNonFilteredContent = AllowNonFilteredContent,
                DisplaySetHorizontaJustification = DisplaySetHorizontaJustification,
                DisplaySetVerticalJustification = DisplaySetVerticalJustification,
                ApplyOperationsToSingleFileOnly = ApplyOperationsToSingleFileOnly
            };
            // A null orientation stays null in the copy. Otherwise a new
            // DisplaySetPatientOrientation is built from the Right and Bottom values, so the copy
            // does not share the instance.
            if (DisplaySetPatientOrientation != null)
            {
                displaySet.DisplaySetPatientOrientation =
                    new DisplaySetPatientOrientation(DisplaySetPatientOrientation.Right,
                                                     DisplaySetPatientOrientation.Bottom);
            }

            // Assigned to the fields because the properties are get-only. Reading the source's
            // properties first creates empty sequences where needed, so an untouched source yields
            // empty, non-null sequences in the copy.
            displaySet._imageBoxesSequence = ImageBoxesSequence.Clone();
            displaySet._filterOperationsSequence = FilterOperationsSequence.Clone();
            displaySet._sortingOperationsSequence = SortingOperationsSequence.Clone();

            return displaySet;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DisplaySetDefinition);
        }

        public bool Equals(DisplaySetDefinition obj)
        {
            // The same instance gives true at once. The != against null goes through the
            // overloaded operator, which for a non-null obj evaluates obj.Equals(null) and returns
            // without further recursion.
            bool Result = base.Equals((object)obj);
            if (!Result && obj != (DisplaySetDefinition)null)
            {
                // Label uses string ==, an ordinal, case-sensitive match. The three sequences must
                // hold equal elements in the same order. Because the getters create empty
                // sequences, an instance whose sequences were never read equals one whose
                // sequences are empty.
                Result = (
                    this.Number == obj.Number &&
                    this.ImageSetNumber == obj.ImageSetNumber &&
                    this.AllowNonFilteredContent == obj.AllowNonFilteredContent &&
                    this.Label == obj.Label &&
                    this.DisplaySetPatientOrientation == obj.DisplaySetPatientOrientation &&
                    this.DisplaySetHorizontaJustification == obj.DisplaySetHorizontaJustification &&
                    this.DisplaySetVerticalJustification == obj.DisplaySetVerticalJustification &&
                    this.ApplyOperationsToSingleFileOnly == obj.ApplyOperationsToSingleFileOnly &&
                    this.ImageBoxesSequence.SequenceEqual<ImageBoxDefinition>(obj.ImageBoxesSequence) &&
                    this.FilterOperationsSequence.SequenceEqual<FilterOperation>(obj.FilterOperationsSequence) &&
                    this.SortingOperationsSequence.SequenceEqual<SortingOperation>(obj.SortingOperationsSequence)
                    );
            }
            return Result;
        }

        public static bool operator ==(DisplaySetDefinition lhs, DisplaySetDefinition rhs)
        {
            bool Result = false;
            // Two null references are equal, and a null left side differs from any non-null right
            // side. Otherwise the typed Equals decides.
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

        public static bool operator !=(DisplaySetDefinition lhs, DisplaySetDefinition rhs)
        {
            bool Result = false;
            // Mirrors == by negating the same decisions, so the two operators never agree.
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
