/*
 * Holds an ordered list of coded entries and gives it value-based copying and comparison. Clone
 * builds a fresh CodeSequenceMacro for every element. Equals, == and != all end up in the typed
 * Equals, which returns true at once for the same instance and otherwise compares the elements
 * pairwise in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol
{
    #region CodeSequenceMacroSequence

    public class CodeSequenceMacroSequence : List<CodeSequenceMacro>, ICloneable
    {
        /// <summary>
        /// Copies the four coded fields of each element into a new CodeSequenceMacro and keeps
        /// their order. Editing an element of the copy therefore leaves the source elements as they
        /// were.
        /// </summary>
        public CodeSequenceMacroSequence Clone()
        {
            CodeSequenceMacroSequence csms = new CodeSequenceMacroSequence();
            foreach (CodeSequenceMacro csm in this)
            {
                csms.Add(new CodeSequenceMacro { 
                    CodeMeaning = csm.CodeMeaning, 
                    CodeValue = csm.CodeValue, 
                    CodingSchemeDesignator = csm.CodingSchemeDesignator, 
                    CodingSchemeVersion = csm.CodingSchemeVersion});
            }
            return csms;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CodeSequenceMacroSequence);
        }

        public bool Equals(CodeSequenceMacroSequence obj)
        {
            bool Result = base.Equals((object)obj);
            // This != is the overloaded operator. For a non-null obj it calls obj.Equals(null),
            // which gets false from base.Equals and stops at its own null check, so the test ends
            // without recursing.
            if (!Result && obj != (CodeSequenceMacroSequence)null)
            {
                // SequenceEqual needs equal counts and matching elements at every position under
                // CodeSequenceMacro's default equality, so the same entries in another order
                // compare unequal.
                Result = this.SequenceEqual<CodeSequenceMacro>(obj);
            }
            return Result;
        }

        public static bool operator ==(CodeSequenceMacroSequence lhs, CodeSequenceMacroSequence rhs)
        {
            bool Result = false;
            if ((object)lhs == null)
            {
                Result = ((object)rhs == null);
            }
            else
            {
                Result = lhs.Equals(rhs);
            }
            return Result;
        }

        public static bool operator !=(CodeSequenceMacroSequence lhs, CodeSequenceMacroSequence rhs)
        {
            bool Result = false;
            if ((object)lhs == null)
            {
                Result = ((object)rhs != null);
            }
            else
            {
                Result = !(lhs.Equals(rhs));
            }
            return Result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    #endregion
}
