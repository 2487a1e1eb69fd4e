/*
 * Wraps one item of a beam's block sequence, stored in the element owned by SQIOD. Scalar
 * attributes go through GetString/SetString with a fixed VR per setter, and each setter throws on
 * null. Only SourceToBlockTrayDistance is a DecimalList, created the first time it is read.
 * Numeric fields such as BlockNumber, BlockThickness and BlockData are passed as text, so callers
 * format them.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
        public sealed class BlockSequenceIOD : SQIOD
    {
        /// <summary>
        /// Creates an item carrying only the block sequence tag; attributes appear as their setters
        /// run.
        /// </summary>
        public BlockSequenceIOD ():base (VrDictionary.Tags.BlockSequence){}

        /// <summary>
        /// Accepts only an element tagged as the block sequence; a null element gets
        /// ArgumentNullException, and any other tag gets ApplicationException.
        /// </summary>
        public BlockSequenceIOD (Element e):base(e)
        {
            if (e==null){throw new ArgumentNullException("e");}
            if (e.Tag != VrDictionary.Tags.BlockSequence){throw new ApplicationException("Invalid Element for Block_Sequence");}
        }
                public string BlockTrayId
        {
            get {return GetString(VrDictionary.Tags.BlockTrayId);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BlockTrayId,VR.SH,value);}
        }
                public DecimalList SourceToBlockTrayDistance
        {
            // Reading adds an empty DS element when the tag is absent, so inspecting the distance
            // on a block that never had one changes the item.
            get{ if(!this.e.Exists(VrDictionary.Tags.SourceToBlockTrayDistance)){this.e.Add(new Element(VrDictionary.Tags.SourceToBlockTrayDistance,  VR.DS));} return  new DecimalList (this.e.GetSequenceElement(VrDictionary.Tags.SourceToBlockTrayDistance));}
        }
                public string BlockType
        {
            get {return GetString(VrDictionary.Tags.BlockType);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BlockType,VR.CS,value);}
        }
                public string BlockDivergence
        {
            get {return GetString(VrDictionary.Tags.BlockDivergence);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BlockDivergence,VR.CS,value);}
        }
                public string BlockMountingPosition
        {
            get {return GetString(VrDictionary.Tags.BlockMountingPosition);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BlockMountingPosition,VR.CS,value);}
        }
                public string BlockNumber
        {
            // Block number is IS text, for example "1"; nothing here checks it for uniqueness
            // among the blocks of a beam.
            get {return GetString(VrDictionary.Tags.BlockNumber);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BlockNumber,VR.IS,value);}
        }
                public string BlockName
        {
            get {return GetString(VrDictionary.Tags.BlockName);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BlockName,VR.LO,value);}
        }
                public string BlockThickness
        {
            get {return GetString(VrDictionary.Tags.BlockThickness);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BlockThickness,VR.DS,value);}
        }
                public string BlockNumberOfPoints
        {
            // BlockNumberOfPoints and BlockData are separate tags, and nothing here relates the
            // count to how many values BlockData holds.
            get {return GetString(VrDictionary.Tags.BlockNumberOfPoints);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BlockNumberOfPoints,VR.IS,value);}
        }
                public string BlockData
        {
            get {return GetString(VrDictionary.Tags.BlockData);}
            set {if (value==null){throw new ArgumentNullException("value");}
                // BlockData is written as a single string with VR.DS, so the whole value list
                // arrives already formatted by the caller.
                SetString(VrDictionary.Tags.BlockData,VR.DS,value);}
        }
                public string MaterialId
        {
            get {return GetString(VrDictionary.Tags.MaterialId);}
            set {if (value==null){throw new ArgumentNullException("value");}
                // Same tag and VR as MaterialId in BrachyAccessoryDeviceSequenceIOD.
                SetString(VrDictionary.Tags.MaterialId,VR.SH,value);}
        }
    }
}
