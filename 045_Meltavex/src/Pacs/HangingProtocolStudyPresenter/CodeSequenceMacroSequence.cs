/*
 * Base for lists of coded entries. Each subclass supplies its own empty instance, so cloning
 * deep-copies every entry into a list of the same concrete type. Equality compares contents
 * without regard to order. The == and != operators handle a null left operand and then route
 * through that comparison.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public abstract class CodeSequenceMacroSequence : List<Meltavex.Common.DicomData.CodeSequenceMacro>, ICloneable
        {
            /// <summary>
            /// Each subclass must return a new, empty instance of its own type, because Clone
            /// relies on this to keep the concrete type of the copy.
            /// </summary>
            protected abstract CodeSequenceMacroSequence CreateInstance();

            public T Clone<T>()
                where T : CodeSequenceMacroSequence
            {
                // The target list comes from the subclass, so cloning a ProcedureCodeSequence
                // yields another ProcedureCodeSequence.
                CodeSequenceMacroSequence clonedSequence = CreateInstance();
                foreach (Meltavex.Common.DicomData.CodeSequenceMacro item in this)
                {
                    // Each entry is rebuilt from these four fields, so the clone shares no entry
                    // objects with this list.
                    clonedSequence.Add(new Meltavex.Common.DicomData.CodeSequenceMacro
                    {
                        CodeMeaning = item.CodeMeaning,
                        CodeValue = item.CodeValue,
                        CodingSchemeDesignator = item.CodingSchemeDesignator,
                        CodingSchemeVersion = item.CodingSchemeVersion
                    });
                }

                // If T is neither the concrete type built by CreateInstance nor a base of it, the
                // as cast yields null rather than throwing.
                return clonedSequence as T;
            }

            object ICloneable.Clone()
            {
                return this.Clone<CodeSequenceMacroSequence>();
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as CodeSequenceMacroSequence);
            }

            private bool Equals(CodeSequenceMacroSequence obj)
            {
                // List<T> does not override Equals, so this is reference equality, and the same
                // instance yields true at once.
                bool result = base.Equals(obj);
            
                // obj != null goes through the overloaded operator. For a non-null obj that
                // operator evaluates obj.Equals(null), which is false, so the test yields true.
                if(!result && obj != null)
                {
                    // The lists must have equal counts, and every entry of obj must be found here
                    // through Contains, which uses the entry's Equals. Order is ignored and
                    // duplicates are not matched one to one, so [a, a, b] and [a, b, b] compare
                    // equal.
                    result = this.Count == obj.Count;
                    if(result)
                    {
                        foreach (Meltavex.Common.DicomData.CodeSequenceMacro codeMacro in obj)
                        {
                            if(!this.Contains(codeMacro))
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                }
                
                return result;
            }

            public static bool operator ==(CodeSequenceMacroSequence lhs, CodeSequenceMacroSequence rhs)
            {
                bool result = false;
                // Casting to object keeps the null test from calling this operator again.
                if ((object)lhs == null)
                {
                    result = ((object)rhs == null);
                }
                else
                {
                    result = lhs.Equals(rhs);
                }

                return result;
            }

            public static bool operator !=(CodeSequenceMacroSequence lhs, CodeSequenceMacroSequence rhs)
            {
                bool result = false;
                if ((object)lhs == null)
                {
                    result = ((object)rhs != null);
                }
                else
                {
                    result = !lhs.Equals(rhs);
                }

                return result;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }            
        }
}
