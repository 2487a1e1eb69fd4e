/*
 * Gives SelectorAttribute typed add, insert, remove and read operations for each DICOM value
 * representation, all working on the one untyped AttributeValues collection the attribute holds.
 * Every mutator first compares the attribute's AttributeVR with the VR in its own name and throws
 * ArgumentException on a mismatch, so values added through these methods have the CLR type that
 * belongs to the attribute's VR. Readers never throw on a VR mismatch; they return an empty array,
 * and on a match they return a lazy cast of each stored object. IS and DS values are kept as text
 * and UI values as strings, with numeric or Uid overloads converting on the way in and the Decoded
 * readers parsing on the way out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol
{
	/// <summary>
	/// Static holder for the extension methods; it has no state of its own, and everything it reads
	/// or changes lives in the SelectorAttribute passed as lhs.
	/// </summary>
	public static class SelectorAttributeExtensions
    {
        #region AT

        /// <summary>
        /// AT values are stored boxed as uint, and AttributeATValues unboxes them back with an
        /// exact uint cast.
        /// </summary>
        public static void AddATValue(this SelectorAttribute lhs, uint value)
        {
            // The same guard opens every mutator in the file. A null lhs fails here with a
            // NullReferenceException, because an extension method can be called on a null
            // reference. The message reports the attribute's current VR, not the VR the method
            // expected.
            if (lhs.AttributeVR != VR.AT)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // Appends at the end. Duplicates are not checked, so adding the same value twice
            // stores two entries.
            lhs.AttributeValues.Add(value);
        }

        /// <summary>
        /// The index goes straight to the collection's Insert, and no range check happens in this
        /// method.
        /// </summary>
        public static void InsertATValue(this SelectorAttribute lhs, int index, uint value)
        {
            if (lhs.AttributeVR != VR.AT)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // The uint is boxed as it goes in. This keeps the element type consistent with values
            // added by AddATValue.
            lhs.AttributeValues.Insert(index, value);
        }

        /// <summary>
        /// Removal goes through the collection's Remove, which compares the boxed value with stored
        /// entries. With duplicates present, one call takes out at most the matching entry the
        /// collection finds. A value that is absent is not an error.
        /// </summary>
        public static void RemoveATValue(this SelectorAttribute lhs, uint value)
        {
            if (lhs.AttributeVR != VR.AT)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // Remove's return value is discarded, so callers cannot tell whether anything was
            // removed.
            lhs.AttributeValues.Remove(value);
        }

        /// <summary>
        /// Readers are lenient where mutators are strict: a VR mismatch gives an empty sequence
        /// instead of an exception.
        /// </summary>
        public static IEnumerable<uint> AttributeATValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.AT)
            {
                // Select is deferred. The casts run only while the caller enumerates, and the
                // result reflects any changes made to AttributeValues after this call.
                return lhs.AttributeValues.Select((object value) => (uint)value);
            }
            // A fresh zero-length array is returned on a mismatch, so callers can enumerate the
            // result without a null check.
            return new uint[0];
        }

        #endregion

        #region CS

        /// <summary>
        /// CS, LO, LT, PN, SH, ST and UT all follow this pattern. The string is stored exactly as
        /// given, with no trimming, so " A" and "A" count as different entries for both Remove and
        /// comparison.
        /// </summary>
        public static void AddCSValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.CS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertCSValue(this SelectorAttribute lhs, int index, string value)
        {
            if (lhs.AttributeVR != VR.CS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveCSValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.CS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        /// <summary>
        /// The string cast passes a stored null through as null, but it throws if a non-string
        /// object is in the collection.
        /// </summary>
        public static IEnumerable<string> AttributeCSValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.CS)
            {
                return lhs.AttributeValues.Select((object value) => (string)value);
            }
            return new string[0];
        }

        #endregion

        #region IS

        /// <summary>
        /// IS values are stored as text. This string overload trims surrounding whitespace first,
        /// so " 42 " is stored as "42". A null argument throws a NullReferenceException at Trim
        /// before anything is added.
        /// </summary>
        public static void AddISValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.IS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // Trimming here, and again in InsertISValue and RemoveISValue, keeps stored entries in
            // one canonical form so that removal by string can find them.
            lhs.AttributeValues.Add(value.Trim());
        }

        /// <summary>
        /// The int overload stores value.ToString(), using the current culture, so 42 becomes "42".
        /// This is the same entry that AddISValue("42") would create.
        /// </summary>
        public static void AddISValue(this SelectorAttribute lhs, int value)
        {
            if (lhs.AttributeVR != VR.IS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // Because both overloads store strings, AttributeISValues returns ints added this way
            // as text, and only AttributeISValuesDecoded returns them as numbers.
            lhs.AttributeValues.Add(value.ToString());
        }

        /// <summary>
        /// Trims before inserting, matching AddISValue(string). The index is not validated here.
        /// </summary>
        public static void InsertISValue(this SelectorAttribute lhs, int index, string value)
        {
            if (lhs.AttributeVR != VR.IS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value.Trim());
        }

        /// <summary>
        /// Stores the int's ToString() text at the given position.
        /// </summary>
        public static void InsertISValue(this SelectorAttribute lhs, int index, int value)
        {
            if (lhs.AttributeVR != VR.IS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value.ToString());
        }

        /// <summary>
        /// Trims the argument so that a padded query matches the trimmed entry. For example,
        /// RemoveISValue(" 7 ") removes a stored "7".
        /// </summary>
        public static void RemoveISValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.IS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // Matching is by string equality, not by numeric value. A stored "07" is not removed
            // by "7".
            lhs.AttributeValues.Remove(value.Trim());
        }

        /// <summary>
        /// Converts the int to text and removes by string equality. RemoveISValue(5) removes a "5"
        /// that was added as either 5 or "5", but it leaves a stored "05" or "+5" in place.
        /// </summary>
        public static void RemoveISValue(this SelectorAttribute lhs, int value)
        {
            if (lhs.AttributeVR != VR.IS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // Formatting here must match the formatting used when the value was added for removal
            // to succeed, and both sides use int.ToString().
            lhs.AttributeValues.Remove(value.ToString());
        }

        /// <summary>
        /// Returns the raw stored text. Compare AttributeISValuesDecoded, which parses it.
        /// </summary>
        public static IEnumerable<string> AttributeISValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.IS)
            {
                return lhs.AttributeValues.Select((object value) => (string)value);
            }
            return new string[0];
        }

        /// <summary>
        /// Parses each stored IS string with int.TryParse and keeps only the entries that succeed.
        /// For example, stored "12", "abc", "7" yields [12, 7], so the result can be shorter than
        /// the raw list. A VR other than IS gives an empty list, because AttributeISValues returns
        /// an empty array.
        /// </summary>
        public static IEnumerable<int> AttributeISValuesDecoded(this SelectorAttribute lhs)
        {
            IEnumerable<string> attributeValues = AttributeISValues(lhs);
            IList<int> decodedValues = new List<int>();
            foreach (var attributeValue in attributeValues)
            {
                int intValue = 0;
                // TryParse rejects values outside the int range as well as non-numeric text. For
                // example, "3000000000" is dropped without any error.
                if (int.TryParse(attributeValue, out intValue))
                {
                    decodedValues.Add(intValue);
                }
            }
            // Unlike the raw readers, this list is built eagerly, so later changes to
            // AttributeValues do not show up in it.
            return decodedValues; 
        }

        #endregion

        #region LO

        /// <summary>
        /// LO values are stored untrimmed, exactly as given.
        /// </summary>
        public static void AddLOValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.LO)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertLOValue(this SelectorAttribute lhs, int index, string value)
        {
            if (lhs.AttributeVR != VR.LO)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveLOValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.LO)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        public static IEnumerable<string> AttributeLOValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.LO)
            {
                return lhs.AttributeValues.Select((object value) => (string)value);
            }
            return new string[0];
        }

        #endregion

        #region LT

        /// <summary>
        /// LT strings are stored untrimmed. Removal needs an exact match.
        /// </summary>
        public static void AddLTValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.LT)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertLTValue(this SelectorAttribute lhs, int index, string value)
        {
            if (lhs.AttributeVR != VR.LT)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveLTValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.LT)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        public static IEnumerable<string> AttributeLTValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.LT)
            {
                return lhs.AttributeValues.Select((object value) => (string)value);
            }
            return new string[0];
        }

        #endregion

        #region PN

        /// <summary>
        /// PN values are stored as given. Removal is by exact string equality.
        /// </summary>
        public static void AddPNValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.PN)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertPNValue(this SelectorAttribute lhs, int index, string value)
        {
            if (lhs.AttributeVR != VR.PN)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemovePNValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.PN)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        public static IEnumerable<string> AttributePNValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.PN)
            {
                return lhs.AttributeValues.Select((object value) => (string)value);
            }
            return new string[0];
        }

        #endregion

        #region SH

        /// <summary>
        /// SH strings are stored untrimmed.
        /// </summary>
        public static void AddSHValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.SH)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertSHValue(this SelectorAttribute lhs, int index, string value)
        {
            if (lhs.AttributeVR != VR.SH)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveSHValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.SH)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        public static IEnumerable<string> AttributeSHValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.SH)
            {
                return lhs.AttributeValues.Select((object value) => (string)value);
            }
            return new string[0];
        }

        #endregion

        #region ST

        /// <summary>
        /// ST values are stored as given, with no trimming.
        /// </summary>
        public static void AddSTValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.ST)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertSTValue(this SelectorAttribute lhs, int index, string value)
        {
            if (lhs.AttributeVR != VR.ST)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveSTValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.ST)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        public static IEnumerable<string> AttributeSTValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.ST)
            {
                return lhs.AttributeValues.Select((object value) => (string)value);
            }
            return new string[0];
        }

        #endregion

        #region UT

        /// <summary>
        /// UT strings are kept exactly as passed.
        /// </summary>
        public static void AddUTValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.UT)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertUTValue(this SelectorAttribute lhs, int index, string value)
        {
            if (lhs.AttributeVR != VR.UT)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveUTValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.UT)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        public static IEnumerable<string> AttributeUTValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.UT)
            {
                return lhs.AttributeValues.Select((object value) => (string)value);
            }
            return new string[0];
        }

        #endregion

        #region DS

        /// <summary>
        /// Like IS, DS values are stored as trimmed text. The decimal overloads convert to text on
        /// the way in, and AttributeDSValuesDecoded converts back.
        /// </summary>
        public static void AddDSValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.DS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // A null string throws at Trim before the collection is touched.
            lhs.AttributeValues.Add(value.Trim());
        }

        /// <summary>
        /// decimal.ToString() uses the current culture and keeps trailing zeros from the value's
        /// scale. For example, 1.50m is stored as "1.50", or as "1,50" under a comma-separator
        /// culture.
        /// </summary>
        public static void AddDSValue(this SelectorAttribute lhs, decimal value)
        {
            if (lhs.AttributeVR != VR.DS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // Because the text keeps the decimal's scale, 1.5m and 1.50m produce different
            // entries, and removing one by value does not remove the other.
            lhs.AttributeValues.Add(value.ToString());
        }

        public static void InsertDSValue(this SelectorAttribute lhs, int index, string value)
        {
            if (lhs.AttributeVR != VR.DS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value.Trim());
        }

        public static void InsertDSValue(this SelectorAttribute lhs, int index, decimal value)
        {
            if (lhs.AttributeVR != VR.DS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value.ToString());
        }

        /// <summary>
        /// Trims before removing, so " 2.5" removes a stored "2.5".
        /// </summary>
        public static void RemoveDSValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.DS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value.Trim());
        }

        /// <summary>
        /// Removal compares the decimal's ToString() text with the stored entries.
        /// RemoveDSValue(2.5m) matches "2.5" but not "2.50", because comparison is by text, not by
        /// numeric value.
        /// </summary>
        public static void RemoveDSValue(this SelectorAttribute lhs, decimal value)
        {
            if (lhs.AttributeVR != VR.DS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value.ToString());
        }

        /// <summary>
        /// Returns the DS entries as stored text without parsing them.
        /// </summary>
        public static IEnumerable<string> AttributeDSValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.DS)
            {
                return lhs.AttributeValues.Select((object value) => (string)value);
            }
            return new string[0];
        }

        /// <summary>
        /// Parses each DS string with decimal.TryParse under the current culture and drops any that
        /// fail. For example, "2.5", "x", "10" gives [2.5, 10]. A VR other than DS yields an empty
        /// list.
        /// </summary>
        public static IEnumerable<decimal> AttributeDSValuesDecoded(this SelectorAttribute lhs)
        {
            IEnumerable<string> attributeValues = AttributeDSValues(lhs);
            IList<decimal> decodedValues = new List<decimal>();
            foreach (var attributeValue in attributeValues)
            {
                decimal decimalValue = new decimal();
                // The culture used for parsing is the same one decimal.ToString() used when the
                // value was added, so values added through the decimal overloads read back in the
                // same culture.
                if (decimal.TryParse(attributeValue, out decimalValue))
                {
                    decodedValues.Add(decimalValue);
                }
            }
            // A fully built list, not a deferred query.
            return decodedValues;
        }
        #endregion

        #region FD

        /// <summary>
        /// FD values are boxed as float here, and AttributeFDValues unboxes them with a float cast.
        /// </summary>
        public static void AddFDValue(this SelectorAttribute lhs, float value)
        {
            if (lhs.AttributeVR != VR.FD)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // Unboxing requires the exact type, so this collection must hold boxed floats for the
            // FD reader to succeed. A boxed double, for example, would throw InvalidCastException
            // during enumeration.
            lhs.AttributeValues.Add(value);
        }

        public static void InsertFDValue(this SelectorAttribute lhs, int index, float value)
        {
            if (lhs.AttributeVR != VR.FD)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveFDValue(this SelectorAttribute lhs, float value)
        {
            if (lhs.AttributeVR != VR.FD)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        /// <summary>
        /// Casts each stored object to float lazily, so a wrongly typed entry only fails while the
        /// caller is enumerating.
        /// </summary>
        public static IEnumerable<float> AttributeFDValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.FD)
            {
                // Exact-type unboxing: the stored object must be a float.
                return lhs.AttributeValues.Select((object value) => (float)value);
            }
            return new float[0];
        }

        #endregion

        #region FL

        /// <summary>
        /// FL values are boxed as double. Removal compares boxed doubles, so a value that differs
        /// only by rounding will not match.
        /// </summary>
        public static void AddFLValue(this SelectorAttribute lhs, double value)
        {
            if (lhs.AttributeVR != VR.FL)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertFLValue(this SelectorAttribute lhs, int index, double value)
        {
            if (lhs.AttributeVR != VR.FL)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveFLValue(this SelectorAttribute lhs, double value)
        {
            if (lhs.AttributeVR != VR.FL)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        /// <summary>
        /// Unboxes each entry as double while the caller enumerates.
        /// </summary>
        public static IEnumerable<double> AttributeFLValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.FL)
            {
                return lhs.AttributeValues.Select((object value) => (double)value);
            }
            return new double[0];
        }

        #endregion

        #region UL

        /// <summary>
        /// UL values are boxed as ulong, and the reader unboxes them with a ulong cast.
        /// </summary>
        public static void AddULValue(this SelectorAttribute lhs, ulong value)
        {
            if (lhs.AttributeVR != VR.UL)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertULValue(this SelectorAttribute lhs, int index, ulong value)
        {
            if (lhs.AttributeVR != VR.UL)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveULValue(this SelectorAttribute lhs, ulong value)
        {
            if (lhs.AttributeVR != VR.UL)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        /// <summary>
        /// A stored object of any other numeric type, such as a boxed uint, throws when unboxed as
        /// ulong.
        /// </summary>
        public static IEnumerable<ulong> AttributeULValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.UL)
            {
                return lhs.AttributeValues.Select((object value) => (ulong)value);
            }
            return new ulong[0];
        }

        #endregion

        #region US

        /// <summary>
        /// US values are boxed as ushort, which the reader's ushort cast requires.
        /// </summary>
        public static void AddUSValue(this SelectorAttribute lhs, ushort value)
        {
            if (lhs.AttributeVR != VR.US)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertUSValue(this SelectorAttribute lhs, int index, ushort value)
        {
            if (lhs.AttributeVR != VR.US)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveUSValue(this SelectorAttribute lhs, ushort value)
        {
            if (lhs.AttributeVR != VR.US)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        /// <summary>
        /// The cast runs lazily and needs each entry to be a boxed ushort.
        /// </summary>
        public static IEnumerable<ushort> AttributeUSValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.US)
            {
                return lhs.AttributeValues.Select((object value) => (ushort)value);
            }
            return new ushort[0];
        }

        #endregion

        #region SL

        /// <summary>
        /// SL values are boxed as long.
        /// </summary>
        public static void AddSLValue(this SelectorAttribute lhs, long value)
        {
            if (lhs.AttributeVR != VR.SL)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertSLValue(this SelectorAttribute lhs, int index, long value)
        {
            if (lhs.AttributeVR != VR.SL)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveSLValue(this SelectorAttribute lhs, long value)
        {
            if (lhs.AttributeVR != VR.SL)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        /// <summary>
        /// Each entry must be a boxed long, or enumeration throws.
        /// </summary>
        public static IEnumerable<long> AttributeSLValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.SL)
            {
                return lhs.AttributeValues.Select((object value) => (long)value);
            }
            return new long[0];
        }

        #endregion

        #region SS

        /// <summary>
        /// SS values are boxed as short, matching the short cast in AttributeSSValues.
        /// </summary>
        public static void AddSSValue(this SelectorAttribute lhs, short value)
        {
            if (lhs.AttributeVR != VR.SS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value);
        }

        public static void InsertSSValue(this SelectorAttribute lhs, int index, short value)
        {
            if (lhs.AttributeVR != VR.SS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value);
        }

        public static void RemoveSSValue(this SelectorAttribute lhs, short value)
        {
            if (lhs.AttributeVR != VR.SS)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value);
        }

        /// <summary>
        /// Unboxes each entry as short while the caller enumerates.
        /// </summary>
        public static IEnumerable<short> AttributeSSValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.SS)
            {
                return lhs.AttributeValues.Select((object value) => (short)value);
            }
            return new short[0];
        }

        #endregion

        #region UI

        /// <summary>
        /// UI values are stored as trimmed strings, and the Uid overloads store the Uid's AsString
        /// text. Entries from both overloads can therefore be compared and removed interchangeably.
        /// </summary>
        public static void AddUIValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.UI)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Add(value.Trim());
        }

        /// <summary>
        /// A Uid argument is stored as its AsString text, not as the Uid object. The collection
        /// then holds only strings for this VR, which AttributeUIValues' string cast requires.
        /// </summary>
        public static void AddUIValue(this SelectorAttribute lhs, Uid value)
        {
            if (lhs.AttributeVR != VR.UI)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            // A null Uid throws a NullReferenceException here, before anything is added.
            lhs.AttributeValues.Add(value.AsString);
        }

        public static void InsertUIValue(this SelectorAttribute lhs, int index, string value)
        {
            if (lhs.AttributeVR != VR.UI)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value.Trim());
        }

        public static void InsertUIValue(this SelectorAttribute lhs, int index, Uid value)
        {
            if (lhs.AttributeVR != VR.UI)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Insert(index, value.AsString);
        }

        /// <summary>
        /// Trims before removing, matching how AddUIValue(string) stored the value.
        /// </summary>
        public static void RemoveUIValue(this SelectorAttribute lhs, string value)
        {
            if (lhs.AttributeVR != VR.UI)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value.Trim());
        }

        public static void RemoveUIValue(this SelectorAttribute lhs, Uid value)
        {
            if (lhs.AttributeVR != VR.UI)
            {
                throw new ArgumentException(string.Format("Invalid data type for current VR: {0}.", lhs.AttributeVR.ToString()));
            }
            lhs.AttributeValues.Remove(value.AsString);
        }

        /// <summary>
        /// Returns the stored UI strings. AttributeUIValuesDecoded wraps them as Uid objects.
        /// </summary>
        public static IEnumerable<string> AttributeUIValues(this SelectorAttribute lhs)
        {
            if (lhs.AttributeVR == VR.UI)
            {
                return lhs.AttributeValues.Select((object value) => (string)value);
            }
            return new string[0];
        }

        /// <summary>
        /// Builds a new Uid from each stored string, with no filter. Unlike the IS and DS decoders,
        /// nothing is skipped here, so any failure comes from the Uid constructor itself.
        /// </summary>
        public static IEnumerable<Uid> AttributeUIValuesDecoded(this SelectorAttribute lhs)
        {
            IEnumerable<string> attributeValues = AttributeUIValues(lhs);
            IList<Uid> decodedValues = new List<Uid>();
            foreach (var attributeValue in attributeValues)
            {
                // Entries keep their stored order, so the result lines up one-to-one with
                // AttributeUIValues.
                decodedValues.Add(new Uid(attributeValue));
            }
            // The list is built eagerly, so it does not track later changes to AttributeValues.
            return decodedValues;
        }

        #endregion
    }
}
