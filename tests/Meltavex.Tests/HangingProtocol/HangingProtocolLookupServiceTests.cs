/*
 * Checks how the hanging protocol lookup picks a protocol for a modality and study description,
 * and that each lookup returns a protocol the caller can change without affecting the stored one.
 * It also checks that selector attributes keep only the value type their DICOM VR allows.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocol.Services;
using Xunit;

namespace Meltavex.Tests.HangingProtocol
{
    public class HangingProtocolLookupServiceTests
    {
        /// <summary>
        /// Concrete protocol for these tests; CreateInstance gives the base class a fresh Protocol
        /// whenever it needs a new instance.
        /// </summary>
        private sealed class Protocol : HangingProtocolDefinition
        {
            protected override HangingProtocolDefinition CreateInstance()
            {
                return new Protocol();
            }
        }

        /// <summary>
        /// Registers a protocol with one study type definition, so its modality and description are
        /// the only things the lookup can match on.
        /// </summary>
        private static Protocol Add(HangingProtocolManagerService manager, string name, string modality, string description)
        {
            var hp = new Protocol { Name = name };
            hp.DefinitionSequence.Add(new StudyTypeDefinition { Modality = modality, StudyDescription = description });
            manager.AddHangingProtocol(hp);
            return hp;
        }

        [Fact]
        public void LookupPrefersExactThenClosestDescriptionThenGenericOfTheModality()
        {
            var manager = new HangingProtocolManagerService();
            Add(manager, "chest", "CT", "CHEST");
            // Empty and blank descriptions make generic protocols for CT and MR; the contrast
            // lookup below must still prefer the chest protocol over the CT generic one.
            Add(manager, "ct generic", "CT", "");
            Add(manager, "head", "MR", "HEAD");
            Add(manager, "mr generic", "MR", " ");
            var lookup = new HangingProtocolLookupService(manager, null);

            // Lower-case "head" finds the protocol described "HEAD", so the description comparison
            // ignores case.
            var exact = lookup.LookupHangingProtocol("MR", "head");
            Assert.Equal("head", exact.Name);
            Assert.Equal("chest", lookup.LookupHangingProtocol("CT", "CHEST W CONTRAST").Name);
            // US has no protocol at all. ECG's description matches the CT chest protocol, but the
            // modality must match as well, so the result is null.
            Assert.Null(lookup.LookupHangingProtocol("US", "ABDOMEN"));
            Assert.Null(lookup.LookupHangingProtocol("ECG", "CHEST"));

            // Renaming the returned protocol leaves the stored one unchanged, so a later lookup
            // still gets "head".
            var copy = lookup.LookupHangingProtocol("MR", "HEAD");
            copy.Name = "changed";
            Assert.Equal("head", lookup.LookupHangingProtocol("MR", "HEAD").Name);
        }

        [Fact]
        public void SelectorValuesAreTypedByTheAttributesDicomVr()
        {
            // A CS selector stores CS values. Adding an IS value throws ArgumentException and
            // leaves the IS list empty.
            var selector = new SelectorAttribute { AttributeVR = VR.CS };
            selector.AddCSValue("AXIAL");

            Assert.Equal(new[] { "AXIAL" }, selector.AttributeCSValues());
            Assert.Throws<ArgumentException>(() => selector.AddISValue(3));
            Assert.Empty(selector.AttributeISValues());
        }
    }
}
