/*
 * Extends the base hanging-protocol definition with an external display name and an ordered list
 * of layout pairs, and carries both through cloning and equality. Clone starts from the base copy
 * and adds a deep copy of every pair, and AreEqual requires the name to match and the pairs to
 * match in order.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.HangingProtocol;
using System;

namespace Meltavex.Pacs.SeriesStudyPresenter.Models
{
    [XmlRoot(Namespace = "urn:seriesstudypresenter")]
    [XmlType(Namespace = "urn:seriesstudypresenter")]
    public sealed class HangingProtocol : HangingProtocolDefinition
    {
        private LayoutsSequence _layoutsSequence;

        public string ExternalDisplayName { get; set; }

        public LayoutsSequence LayoutsSequence
        {
            get
            {
                // Created on first read, so the property never returns null and callers can add to
                // it directly.
                if (_layoutsSequence == null)
                {
                    _layoutsSequence = new LayoutsSequence();
                }

                return _layoutsSequence;
            }
        }

        public override HangingProtocolDefinition Clone()
        {
            // The result is used without a null check, so base.Clone must produce a
            // HangingProtocol; CreateInstance below returns one.
            var clone = base.Clone() as HangingProtocol;

            clone.ExternalDisplayName = this.ExternalDisplayName;
            
            foreach (DisplaySetPresentationGroupPair pair in this.LayoutsSequence)
            {
                clone.LayoutsSequence.Add(pair.Clone());
            }

            return clone;
        }

        protected override HangingProtocolDefinition CreateInstance()
        {
            return new HangingProtocol();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override bool AreEqual(HangingProtocolDefinition rhs)
        {
            var obj = rhs as HangingProtocol;
            
            // Pairs are compared with their overridden Equals, so the same pairs in a different
            // order make the protocols unequal.
            return obj != null
                   && this.ExternalDisplayName == obj.ExternalDisplayName
                   && this.LayoutsSequence.SequenceEqual(obj.LayoutsSequence);
        }
    }
}
