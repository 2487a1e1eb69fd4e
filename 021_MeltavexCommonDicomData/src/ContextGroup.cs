using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Groups coded entries by code value; enumeration yields one list of entries per code value.
    /// </summary>
    public class ContextGroup : IEnumerable<IEnumerable<CodeSequenceMacro>>
    {
        private Dictionary<string, List<CodeSequenceMacro>> internalGroupItems;

        /// <summary>
        /// Created on first access so an empty group needs no setup.
        /// </summary>
        protected Dictionary<string, List<CodeSequenceMacro>> InternalGroupItems
        {
            get
            {
                if (this.internalGroupItems == null)
                {
                    this.internalGroupItems = new Dictionary<string, List<CodeSequenceMacro>>();
                }

                return this.internalGroupItems;
            }
        }

        /// <summary>
        /// Check if a specific code value is found within the context of this group.
        /// </summary>
        /// <param name="codeValue">The value to check.</param>
        /// <returns>True if it exists in the context of this group.</returns>
        public bool Exists(string codeValue)
        {
            if (codeValue == null)
            {
                throw new ArgumentNullException("codeValue");
            }

            string normalized = codeValue.Trim();
            // A key whose list is empty counts as absent.
            return InternalGroupItems.ContainsKey(normalized) && InternalGroupItems[normalized].Count > 0;
        }

        /// <summary>
        /// Gets all CodeSequenceMacros associated with a specific code value.
        /// </summary>
        /// <param name="codeValue">The code value to fetch over.</param>
        /// <returns>
        /// A collection of CodeSequenceMacros of the same code value. If unavailable, an empty collection.
        /// </returns>
        public IEnumerable<CodeSequenceMacro> Get(string codeValue)
        {
            // A null code value throws a NullReferenceException here, not ArgumentNullException as
            // in Exists.
            string normalized = codeValue.Trim();
            IEnumerable<CodeSequenceMacro> result;
            if (InternalGroupItems.ContainsKey(normalized))
            {
                // The group's own list is returned, so a caller casting it back to a list could
                // change the group.
                result = InternalGroupItems[normalized];
            }
            else
            {
                result = new CodeSequenceMacro[0];
            }

            return result;
        }

        /// <summary>
        /// Add an encoding to the group by indicated code value.
        /// </summary>
        /// <param name="codeValue">Code value of encoding to add.</param>
        /// <param name="codedEntry">An item to add to an encoding list.</param>
        public void Add(string codeValue, CodeSequenceMacro codedEntry)
        {
            // The key is not trimmed here while lookups trim, so a code value with surrounding
            // spaces can be added but never found.
            if (!InternalGroupItems.ContainsKey(codeValue))
            {
                InternalGroupItems[codeValue] = new List<CodeSequenceMacro>();
            }

            // Duplicates are found with Equals, so an entry equal in all four fields is rejected.
            if (InternalGroupItems[codeValue].Contains(codedEntry))
            {
                throw new ArgumentException("Item already exists in collection.");
            }

            InternalGroupItems[codeValue].Add(codedEntry);
        }

        /// <summary>
        /// Add a context group to this existing context group.
        /// </summary>
        /// <param name="cg">The context group to merge into this one.</param>
        public void Add(ContextGroup cg)
        {
            if (cg == null)
            {
                throw new ArgumentNullException("cg");
            }

            // Merging is keyed by each entry's own CodeValue, not the key it had in cg; entries
            // already present are skipped without error.
            foreach (IEnumerable<CodeSequenceMacro> set in cg)
            {
                foreach (CodeSequenceMacro csm in set)
                {
                    try
                    {
                        Add(csm.CodeValue, csm);
                    }
                    catch
                    {
                    }
                }
            }
        }

        IEnumerator<IEnumerable<CodeSequenceMacro>> IEnumerable<IEnumerable<CodeSequenceMacro>>.GetEnumerator()
        {
            return InternalGroupItems.Values.GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator for this object (IEnumerable).
        /// </summary>
        /// <returns>Enumerator of this object.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return InternalGroupItems.Values.GetEnumerator();
        }
    }
}
