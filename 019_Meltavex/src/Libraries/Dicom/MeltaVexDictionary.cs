/*
 * Maps 32-bit DICOM attribute tags (group in the upper 16 bits, element in the lower 16) to their
 * value representations through one static dictionary. The dictionary is filled once, by the
 * static constructor, before the type is first used. Vr reads a tag's VR and Exists tests for a
 * tag, and neither writes after construction. Callers ask Exists first, because Vr has no fallback
 * for an absent tag.
 */
using System;
using System.Linq;
using Meltavex.Common.DicomData;

namespace Meltavex.Libraries.Dicom {
	public class MeltaVexDictionary: Common.DicomData.IVrDictionary {
		/// <summary>
		/// Shared by all instances; only the static constructor fills it, and Vr and Exists read it
		/// afterwards.
		/// </summary>
		static System.Collections.Generic.Dictionary<uint, VR> tags;

        /// <summary>
        /// Static initialization that creates the dictionary built from our dataset
        /// </summary>
		static MeltaVexDictionary() {
			// The capacity covers every entry added below: 83 single tags, plus 21 tags for each
			// of 256 overlay groups (5376), or 5459 in all, so the table never resizes while it is
			// filled. Dictionary.Add throws on a repeated key, so adding a tag that is already
			// present makes the type initializer fail and leaves the class unusable.
			tags = new System.Collections.Generic.Dictionary<uint, VR>(5500);

			tags.Add(0x00030003, VR.OB);
			tags.Add(0x00030005, VR.SS);
			tags.Add(0x00030007, VR.SS);
			tags.Add(0x00030009, VR.SS);
			tags.Add(0x0003000f, VR.CS);
			tags.Add(0x00030011, VR.CS);
			tags.Add(0x00030013, VR.OB);
			tags.Add(0x00030015, VR.OB);
			tags.Add(0x00030017, VR.OB);
			tags.Add(0x00030019, VR.OB);
			tags.Add(0x0003001b, VR.OB);
			tags.Add(0x0003001d, VR.OB);
			tags.Add(0x00050001, VR.SL);
			tags.Add(0x00050003, VR.CS);
			tags.Add(0x00050005, VR.CS);
			tags.Add(0x00050006, VR.SS);
			tags.Add(0x00050007, VR.SS);
			tags.Add(0x00050009, VR.OB);
			tags.Add(0x0005000b, VR.LO);
			tags.Add(0x0005000d, VR.IS);
			tags.Add(0x0005000f, VR.OB);
			tags.Add(0x00050011, VR.OB);
			tags.Add(0x00050013, VR.OB);
			tags.Add(0x00050015, VR.OB);
			tags.Add(0x00050017, VR.OB);
			tags.Add(0x00050019, VR.OB);
			tags.Add(0x0005001b, VR.OB);
			tags.Add(0x0005001d, VR.OB);
			tags.Add(0x0005001f, VR.OB);
			tags.Add(0x00050021, VR.OB);
			tags.Add(0x00050023, VR.OB);
			tags.Add(0x00050025, VR.OB);
			tags.Add(0x00050027, VR.OB);
			tags.Add(0x00050029, VR.DA);
			tags.Add(0x00050031, VR.TM);
			tags.Add(0x00050033, VR.CS);
			tags.Add(0x00050035, VR.US);
			tags.Add(0x00050037, VR.US);
			tags.Add(0x00050039, VR.US);
			tags.Add(0x00050041, VR.US);
			tags.Add(0x00050043, VR.DS);
			tags.Add(0x00050045, VR.DS);
			tags.Add(0x00050051, VR.US);
			tags.Add(0x00050053, VR.US);
			tags.Add(0x00050055, VR.DS);
			tags.Add(0x00050057, VR.UI);
			tags.Add(0x00050058, VR.UI);
			tags.Add(0x00050059, VR.PN);
			tags.Add(0x00050061, VR.US);
			tags.Add(0x00050062, VR.UI);
			tags.Add(0x00050063, VR.US);
			tags.Add(0x00500065, VR.LO);
			tags.Add(0x00050101, VR.CS);
			tags.Add(0x00050102, VR.CS);
			tags.Add(0x00050103, VR.CS);
			tags.Add(0x00050104, VR.CS);
			tags.Add(0x00050105, VR.CS);
			tags.Add(0x00050106, VR.CS);
			tags.Add(0x00050107, VR.CS);
			tags.Add(0x00050108, VR.DA);
			tags.Add(0x00050109, VR.CS);
			tags.Add(0x00050110, VR.CS);
			tags.Add(0x00050111, VR.CS);
			tags.Add(0x00050112, VR.CS);
			tags.Add(0x00050120, VR.CS);
			tags.Add(0x00050121, VR.CS);
			tags.Add(0x00050122, VR.CS);
			tags.Add(0x00050123, VR.CS);
			tags.Add(0x00050135, VR.CS);
			tags.Add(0x00050124, VR.CS);
			tags.Add(0x00050125, VR.CS);
			tags.Add(0x00050126, VR.CS);
			tags.Add(0x00050130, VR.CS);
			tags.Add(0x00050131, VR.CS);
			tags.Add(0x00050132, VR.CS);
			tags.Add(0x00050133, VR.CS);
			tags.Add(0x00050134, VR.CS);
			tags.Add(0x00050127, VR.CS);
			tags.Add(0x00050128, VR.CS);
			tags.Add(0x00050129, VR.CS);
			tags.Add(0x00050119, VR.CS);
			tags.Add(0x00280104, VR.US);
			tags.Add(0x00280105, VR.US);

			// Overlay tags, repeated for every overlay group 6000-60FF.
			for (int i = 0; i < 256; i++) {
				// i << 16 moves the loop index into the group half of the tag and ORs it onto
				// group 0x6000. For i = 2, 0x60000010 | 0x00020000 gives 0x60020010, and for i =
				// 255 the group is 0x60FF, while the element half is the same in every group.
				tags.Add((uint)(0x60000010 | (i<<16)), VR.US);
				tags.Add((uint)(0x60000011 | (i<<16)), VR.US);
				tags.Add((uint)(0x60000012 | (i<<16)), VR.US);
				tags.Add((uint)(0x60000015 | (i<<16)), VR.IS);
				tags.Add((uint)(0x60000022 | (i<<16)), VR.LO);
				tags.Add((uint)(0x60000040 | (i<<16)), VR.CS);
				tags.Add((uint)(0x60000045 | (i<<16)), VR.LO);
				tags.Add((uint)(0x60000050 | (i<<16)), VR.SS);
				tags.Add((uint)(0x60000051 | (i<<16)), VR.US);
				tags.Add((uint)(0x60000052 | (i<<16)), VR.US);
				tags.Add((uint)(0x60000100 | (i<<16)), VR.US);
				tags.Add((uint)(0x60000102 | (i<<16)), VR.US);
				tags.Add((uint)(0x60001301 | (i<<16)), VR.IS);
				tags.Add((uint)(0x60001302 | (i<<16)), VR.DS);
				tags.Add((uint)(0x60001303 | (i<<16)), VR.DS);
				tags.Add((uint)(0x60001500 | (i<<16)), VR.LO);
				tags.Add((uint)(0x60003000 | (i<<16)), VR.OW);
				tags.Add((uint)(0x60003002 | (i<<16)), VR.OB);
				tags.Add((uint)(0x60003003 | (i<<16)), VR.CS);
				tags.Add((uint)(0x60003004 | (i<<16)), VR.DA);
				tags.Add((uint)(0x60003005 | (i<<16)), VR.TM);
			}
		}

        /// <summary>
        /// Returns Value Representation of a tag
        /// </summary>
        /// <param name="tag">Attribute tag to look up</param>
        /// <returns>VR if found</returns>
		public VR Vr(uint tag) {
			// The indexer throws KeyNotFoundException for a tag that was never added rather than
			// returning a default VR.
			return tags [tag];
		}

		public bool Exists(uint tag) {
			// A pure lookup with no side effects; a false result tells the caller not to use Vr
			// for that tag.
			return tags.ContainsKey(tag);
		}
	}
}
