/*
 * Encodes a list of data elements into PDVs one element at a time, in a way that can stop when the
 * current PDU is full and carry on at the next call. ElementListEncoder walks the list with one
 * enumerator and hands each element to an ElementEncoder, which picks a sequence or non-sequence
 * encoder by VR and delegates to it. Each Encode returns true when it was interrupted, and the
 * caller must call Encode again once room is free; the same objects resume from their saved state.
 * A Specific Character Set element changes the character set used for the elements that follow.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    internal class ElementEncoder : NetworkEncoder
    {
        private Element m_Element = null;
        private NetworkEncoder m_Encoder = null;
        private CharacterSet m_CharacterSet = null;
        /// <summary>
        /// Set once the delegate finishes, so any later call writes nothing and reports not
        /// interrupted.
        /// </summary>
        private bool m_Done = false;

        public ElementEncoder(Element e, CharacterSet cs)
        {
            if (e == null)
            {
                throw new System.ArgumentNullException("e");
            }
            if (cs == null)
            {
                cs = new CharacterSet();
            }
            m_Element = e;
            m_CharacterSet = cs;
        }

        public override bool Encode(StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            if (writer == null)
            {
                throw new System.ArgumentNullException("writer");
            }
            if (pdv == null)
            {
                throw new System.ArgumentNullException("pdv");
            }
            if (pdu == null)
            {
                throw new System.ArgumentNullException("pdu");
            }

            bool interrupted = false;
            if (!m_Done)
            {
                // The delegate is created on the first call only; on resumed calls the existing
                // one keeps its place inside the element.
                if (m_Encoder == null)
                {
                    if (m_Element.VR == VR.SQ)
                    {
                        m_Encoder = new SequenceEncoder(m_Element, m_CharacterSet);
                    }
                    else
                    {
                        m_Encoder = new NonSequenceElementEncoder(m_Element, m_CharacterSet);
                    }
                }
                
                // When the delegate completes it is dropped and the element is marked done; when
                // it is interrupted it is kept for the next call.
                if (!(interrupted = m_Encoder.Encode(writer, pdv, pdu)))
                {
                    m_Encoder = null;
                    m_Done = true;
                }
            }
            return interrupted;
        }
    }

    internal class ElementListEncoder : NetworkEncoder
    {
        private ElementEncoder m_Encoder = null;
        private System.Collections.IEnumerator m_ListEnumerator = null;
        protected CharacterSet CharacterSet { get; set; }
        protected ElementList ElementList { get; private set; }
        public ElementListEncoder(ElementList el)
        {
            if (el == null)
            {
                throw new System.ArgumentNullException("el");
            }
            ElementList = el;
            m_ListEnumerator = el.GetEnumerator();
            CharacterSet = new CharacterSet();
        }
        public override bool Encode(StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            if (writer == null)
            {
                throw new System.ArgumentNullException("writer");
            }
            if (pdv == null)
            {
                throw new System.ArgumentNullException("pdv");
            }
            if (pdu == null)
            {
                throw new System.ArgumentNullException("pdu");
            }

            bool interrupted = false;
            // First finish any element left half-written by the previous call; the short circuit
            // skips this when none is pending, and a finished encoder is cleared.
            if (m_Encoder == null || !(interrupted = m_Encoder.Encode(writer, pdv, pdu)))
            {
                m_Encoder = null;
            }
            while (!interrupted && m_ListEnumerator.MoveNext())
            {
                // A new character set takes effect from this element onward, including the element
                // that declares it.
                if ((m_ListEnumerator.Current as Element).Tag == VrDictionary.Tags.SpecificCharacterSet || (m_ListEnumerator.Current as Element).Tag == VrDictionary.Tags.SpecificCharacterSet)
                {
                    CharacterSet = new CharacterSet(m_ListEnumerator.Current as Element);
                }
                m_Encoder = new ElementEncoder(m_ListEnumerator.Current as Element, CharacterSet);
                if (!(interrupted = m_Encoder.Encode(writer, pdv, pdu)))
                {
                    m_Encoder = null;
                }
            }
            return interrupted;
        }
    }
}
