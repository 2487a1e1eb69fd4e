/*
 * Wraps one element of the multiplexed audio channels description code sequence, exposing the
 * channel identification code, the channel mode and a nested channel source code sequence. The
 * element constructor rejects null, and it throws IncompatibleTypeException for any element whose
 * tag differs from the expected one. The parameterless constructor starts from that tag.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class MultiplexedAudioChannelsDescriptionCodeSequenceIOD : SQIOD
    {
        public MultiplexedAudioChannelsDescriptionCodeSequenceIOD()
            : base(VrDictionary.Tags.MultiplexedAudioChannelsDescriptionCodeSequence)
        {
        }
        public MultiplexedAudioChannelsDescriptionCodeSequenceIOD(Element e)
            : base(e)
        {
            // These checks run after base(e) has already received the element, so the base
            // constructor is handed a null or mismatched element before this constructor throws.
            if (e == null)
            {
                throw new System.ArgumentNullException("e");
            }
            if (e.Tag != VrDictionary.Tags.MultiplexedAudioChannelsDescriptionCodeSequence)
            {
                throw new IncompatibleTypeException();
            }
        }

        public Int32 ChannelIdentificationCode
        {

            get
            {
                return (GetInteger(VrDictionary.Tags.ChannelIdentificationCode));
            }
            set
            {
                SetInteger(VrDictionary.Tags.ChannelIdentificationCode, value);
            }
        }
        /// <summary>
        /// CS value; the setter throws ArgumentNullException on null before writing.
        /// </summary>
        public string ChannelMode
        {

            get
            {
                return (GetString(VrDictionary.Tags.ChannelMode));
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ChannelMode, VR.CS, value);
            }
        }
        public CodeSequenceMacroIOD ChannelSourceSequence
        {

            get
            {
                // Adds an empty SQ element for the channel source sequence when it is missing,
                // then wraps it as a CodeSequenceMacroIOD, so reading this property can add the
                // tag.
                if (!e.Exists(VrDictionary.Tags.ChannelSourceSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ChannelSourceSequence, VR.SQ));
                }
                return (new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ChannelSourceSequence)));
            }
        }
    }
}
