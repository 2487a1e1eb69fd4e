/*
 * Exposes the multi-frame functional groups module: the shared and per-frame functional group
 * sequences, whose items are read as MultiFrameFunctionalGroupsMacroModuleIOD, plus instance,
 * content date and time, frame count and concatenation attributes. The sequence getters add an
 * empty SQ element when the tag is missing, so check HasX when the data set must stay unchanged.
 * Each scalar property maps one tag onto an IODLegacy typed accessor, except ContentDateTime,
 * which spans the date and time tags.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class MultiFrameFunctionalGroupsModuleIOD : IODLegacy
    {
        public MultiFrameFunctionalGroupsModuleIOD()
            : base()
        {
        }
        public MultiFrameFunctionalGroupsModuleIOD(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Presence test only; the getter below creates the tag when it is absent.
        /// </summary>
        public bool HasSharedFunctionalGroupsSequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.SharedFunctionalGroupsSequence));
            }
        }
        public SequenceIOD<MultiFrameFunctionalGroupsMacroModuleIOD> SharedFunctionalGroupsSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.SharedFunctionalGroupsSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.SharedFunctionalGroupsSequence, VR.SQ));
                }
                return (new SequenceIOD<MultiFrameFunctionalGroupsMacroModuleIOD>(BaseElementList.Get(VrDictionary.Tags.SharedFunctionalGroupsSequence), 0));
            }
        }

        public bool HasPerFrameFunctionalGroupsSequence
        {
            get
            {
                // Requires the element to be a sequence as well as present, so a per-frame tag
                // stored with another VR reports false here. PerframeFunctionalGroupsSequence
                // would still pass that same element to SequenceIOD, because it only adds an
                // element when the tag is missing.
                return (Exists(VrDictionary.Tags.PerFrameFunctionalGroupsSequence) && BaseElementList.Get(VrDictionary.Tags.PerFrameFunctionalGroupsSequence).VR == VR.SQ);
            }
        }
        /// <summary>
        /// Adds an empty SQ element if the tag is absent, then wraps it with the same 0 argument as
        /// the shared sequence getter.
        /// </summary>
        public SequenceIOD<MultiFrameFunctionalGroupsMacroModuleIOD> PerframeFunctionalGroupsSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.PerFrameFunctionalGroupsSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.PerFrameFunctionalGroupsSequence, VR.SQ));
                }
                return (new SequenceIOD<MultiFrameFunctionalGroupsMacroModuleIOD>(BaseElementList.Get(VrDictionary.Tags.PerFrameFunctionalGroupsSequence), 0));
            }
        }

        public Int32 InstanceNumber
        {
            get
            {
                return (GetInteger(VrDictionary.Tags.InstanceNumber));
            }
            set
            {
                SetInteger(VrDictionary.Tags.InstanceNumber, value);
            }
        }

        public DateTime ContentDate
        {
            get
            {
                return (GetDate(VrDictionary.Tags.ContentDate));
            }
            set
            {
                SetDate(VrDictionary.Tags.ContentDate, value);
            }
        }

        public DateTime ContentTime
        {
            get
            {
                return (GetTime(VrDictionary.Tags.ContentTime));
            }
            set
            {
                SetTime(VrDictionary.Tags.ContentTime, value);
            }
        }

        /// <summary>
        /// The getter combines the ContentDate and ContentTime tags into one DateTime. The setter
        /// passes the same value to SetDate and SetTime, so both tags are updated together from one
        /// DateTime.
        /// </summary>
        public DateTime ContentDateTime
        {
            get
            {
                return (GetCombinedDateTime(VrDictionary.Tags.ContentDate, VrDictionary.Tags.ContentTime));
            }
            set
            {
                SetDate(VrDictionary.Tags.ContentDate, value);
                SetTime(VrDictionary.Tags.ContentTime, value);
            }
        }

        public Int32 NumberofFrames
        {
            get
            {
                return (GetInteger(VrDictionary.Tags.NumberOfFrames));
            }
            set
            {
                SetInteger(VrDictionary.Tags.NumberOfFrames, value);
            }
        }

        /// <summary>
        /// Read through GetULong and explicitly cast to Int32; the setter passes the Int32 straight
        /// to SetULong.
        /// </summary>
        public Int32 ConcatenationFrameOffsetNumber
        {
            get
            {
                return ((Int32)GetULong(VrDictionary.Tags.ConcatenationFrameOffsetNumber));
            }
            set
            {
                SetULong(VrDictionary.Tags.ConcatenationFrameOffsetNumber, value);
            }
        }

        /// <summary>
        /// Exposed as Int32 but stored through the unsigned short accessors, like the two
        /// in-concatenation numbers below.
        /// </summary>
        public Int32 RepresentativeFrameNumber
        {
            get
            {
                return (GetUShort(VrDictionary.Tags.RepresentativeFrameNumber));
            }
            set
            {
                SetUShort(VrDictionary.Tags.RepresentativeFrameNumber, value);
            }
        }

        public Uid ConcatenationUID
        {
            get
            {
                return (GetUid(VrDictionary.Tags.ConcatenationUid));
            }
            set
            {
                SetUid(VrDictionary.Tags.ConcatenationUid, value);
            }
        }

        public Int32 InConcatenationNumber
        {
            get
            {
                return (GetUShort(VrDictionary.Tags.InConcatenationNumber));
            }
            set
            {
                SetUShort(VrDictionary.Tags.InConcatenationNumber, (Int16)value);
            }
        }
        public Int32 InConcatenationTotalNumber
        {
            get
            {
                return (GetUShort(VrDictionary.Tags.InConcatenationTotalNumber));
            }
            set
            {
                SetUShort(VrDictionary.Tags.InConcatenationTotalNumber, (Int16)value);
            }
        }
    }
}
