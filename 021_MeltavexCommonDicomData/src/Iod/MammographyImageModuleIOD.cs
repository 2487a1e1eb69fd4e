/*
 * Exposes the mammography acquisition attributes of an image as typed properties over the
 * inherited element list. String properties use GetString and SetString with a fixed VR per tag,
 * and their setters refuse null. The two yes/no flags map between bool and the text YES or NO.
 * Sequence properties add an empty SQ element on first read and wrap it in a sequence IOD, so just
 * reading them changes the list.
 */
using System;
using System.Text;
using Meltavex.Common.DicomData;


namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// based on DICOM Supplement 131: Mammography Computer-Assisted Detection Structured Reporting Storage SOP Classes
    ///    ( http://medical.nema.org/Dicom/Supps/DrftSupp/sup131_ft.pdf )
    /// The Mammography Image Module specifies Mammography acquisition attributes to describe the origin of an image.
    /// </summary>
    public sealed class MammographyImageModuleIOD : ImageIOD
    {

        public MammographyImageModuleIOD()
            : base()
        {
        }

        public MammographyImageModuleIOD(ElementList el)
            : base(el)
        {
        }


        /// <summary>
        /// Written as CS; a null value throws ArgumentNullException before anything is stored.
        /// </summary>
        public string PositionerType
        {
            get
            {
                return (this.GetString(VrDictionary.Tags.PositionerType));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.PositionerType, VR.CS, value);
            }
        }


        /// <summary>
        /// Read and written as decimal through GetDecimal and SetDecimal, the same pattern used by
        /// the other distance and angle properties below.
        /// </summary>
        public decimal DistanceSourcetoDetector
        {
            get
            {
                return (this.GetDecimal(VrDictionary.Tags.DistanceSourceToDetector));
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.DistanceSourceToDetector, value);
            }

        }


        public decimal DistanceSourcetoPatient
        {
            get
            {
                return (this.GetDecimal(VrDictionary.Tags.DistanceSourceToPatient));
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.DistanceSourceToPatient, value);
            }

        }


        public decimal PositionerPrimaryAngle
        {
            get
            {
                return (this.GetDecimal(VrDictionary.Tags.PositionerPrimaryAngle));
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.PositionerPrimaryAngle, value);
            }

        }


        public decimal PositionerSecondaryAngle
        {
            get
            {
                return (this.GetDecimal(VrDictionary.Tags.PositionerSecondaryAngle));
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.PositionerSecondaryAngle, value);
            }

        }


        public string ImageLaterality
        {
            get
            {
                return (this.GetString(VrDictionary.Tags.ImageLaterality));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.ImageLaterality, VR.CS, value);
            }
        }


        public string OrganExposed
        {
            get
            {
                return (this.GetString(VrDictionary.Tags.OrganExposed));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.OrganExposed, VR.CS, value);
            }
        }


        public bool ImplantPresent
        {
            get
            {
                string str = (this.GetString(VrDictionary.Tags.ImplantPresent));
                // The comparison ignores surrounding spaces and case, so " yes " reads as true,
                // while NO or any other text reads as false.
                if (str.Trim().ToUpper() == "YES")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                string str;
                if (value)
                {
                    str = "YES";
                }
                else
                {
                    str = "NO";
                }
                // Unlike the string properties, this writes a new CS element holding YES or NO
                // through elist.Add rather than through SetString.
                elist.Add(new Element(VrDictionary.Tags.ImplantPresent, VR.CS, str));
            }

        }


        public bool PartialView
        {
            get
            {
                string str = (this.GetString(VrDictionary.Tags.PartialView));
                // Same mapping as ImplantPresent: only YES, after trimming and upper-casing,
                // counts as true.
                if (str.Trim().ToUpper() == "YES")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                string str;
                if (value)
                {
                    str = "YES";
                }
                else
                {
                    str = "NO";
                }
                // true is stored as YES, false as NO, both as CS through elist.Add.
                elist.Add(new Element(VrDictionary.Tags.PartialView, VR.CS, str));
            }

        }


        public string PartialViewDescription
        {
            get
            {
                return (this.GetString(VrDictionary.Tags.PartialViewDescription));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Stored as ST rather than CS, because the description is free text instead of a
                // coded value.
                this.SetString(VrDictionary.Tags.PartialViewDescription, VR.ST, value);
            }
        }


        public CodeSequenceMacroIOD PartialViewCodeSequence
        {
            get
            {
                // Reading this property adds the tag if it is absent, so code that only wants to
                // know whether it is present should call elist.Exists directly.
                if (!elist.Exists(VrDictionary.Tags.PartialViewCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PartialViewCodeSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PartialViewCodeSequence));
            }
        }


        public AnatomicRegionSequenceIOD AnatomicRegionSequence
        {
            get
            {
                // Same lazy creation: an empty SQ element is added if it is missing, then wrapped
                // as AnatomicRegionSequenceIOD.
                if (!elist.Exists(VrDictionary.Tags.AnatomicRegionSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.AnatomicRegionSequence, VR.SQ));
                }
                return new AnatomicRegionSequenceIOD(elist.Get(VrDictionary.Tags.AnatomicRegionSequence));
            }
        }


        public PrimaryAnatomicStructureSequenceIOD PrimaryAnatomicStructureSequence
        {
            get
            {
                // Created empty on first read if missing, then wrapped as
                // PrimaryAnatomicStructureSequenceIOD.
                if (!elist.Exists(VrDictionary.Tags.PrimaryAnatomicStructureSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureSequence, VR.SQ));
                }
                return new PrimaryAnatomicStructureSequenceIOD(elist.Get(VrDictionary.Tags.PrimaryAnatomicStructureSequence));
            }
        }


        public ViewCodeSequenceIOD ViewCodeSequence
        {
            get
            {
                // Created empty on first read if missing, then wrapped as ViewCodeSequenceIOD.
                if (!elist.Exists(VrDictionary.Tags.ViewCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ViewCodeSequence, VR.SQ));
                }
                return new ViewCodeSequenceIOD(elist.Get(VrDictionary.Tags.ViewCodeSequence));
            }
        }
    }
}
