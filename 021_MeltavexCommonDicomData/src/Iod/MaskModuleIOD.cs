/*
 * Gives typed access to mask-subtraction attributes over the IODLegacy element list. Each
 * attribute has a Has... property that calls BaseElementList.Exists without changing anything,
 * paired with an accessor. The list-valued accessors add an empty element of the matching VR when
 * the tag is missing, so callers that only need to know whether data is present should check
 * Has... first. Integer scalars go through GetUShort and SetUShort, except TIDOffset, which reads
 * and writes a signed SS value directly on the element.
 */
using System;
using System.Text;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// This module exists in the Digital X-Ray Angiographic Image IOD, Digital
    /// X-Ray Cardiac Angiographic Image IOD, and a private Meltavex Angiography Image IOD.
    /// This module is marked 2C, because it is only applicable for
    /// the mask operations listed in the MaskOperation element.
    /// </summary>
    public sealed class MaskModuleIOD : IODLegacy
    {

        public MaskModuleIOD()
            : base()
        {
        }

        public MaskModuleIOD(ElementList el)
            : base(el)
        {
        }

        public bool HasMaskSubtractionSequence
        {
            get { return this.BaseElementList.Exists(VrDictionary.Tags.MaskSubtractionSequence); }
        }

        public ReferencedInstanceIOD MaskSubtractionSequence
        {
            get
            {
                // The lookup and wrapping are left to GetReferencedInstanceIOD.
                return this.GetReferencedInstanceIOD(VrDictionary.Tags.MaskSubtractionSequence);
            }
        }


        public bool HasMaskOperation
        {
            get { return this.BaseElementList.Exists(VrDictionary.Tags.MaskOperation); }
        }

        public string MaskOperation
        {
            get { return this.GetString(VrDictionary.Tags.MaskOperation); }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.MaskOperation, VR.CS, value);
            }
        }


        public bool HasApplicableFrameRange
        {
            get { return this.BaseElementList.Exists(VrDictionary.Tags.ApplicableFrameRange); }
        }

        public IntegerList ApplicableFrameRange
        {
            get
            {
                // If the tag is missing, an empty US element is added, so reading
                // ApplicableFrameRange creates the tag before the IntegerList wraps it.
                if (!this.elist.Exists(VrDictionary.Tags.ApplicableFrameRange))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.ApplicableFrameRange, VR.US));
                }
                return new IntegerList(this.elist.Get(VrDictionary.Tags.ApplicableFrameRange));
            }
        }

        public bool HasMaskFrameNumbers
        {
            get { return this.BaseElementList.Exists(VrDictionary.Tags.MaskFrameNumbers); }
        }

        public IntegerList MaskFrameNumbers
        {
            get
            {
                // Same lazy creation as ApplicableFrameRange: an empty US element is added if
                // missing, then wrapped as IntegerList.
                if (!this.elist.Exists(VrDictionary.Tags.MaskFrameNumbers))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.MaskFrameNumbers, VR.US));
                }
                return new IntegerList(this.elist.Get(VrDictionary.Tags.MaskFrameNumbers));
            }
        }
       


        public bool HasContractFrameAveraging
        {
            // The property name reads Contract, but the tag checked is ContrastFrameAveraging.
            get { return this.BaseElementList.Exists(VrDictionary.Tags.ContrastFrameAveraging); }
        }

        public int ContrastFrameAveraging
        {
            get
            {
                return GetUShort(VrDictionary.Tags.ContrastFrameAveraging);
            }

            set
            {
                // The int is cast to UInt16 before it is stored.
                this.SetUShort(VrDictionary.Tags.ContrastFrameAveraging, (UInt16)value);
            }
        }


        public bool HasMaskSubPixelShift
        {
            get { return (this.BaseElementList.Exists(VrDictionary.Tags.MaskSubPixelShift)); }
        }

        public FloatList MaskSubPixelShift
        {
            get
            {
                if (!this.elist.Exists(VrDictionary.Tags.MaskSubPixelShift))
                {
                    // Created as an empty FL element if missing, then wrapped as FloatList.
                    this.elist.Add(new Element(VrDictionary.Tags.MaskSubPixelShift, VR.FL));
                }
                return new FloatList(this.elist.Get(VrDictionary.Tags.MaskSubPixelShift));
            }
        }


        public bool HasTIDOffset
        {
            get { return this.BaseElementList.Exists(VrDictionary.Tags.TidOffset); }
        }

        public int TIDOffset
        {
            get
            {
                // An absent tag reads as 0 without creating anything, unlike the list getters
                // above.
                if (!this.elist.Exists(VrDictionary.Tags.TidOffset))
                {
                     return 0;
                }

                Element e = this.elist.Get(VrDictionary.Tags.TidOffset);

                // An element that exists but is empty also reads as 0; otherwise index 0 is
                // unboxed as Int16, so a stored -5 returns -5.
                if (e.VM == 0) return 0;
                else return (Int16)e.GetValue(0);

            }
            set
            {
                // The value is cast once here, so all three paths below store the same 16-bit
                // signed value.
                Int16 val = (Int16)value;
                if (!this.elist.Exists(VrDictionary.Tags.TidOffset))
                {
                    // A missing tag becomes a new SS element holding val, and the setter returns
                    // at once.
                    this.elist.Add(new Element(VrDictionary.Tags.TidOffset, VR.SS, val));
                    return;
                }

                Element e = this.elist.Get(VrDictionary.Tags.TidOffset);
                // An empty element gets val appended; otherwise index 0 is overwritten and any
                // further values stay as they are.
                if (e.VM == 0) e.Add(val);
                else e.SetValue(0, val);
            }
        }


        public bool HasMaskOperationExplanation
        {
            get { return this.BaseElementList.Exists(VrDictionary.Tags.MaskOperationExplanation); }
        }

        public string MaskOperationExplanation
        {
            get { return this.GetString(VrDictionary.Tags.MaskOperationExplanation); }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Stored as ST free text; null throws before the write.
                this.SetString(VrDictionary.Tags.MaskOperationExplanation, VR.ST, value);
            }
        }

        public bool HasRecommendedViewingMode
        {
            get { return this.BaseElementList.Exists(VrDictionary.Tags.RecommendedViewingMode); }
        }

        public string RecommendedViewingMode
        {
            get { return this.GetString(VrDictionary.Tags.RecommendedViewingMode); }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Stored as CS; null throws before the write.
                this.SetString(VrDictionary.Tags.RecommendedViewingMode, VR.CS, value);
            }
        }


        public bool HasSubtractionItemID
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.SubtractionItemID); }
        }

        public int SubtractionItemID
        {
            get
            {
                return GetUShort(VrDictionary.Tags.SubtractionItemID);
            }

            set
            {
                this.SetUShort(VrDictionary.Tags.SubtractionItemID, (Int16)value);
            }
        }

    }

}
