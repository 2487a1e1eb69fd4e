/*
 * Maps text object attributes to typed properties: annotation units, unformatted text, bounding
 * box corners, horizontal justification, anchor point and anchor visibility. Coded string values
 * are translated to enums or booleans on read and written back as upper-case CS text. The point
 * properties return PointFList wrappers over FL elements, creating an empty element when none
 * exists.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// TextObjectModule Macro for DICOM
    /// </summary>
    public class TextObjectIOD : IODLegacy
    {
        public TextObjectIOD()
            : base()
        {
        }

        public TextObjectIOD(ElementList list)
            : base(list)
        {
        } // TextObjectIOD()

        public AnnotationUnits BoundingBoxAnnotationUnits
        {
            get
            {
                // Only DISPLAY, compared without case, reads as Display; every other value, an
                // absent one included, reads as Pixel.
                if (String.Compare(GetString(VrDictionary.Tags.BoundingBoxAnnotationUnits), 
                    "DISPLAY", true) == 0)
                    return AnnotationUnits.Display;
                else
                    return AnnotationUnits.Pixel;
            }
            set
            {
                // Only the two defined enum values are written. Any other integer cast to
                // AnnotationUnits throws ArgumentException and leaves the element unchanged.
                switch (value)
                {
                    case AnnotationUnits.Display:
                        SetString(VrDictionary.Tags.BoundingBoxAnnotationUnits, VR.CS, "DISPLAY");
                        break;
                    case AnnotationUnits.Pixel:
                        SetString(VrDictionary.Tags.BoundingBoxAnnotationUnits, VR.CS, "PIXEL");
                        break;
                    default:
                        throw new System.ArgumentException("undefined setting for annotation units");
                } // switch
            }
        } // BoundingBoxAnnotationUnits

        public AnnotationUnits AnchorPointAnnotationUnits
        {
            get
            {
                // Same rule as the bounding box units: anything but DISPLAY reads as Pixel.
                if (String.Compare(GetString(VrDictionary.Tags.AnchorPointAnnotationUnits),
                    "DISPLAY", true) == 0)
                    return AnnotationUnits.Display;
                else
                    return AnnotationUnits.Pixel;
            } // get
            set
            {
                switch (value)
                {
                    case AnnotationUnits.Display:
                        SetString(VrDictionary.Tags.AnchorPointAnnotationUnits, VR.CS, "DISPLAY");
                        break;
                    case AnnotationUnits.Pixel:
                        SetString(VrDictionary.Tags.AnchorPointAnnotationUnits, VR.CS, "PIXEL");
                        break;
                    default:
                        throw new System.ArgumentException("undefined setting for annotation units");
                } // switch
            } // set
        } // AnchorPointAnnotationUnits

        /// <summary>
        /// Stored with VR ST, with no null check of its own; the value goes straight to SetString.
        /// </summary>
        public string UnformattedText
        {
            get { return GetString(VrDictionary.Tags.UnformattedTextValue); }
            set { SetString(VrDictionary.Tags.UnformattedTextValue, VR.ST, value); }
        } // UnformattedText

        public PointFList BoundingBoxTopLeftHandCorner
        {
            get
            {
                // Creates the FL element empty when absent, so a PointFList is always returned.
                // Each call wraps the same stored element in a new PointFList.
                if (!BaseElementList.Exists(VrDictionary.Tags.BoundingBoxTopLeftHandCorner))
                    BaseElementList.Add(new Element(VrDictionary.Tags.BoundingBoxTopLeftHandCorner, VR.FL));

                return new PointFList(BaseElementList.Get(VrDictionary.Tags.BoundingBoxTopLeftHandCorner));
            }
        } // BoundingBoxTopLeftHandCorner

        public PointFList BoundingBoxBottomRightHandCorner
        {
            get
            {
                // Same create-on-read step as the top left corner, on its own FL element.
                if (!BaseElementList.Exists(VrDictionary.Tags.BoundingBoxBottomRightHandCorner))
                    BaseElementList.Add(new Element(VrDictionary.Tags.BoundingBoxBottomRightHandCorner, VR.FL));

                return new PointFList(BaseElementList.Get(VrDictionary.Tags.BoundingBoxBottomRightHandCorner));
            }
        } // BoundingBoxBottomRightHandCorner

        public HorizontalJustification HorizontalAlignment
        {
            get
            {
                string horizontalJustification = GetString(VrDictionary.Tags.BoundingBoxTextHorizontalJustification);

                // Unlike the other coded properties, no default applies here. Any value other than
                // LEFT, RIGHT or CENTER, compared without case, throws ArgumentException, so
                // reading fails on an element that holds an empty or unknown code.
                if (String.Compare(horizontalJustification, "LEFT", true) == 0)
                    return HorizontalJustification.Left;
                else if (String.Compare(horizontalJustification, "RIGHT", true) == 0)
                    return HorizontalJustification.Right;
                else if (String.Compare(horizontalJustification, "CENTER", true) == 0)
                    return HorizontalJustification.Center;
                else
                    throw new System.ArgumentException("invalid horizontal justification in file.  see DICOM Part 3, C.10.5");

            } // get
            set
            {
                // Each enum value maps to its upper-case code; an undefined value throws before
                // anything is written.
                switch (value)
                {
                    case HorizontalJustification.Left:
                        SetString(VrDictionary.Tags.BoundingBoxTextHorizontalJustification, VR.CS, "LEFT");
                        break;
                    case HorizontalJustification.Right:
                        SetString(VrDictionary.Tags.BoundingBoxTextHorizontalJustification, VR.CS, "RIGHT");
                        break;
                    case HorizontalJustification.Center:
                        SetString(VrDictionary.Tags.BoundingBoxTextHorizontalJustification, VR.CS, "CENTER");
                        break;
                    default:
                        throw new System.ArgumentException("undefined setting for horizontal justification");
                } // switch
            } // set
        } // HorizontalAlignment

        public PointFList AnchorPoint
        {
            get
            {
                // Uses the same create-on-read step as the bounding box corners.
                if (!BaseElementList.Exists(VrDictionary.Tags.AnchorPoint))
                    BaseElementList.Add(new Element(VrDictionary.Tags.AnchorPoint, VR.FL));

                return new PointFList(BaseElementList.Get(VrDictionary.Tags.AnchorPoint));
            } // get
        } // AnchorPoint

        public bool AnchorPointVisible
        {
            get
            {
                // Only Y, in any case, reads as visible; N or any other value reads as hidden. The
                // setter writes only Y or N.
                if (String.Compare(GetString(VrDictionary.Tags.AnchorPointVisibility), "Y", true) == 0)
                    return true;
                else
                    return false;
            } // get
            set
            {
                if (value == true)
                    SetString(VrDictionary.Tags.AnchorPointVisibility, VR.CS, "Y");
                else
                    SetString(VrDictionary.Tags.AnchorPointVisibility, VR.CS, "N");
            }
        } // AnchorPointVisible
    } // TextObjectIOD
} // Meltavex.Common.DicomData.Iod
