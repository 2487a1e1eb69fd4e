/*
 * Decides whether a DICOM file belongs to a display set or satisfies an image set selector by
 * evaluating filter operations against its data set. Each filter is routed by priority to a
 * presence test, an image-plane test or a value test. Value tests look up the selector element,
 * may rewrite its text through configured replacement tokens, and then dispatch on the selector's
 * declared VR to a typed comparer. When the element is missing, a configured alias can redirect
 * the test to another attribute whose values are turned into CS filter values. The replacement
 * tokens and the aliases live in two static dictionaries; each is parsed once, from a site setting
 * read through the primary archive on first use, and is kept afterwards even when parsing fails.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using System.Linq;
using Meltavex.Instrumentation;

namespace Meltavex.Pacs.HangingProtocol
{
    /// <summary>
    /// Holds no state apart from the two lazily filled caches. Every comparer combines several data
    /// set values with AND semantics: the result is true only if every selected value passes. It is
    /// false whenever no value is selected or no filter value parses.
    /// </summary>
    internal static class DicomFileFilterComparer
    {
        /// <summary>
        /// Pairs the exact text to look for in a data set value with the text that replaces it;
        /// built only by PopulateTagReplacementTokens from one 'invalid=valid' token.
        /// </summary>
        private class ReplacementToken
        {
            /// <summary>
            /// Compared with the string form of each element value using ordinal, case-sensitive
            /// string equality.
            /// </summary>
            public string InvalidValue;
            /// <summary>
            /// Written into the element in place of the matching value before the typed comparison
            /// runs; it may be empty when the token ends in '='.
            /// </summary>
            public string ValidValue;
        }

        /// <summary>
        /// Alias map keyed by the selector attribute tag. Each value holds the tag to consult
        /// instead and the (left, right) pairs parsed from 'left=right'. The right side is searched
        /// for in the aliased element's values, and the left side becomes a filter value. The field
        /// is null until first read through the property.
        /// </summary>
        private static Dictionary<UInt32, Tuple<uint, List<Tuple<string, string>>>> _filterOperatorSelectorAttributeAliases;
        /// <summary>
        /// Replacement tokens keyed by the tag number parsed from hexadecimal; lookups pass the
        /// selector's attribute, widened to 64 bits. The field is null until first read through the
        /// property.
        /// </summary>
        private static Dictionary<UInt64, List<ReplacementToken>> _tagReplacementTokens;

        /// <summary>
        /// Fills the alias map on first access. The populate method allocates the dictionary before
        /// reading the setting, so later accesses never retry, and an empty or malformed setting
        /// leaves an empty or partial map for good.
        /// </summary>
        private static Dictionary<UInt32, Tuple<uint, List<Tuple<string, string>>>> FilterOperatorSelectorAttributeAliases
        {
            get
            {
                if (_filterOperatorSelectorAttributeAliases == null) PopulateFilterOperatorSelectorAttributeAliases();
                return _filterOperatorSelectorAttributeAliases;
            }
        }

        /// <summary>
        /// Allocates the dictionary before populating it, so a read or parse failure still leaves a
        /// non-null, possibly partial map and the setting is not fetched again.
        /// </summary>
        private static Dictionary<UInt64, List<ReplacementToken>> TagReplacementTokens
        {
            get
            {
                if (_tagReplacementTokens == null)
                {
                    _tagReplacementTokens = new Dictionary<UInt64, List<ReplacementToken>>();
                    PopulateTagReplacementTokens();
                }
                return _tagReplacementTokens;
            } 
        }

        /// <summary>
        /// Display-set membership: every filter in the sequence must pass, and the loop stops at
        /// the first one that fails. With an empty sequence the result is true unless
        /// AllowNonFilteredContent is set, in which case it is false.
        /// </summary>
        public static bool IsMemberOf(DisplaySetDefinition ds, DicomFile df)
        {
            bool isMatch = true;
            if (ds.FilterOperationsSequence.Count == 0)
            {
                if (ds.AllowNonFilteredContent) isMatch = false;
            }
            else
            {
                // Filters run in sequence order. Because evaluation stops at the first failure,
                // later filters are not evaluated and cannot throw (for example on an unsupported
                // VR) once an earlier one has failed.
                foreach (FilterOperation filterOperation in ds.FilterOperationsSequence)
                {
                    if (!DicomFileMatchesFilter(filterOperation, df))
                    {
                        isMatch = false;
                        break;
                    }
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Image-set-selector membership. When the selector attribute is absent, the file matches
        /// only if the selector's usage flag is NoMatch; when it is present, the result comes from
        /// a filter built on the fly.
        /// </summary>
        public static bool IsMemberOf(ImageSetSelectorDefinition iss, DicomFile df)
        {
            bool isMatch = false;
            // Check if the dicomfile has the attribute
            if (df.DataSet.Exists(iss.SelectorAttribute.Attribute))
            {
                // Then do a runtime filter for exists
                FilterOperation filterOperation = new FilterOperation
                {
                    FilterByAttributePresence = FilterByAttributePresence.Present,
                    FilterByImagePlane = false,
                    Operator = FilterByOperator.MemberOf,
                    SelectorAttribute = iss.SelectorAttribute
                };

                // FilterByAttributePresence is Present, so DicomFileMatchesFilter takes the
                // presence branch, which repeats the Exists test. This path therefore yields true
                // for any file that has the attribute; the MemberOf operator and the selector's
                // values are not consulted here.
                isMatch = DicomFileMatchesFilter(filterOperation, df);
            }
            else
            {
                // Example: a selector whose UsageFlag is NoMatch accepts files that lack the
                // attribute; any other flag rejects them.
                isMatch = iss.UsageFlag == ImageSetSelectorUsageFlag.NoMatch;
            }
            return isMatch;
        }

        /// <summary>
        /// Chooses exactly one test per filter, in fixed priority: a presence setting other than
        /// Ignore wins over FilterByImagePlane, which wins over the value comparison. A filter with
        /// Present and FilterByImagePlane both set is therefore judged only on presence.
        /// </summary>
        private static bool DicomFileMatchesFilter(FilterOperation fo, DicomFile df)
        {
            bool isMatch = false;
            if (fo.FilterByAttributePresence != FilterByAttributePresence.Ignore)
            {
                isMatch = MatchesFilterByAttributePresence(fo, df);
            }
            else if (fo.FilterByImagePlane)
            {
                isMatch = MatchesFilterByImagePlane(fo, df);
            }
            else
            {
                isMatch = MatchesFilterByAttributeValue(fo, df);
            }
            return isMatch;
        }

        /// <summary>
        /// Only Absent and Present are tested; any other presence value falls through and yields
        /// false. The caller never passes Ignore here.
        /// </summary>
        private static bool MatchesFilterByAttributePresence(FilterOperation fo, DicomFile df)
        {
            bool isMatch = false;
            if (fo.FilterByAttributePresence == FilterByAttributePresence.Absent)
            {
                isMatch = !df.DataSet.Exists(fo.SelectorAttribute.Attribute);
            }
            else if (fo.FilterByAttributePresence == FilterByAttributePresence.Present)
            {
                isMatch = df.DataSet.Exists(fo.SelectorAttribute.Attribute);
            }
            return isMatch;
        }

        /// <summary>
        /// Compares the file's derived image plane, by the enum name from ToString, with the
        /// filter's values. Only MemberOf and NotMemberOf are used; other operators yield false. An
        /// Unknown plane or an empty value list yields false without looking at the operator.
        /// </summary>
        private static bool MatchesFilterByImagePlane(FilterOperation fo, DicomFile df)
        {
            bool isMatch = false;
            ImagePlane ip = df.GetImagePlane();
            if (ip != ImagePlane.Unknown && fo.SelectorAttribute.AttributeValues.Count > 0)
            {
                foreach (object attrValue in fo.SelectorAttribute.AttributeValues)
                {
                    // The cast requires every filter value to be a string; a non-string value
                    // throws InvalidCastException.
                    string value = (string) attrValue;
                    switch (fo.Operator)
                    {
                        case FilterByOperator.MemberOf:
                            // Each pass tests the full value list against the plane name, so every
                            // iteration gives the same answer and the loop's result equals a
                            // single evaluation.
                            isMatch = fo.SelectorAttribute.AttributeValues.Cast<string>().IsMemberOf(ip.ToString());
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = fo.SelectorAttribute.AttributeValues.Cast<string>().IsNotMemberOf(ip.ToString());
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Value test. A missing element hands over to the alias lookup. Otherwise, replacement
        /// tokens may rewrite the element's values before IsMatch compares them according to the
        /// selector's declared VR.
        /// </summary>
        private static bool MatchesFilterByAttributeValue(FilterOperation fo, DicomFile df)
        {
            Element e = df.GetSelectorAttributeElement(fo.SelectorAttribute);
            if (e == null)
            {
                // Returns false when no alias is configured for the attribute, so a missing
                // element can match a value filter only through an alias.
                return CheckForSelectorAttributeAlias(fo, df);
            }

            // Reading the property here triggers the one-time load of the replacement tokens, on
            // the first value test that finds an element. With no tokens configured, the element
            // is compared as read.
            if (TagReplacementTokens.Any())
            {
                for (var enumerator = e.GetValueEnumerator(); enumerator.MoveNext();)
                {
                    // Array with tag values
                    string tagValue = enumerator.Current.ToString();
                    // Only tokens configured for this exact tag apply. The comparison uses the
                    // value's ToString text, so numeric elements are matched by their string form.
                    if (TagReplacementTokens.ContainsKey(fo.SelectorAttribute.Attribute))
                    {
                        int position = 0;
                        foreach (ReplacementToken t in TagReplacementTokens[fo.SelectorAttribute.Attribute])
                        {
                            // The first token whose InvalidValue equals the text wins and the
                            // token loop stops, so for duplicate InvalidValue entries only the
                            // earlier one is used. Example: tokens 'A=B,A=C' replace a value 'A'
                            // with 'B'.
                            if (tagValue == t.InvalidValue)
                            {
                                // SetValue writes into the element fetched above, so the rewritten
                                // text is what IsMatch compares.
                                e.SetValue(position++, t.ValidValue);
                                break;
                            }
                        }
                    }
                }
            }

            return(IsMatch(fo, df, e));
        }

        /// <summary>
        /// Dispatches on the VR declared by the selector attribute, not on a VR read from the
        /// element, so the declared VR must fit how the element stores its values. Numeric binary
        /// VRs are unboxed directly and throw InvalidCastException on a mismatch. AE, AS, AT, CS,
        /// LO, LT, PN, SH, ST, UI and UT all share the text comparison.
        /// </summary>
        private static bool IsMatch(FilterOperation fo, DicomFile df, Element e)
        {
            bool isMatch = false;

            switch (fo.SelectorAttribute.AttributeVR)
            {
                case Meltavex.Common.DicomData.VR.AE:
                case Meltavex.Common.DicomData.VR.AS:
                case Meltavex.Common.DicomData.VR.AT:
                case Meltavex.Common.DicomData.VR.CS:
                case Meltavex.Common.DicomData.VR.LO:
                case Meltavex.Common.DicomData.VR.LT:
                case Meltavex.Common.DicomData.VR.PN:
                case Meltavex.Common.DicomData.VR.SH:
                case Meltavex.Common.DicomData.VR.ST:
                case Meltavex.Common.DicomData.VR.UI:
                case Meltavex.Common.DicomData.VR.UT:
                    isMatch = CompareStringVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.DA:
                    isMatch = CompareDateVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.DT:
                    isMatch = CompareDateTimeVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.TM:
                    isMatch = CompareTimeVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.DS:
                    isMatch = CompareDecimalStringVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.FD:
                    isMatch = CompareDoubleVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.FL:
                    isMatch = CompareFloatVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.IS:
                    isMatch = CompareIntegerStringVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.SL:
                    isMatch = CompareLongVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.SS:
                    isMatch = CompareShortVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.UL:
                    isMatch = CompareULongVR(fo, e);
                    break;
                case Meltavex.Common.DicomData.VR.US:
                    isMatch = CompareUShortVR(fo, e);
                    break;
                default:
                    // Any other VR, such as OB or SQ, throws ArgumentException. This class does
                    // not catch it, so it propagates out of IsMemberOf.
                    throw new ArgumentException(String.Format("Unsupported or unknown VR: {0}", fo.SelectorAttribute.AttributeVR.ToString()));
            }

            return isMatch;
        }

        /// <summary>
        /// Alias fallback for a selector attribute that is missing from the file. The alias map
        /// names another tag whose values are read as text. Configured (left, right) pairs turn
        /// those values into CS filter values, and the test is rerun as a CS comparison on the
        /// aliased element with the original operator.
        /// </summary>
        private static bool CheckForSelectorAttributeAlias(FilterOperation fo, DicomFile df)
        {
            // An attribute with no alias entry never matches.
            if (FilterOperatorSelectorAttributeAliases == null || !FilterOperatorSelectorAttributeAliases.ContainsKey(fo.SelectorAttribute.Attribute))
                return false;

            var tuple = FilterOperatorSelectorAttributeAliases[fo.SelectorAttribute.Attribute];
            // The aliased selector is typed CS, so IsMatch routes it to CompareStringVR whatever
            // the aliased element's real VR is.
            SelectorAttribute aliasedSelectorAttribute = new SelectorAttribute()
                                                         {
                                                            Attribute = tuple.Item1,
                                                            AttributeVR = Meltavex.Common.DicomData.VR.CS,
                                                         };
            // Only Operator and the selector are copied; the original filter's presence and
            // image-plane settings are not carried over, and they are not needed because IsMatch
            // is called directly below.
            FilterOperation fo2 = new FilterOperation()
                                  {
                                      Operator = fo.Operator,
                                      SelectorAttribute = aliasedSelectorAttribute,
                                  };

            Element aliasedElement = df.GetSelectorAttributeElement(fo2.SelectorAttribute);
            // Neither the original nor the aliased attribute is present, so the file does not
            // match.
            if (aliasedElement == null)
                return false;

            List<string> aliasedValues = new List<string>();
            // These uppercased copies serve only the containment tests; the final comparison uses
            // the element's own values.
            for (int i = 0; i < aliasedElement.VM; i++)
            {
                aliasedValues.Add(aliasedElement.GetValue(i).ToString().ToUpper());
            }

            // For every pair and every aliased value, the left text is added as a filter value
            // when the aliased value contains the uppercased right text and the left text contains
            // the uppercased first filter value. Example: pair ('ABC','X'), aliased value 'x1' and
            // first filter value 'ab' give 'X1' containing 'X' and 'ABC' containing 'AB', so 'ABC'
            // is added. The left text is not uppercased, so a lowercase left side cannot contain
            // an uppercased filter value that has letters. The same left text can be added once
            // per qualifying aliased value.
            foreach (var matchTuple in tuple.Item2)
            {
                foreach (string value in aliasedValues)
                {
                    // Only the first original filter value takes part; if there is none, no value
                    // is added.
                    object attrValue = fo.SelectorAttribute.AttributeValues.FirstOrDefault();
                    if (attrValue != null && value.Contains(matchTuple.Item2.ToUpper()) && matchTuple.Item1.Contains(attrValue.ToString().ToUpper()))
                    {
                        aliasedSelectorAttribute.AddCSValue(matchTuple.Item1);
                    }
                }
            }

            // IsMatch goes to CompareStringVR, which compares the aliased element's values with
            // the selector's values and returns false when that selector holds none.
            return IsMatch(fo2, df, aliasedElement);
        }

        /// <summary>
        /// Text comparison for string-like VRs. Filter values are used exactly as given, with no
        /// trimming or case folding here. Data set values are the ToString of each selected element
        /// value.
        /// </summary>
        private static bool CompareStringVR(FilterOperation fo, Element e)
        {
            bool isMatch = false;

            List<string> FilterValues = new List<string>();
            List<string> DatasetValue = new List<string>();

            // The foreach casts each filter value to string, so a non-string value throws
            // InvalidCastException.
            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                FilterValues.Add(value);
            }

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                for (int i = 0; i < e.VM; i++)
                {
                    DatasetValue.Add(e.GetValue(i).ToString());
                }
            }
            else
            {
                // ValueNumber is 1-based: ValueNumber 2 on an element with VM 3 reads GetValue(1).
                // ValueNumber 4 on VM 3 selects nothing, and an empty selection makes the method
                // return false.
                if (fo.SelectorAttribute.ValueNumber <= e.VM)
                    DatasetValue.Add(e.GetValue((int)(fo.SelectorAttribute.ValueNumber - 1)).ToString());
            }

            // No filter values means no match. Otherwise every selected value must pass the
            // operator, and the first failing value stops the loop. Only MemberOf and NotMemberOf
            // apply to text; range and ordering operators yield false.
            if (FilterValues.Count > 0)
            {
                foreach (string de in DatasetValue)
                {
                    switch (fo.Operator)
                    {
                        case FilterByOperator.MemberOf:
                            isMatch = FilterValues.IsMemberOf(de);
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = FilterValues.IsNotMemberOf(de);
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Decimal-string comparison. Filter values and element values are both parsed with
        /// decimal.TryParse under the current culture. Any text that fails to parse is dropped
        /// silently instead of failing the match.
        /// </summary>
        private static bool CompareDecimalStringVR(FilterOperation fo, Element e)
        {
            bool isMatch = false;

            List<decimal> FilterValues = new List<decimal>();
            List<decimal> DatasetValue = new List<decimal>();
            decimal ce;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                // Dropping unparseable filter values shifts positions. With values '1.5', 'abc'
                // and '3.0', and '.' as the decimal separator, the list becomes [1.5, 3.0], so
                // those two become the range bounds.
                if (decimal.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                for (int i = 0; i < e.VM; i++)
                {
                    // The element value is cast to String before parsing, so this comparer expects
                    // the element to return its values as strings.
                    if (decimal.TryParse((String)e.GetValue(i), out ce))
                        DatasetValue.Add(ce);
                }
            }
            else if (fo.SelectorAttribute.ValueNumber <= e.VM)
            {
                if (decimal.TryParse((String)e.GetValue((int)(fo.SelectorAttribute.ValueNumber - 1)), out ce))
                    DatasetValue.Add(ce);
            }

            // Range operators use the first two parsed filter values as the bounds passed to
            // IsInRange or IsOutsideRange, and they fail with fewer than two. Ordering operators
            // call the first parsed value's method with the data set value as the argument. Every
            // selected value must pass.
            if (FilterValues.Count > 0)
            {
                foreach (decimal de in DatasetValue)
                {
                    switch (fo.Operator)
                    {
                        case FilterByOperator.RangeIncl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsInRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.RangeExcl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsOutsideRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.GreaterOrEqual:
                            isMatch = FilterValues[0].IsGreaterOrEqual(de);
                            break;
                        case FilterByOperator.LessOrEqual:
                            isMatch = FilterValues[0].IsLessOrEqual(de);
                            break;
                        case FilterByOperator.GreaterThan:
                            isMatch = FilterValues[0].IsGreaterThan(de);
                            break;
                        case FilterByOperator.LessThan:
                            isMatch = FilterValues[0].IsLessThan(de);
                            break;
                        case FilterByOperator.MemberOf:
                            isMatch = FilterValues.IsMemberOf(de);
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = FilterValues.IsNotMemberOf(de);
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Double comparison for FD elements. Filter strings are parsed with Double.TryParse and
        /// skipped when parsing fails. Element values are unboxed with a direct cast, so each must
        /// already be a boxed double; any other boxed type throws InvalidCastException.
        /// </summary>
        private static bool CompareDoubleVR(FilterOperation fo, Element e)
        {
            bool isMatch = false;

            List<double> FilterValues = new List<double>();
            List<double> DatasetValue = new List<double>();
            double ce = 0;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                if (Double.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                for (int i = 0; i < e.VM; i++)
                {
                    DatasetValue.Add((double)e.GetValue(i));
                }
            }
            else
            {
                if (fo.SelectorAttribute.ValueNumber <= e.VM)
                    DatasetValue.Add((double)e.GetValue((int)(fo.SelectorAttribute.ValueNumber - 1)));
            }

            // Operator handling matches CompareDecimalStringVR: ranges need two parsed filter
            // values, ordering operators use the first one, and every selected value must pass.
            if (FilterValues.Count > 0)
            {
                foreach (double de in DatasetValue)
                {
                    switch (fo.Operator)
                    {
                        case FilterByOperator.RangeIncl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsInRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.RangeExcl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsOutsideRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.GreaterOrEqual:
                            isMatch = FilterValues[0].IsGreaterOrEqual(de);
                            break;
                        case FilterByOperator.LessOrEqual:
                            isMatch = FilterValues[0].IsLessOrEqual(de);
                            break;
                        case FilterByOperator.GreaterThan:
                            isMatch = FilterValues[0].IsGreaterThan(de);
                            break;
                        case FilterByOperator.LessThan:
                            isMatch = FilterValues[0].IsLessThan(de);
                            break;
                        case FilterByOperator.MemberOf:
                            isMatch = FilterValues.IsMemberOf(de);
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = FilterValues.IsNotMemberOf(de);
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Same procedure as CompareDoubleVR, for FL, with float parsing of the filter strings.
        /// Element values must be boxed floats, because unboxing a boxed double to float throws
        /// InvalidCastException.
        /// </summary>
        private static bool CompareFloatVR(FilterOperation fo, Element e)
        {
            bool isMatch = false;

            List<float> FilterValues = new List<float>();
            List<float> DatasetValue = new List<float>();
            float ce = 0;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                if (float.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                for (int i = 0; i < e.VM; i++)
                {
                    DatasetValue.Add((float)e.GetValue(i));
                }
            }
            else
            {
                if (fo.SelectorAttribute.ValueNumber <= e.VM)
                    DatasetValue.Add((float)e.GetValue((int)(fo.SelectorAttribute.ValueNumber - 1)));
            }

            if (FilterValues.Count > 0)
            {
                foreach (float de in DatasetValue)
                {
                    switch (fo.Operator)
                    {
                        case FilterByOperator.RangeIncl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsInRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.RangeExcl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsOutsideRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.GreaterOrEqual:
                            isMatch = FilterValues[0].IsGreaterOrEqual(de);
                            break;
                        case FilterByOperator.LessOrEqual:
                            isMatch = FilterValues[0].IsLessOrEqual(de);
                            break;
                        case FilterByOperator.GreaterThan:
                            isMatch = FilterValues[0].IsGreaterThan(de);
                            break;
                        case FilterByOperator.LessThan:
                            isMatch = FilterValues[0].IsLessThan(de);
                            break;
                        case FilterByOperator.MemberOf:
                            isMatch = FilterValues.IsMemberOf(de);
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = FilterValues.IsNotMemberOf(de);
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Integer-string comparison for IS elements. Element values are cast to String and parsed
        /// with int.TryParse. Values outside the int range, or with a fractional part such as
        /// '2.0', are dropped, as are filter values that do not parse.
        /// </summary>
        private static bool CompareIntegerStringVR(FilterOperation fo, Element e)
        {
            bool isMatch = false;

            List<int> FilterValues = new List<int>();
            List<int> DatasetValue = new List<int>();
            int ce = 0;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                if (int.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                for (int i = 0; i < e.VM; i++)
                {
                    if (int.TryParse((String)e.GetValue(i), out ce))
                        DatasetValue.Add(ce);
                }
            }
            else
            {
                // As in the other comparers, a ValueNumber above VM leaves nothing selected and
                // the result is false; so does a selected value that fails to parse.
                if (fo.SelectorAttribute.ValueNumber <= e.VM)
                {
                    if (int.TryParse((String)e.GetValue((int)(fo.SelectorAttribute.ValueNumber - 1)), out ce))
                        DatasetValue.Add(ce);
                }
            }

            if (FilterValues.Count > 0)
            {
                foreach (int de in DatasetValue)
                {
                    switch (fo.Operator)
                    {
                        case FilterByOperator.RangeIncl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsInRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.RangeExcl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsOutsideRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.GreaterOrEqual:
                            isMatch = FilterValues[0].IsGreaterOrEqual(de);
                            break;
                        case FilterByOperator.LessOrEqual:
                            isMatch = FilterValues[0].IsLessOrEqual(de);
                            break;
                        case FilterByOperator.GreaterThan:
                            isMatch = FilterValues[0].IsGreaterThan(de);
                            break;
                        case FilterByOperator.LessThan:
                            isMatch = FilterValues[0].IsLessThan(de);
                            break;
                        case FilterByOperator.MemberOf:
                            isMatch = FilterValues.IsMemberOf(de);
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = FilterValues.IsNotMemberOf(de);
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// SL values are compared as long. Filter strings are parsed with long.TryParse, while
        /// element values are unboxed directly to long, so the element must hold boxed long values;
        /// a boxed int would throw InvalidCastException.
        /// </summary>
        private static bool CompareLongVR(FilterOperation fo, Element e)
        {
            bool isMatch = false;

            List<long> FilterValues = new List<long>();
            List<long> DatasetValue = new List<long>();
            long ce = 0;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                if (long.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                for (int i = 0; i < e.VM; i++)
                {
                    DatasetValue.Add((long)e.GetValue(i));
                }
            }
            else
            {
                if (fo.SelectorAttribute.ValueNumber <= e.VM)
                    DatasetValue.Add((long)e.GetValue((int)(fo.SelectorAttribute.ValueNumber - 1)));
            }

            if (FilterValues.Count > 0)
            {
                foreach (long de in DatasetValue)
                {
                    switch (fo.Operator)
                    {
                        case FilterByOperator.RangeIncl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsInRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.RangeExcl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsOutsideRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.GreaterOrEqual:
                            isMatch = FilterValues[0].IsGreaterOrEqual(de);
                            break;
                        case FilterByOperator.LessOrEqual:
                            isMatch = FilterValues[0].IsLessOrEqual(de);
                            break;
                        case FilterByOperator.GreaterThan:
                            isMatch = FilterValues[0].IsGreaterThan(de);
                            break;
                        case FilterByOperator.LessThan:
                            isMatch = FilterValues[0].IsLessThan(de);
                            break;
                        case FilterByOperator.MemberOf:
                            isMatch = FilterValues.IsMemberOf(de);
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = FilterValues.IsNotMemberOf(de);
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// SS comparison. Filter strings must fit a short: short.TryParse rejects '40000', which is
        /// simply left out of the filter list. Element values are unboxed directly to short.
        /// </summary>
        private static bool CompareShortVR(FilterOperation fo, Element e)
        {
            bool isMatch = false;

            List<short> FilterValues = new List<short>();
            List<short> DatasetValue = new List<short>();
            short ce = 0;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                if (short.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                for (int i = 0; i < e.VM; i++)
                {
                    DatasetValue.Add((short)e.GetValue(i));
                }
            }
            else
            {
                if (fo.SelectorAttribute.ValueNumber <= e.VM)
                    DatasetValue.Add((short)e.GetValue((int)(fo.SelectorAttribute.ValueNumber - 1)));
            }

            if (FilterValues.Count > 0)
            {
                foreach (short de in DatasetValue)
                {
                    switch (fo.Operator)
                    {
                        case FilterByOperator.RangeIncl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsInRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.RangeExcl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsOutsideRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.GreaterOrEqual:
                            isMatch = FilterValues[0].IsGreaterOrEqual(de);
                            break;
                        case FilterByOperator.LessOrEqual:
                            isMatch = FilterValues[0].IsLessOrEqual(de);
                            break;
                        case FilterByOperator.GreaterThan:
                            isMatch = FilterValues[0].IsGreaterThan(de);
                            break;
                        case FilterByOperator.LessThan:
                            isMatch = FilterValues[0].IsLessThan(de);
                            break;
                        case FilterByOperator.MemberOf:
                            isMatch = FilterValues.IsMemberOf(de);
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = FilterValues.IsNotMemberOf(de);
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// UL values are compared as ulong. A negative filter string such as '-1' fails
        /// ulong.TryParse and is skipped, and element values must be boxed ulong to unbox.
        /// </summary>
        private static bool CompareULongVR(FilterOperation fo, Element e)
        {
            bool isMatch = false;

            List<ulong> FilterValues = new List<ulong>();
            List<ulong> DatasetValue = new List<ulong>();
            ulong ce = 0;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                if (ulong.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                for (int i = 0; i < e.VM; i++)
                {
                    DatasetValue.Add((ulong)e.GetValue(i));
                }
            }
            else
            {
                if (fo.SelectorAttribute.ValueNumber <= e.VM)
                    DatasetValue.Add((ulong)e.GetValue((int)(fo.SelectorAttribute.ValueNumber - 1)));
            }

            if (FilterValues.Count > 0)
            {
                foreach (ulong de in DatasetValue)
                {
                    switch (fo.Operator)
                    {
                        case FilterByOperator.RangeIncl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsInRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.RangeExcl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsOutsideRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.GreaterOrEqual:
                            isMatch = FilterValues[0].IsGreaterOrEqual(de);
                            break;
                        case FilterByOperator.LessOrEqual:
                            isMatch = FilterValues[0].IsLessOrEqual(de);
                            break;
                        case FilterByOperator.GreaterThan:
                            isMatch = FilterValues[0].IsGreaterThan(de);
                            break;
                        case FilterByOperator.LessThan:
                            isMatch = FilterValues[0].IsLessThan(de);
                            break;
                        case FilterByOperator.MemberOf:
                            isMatch = FilterValues.IsMemberOf(de);
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = FilterValues.IsNotMemberOf(de);
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Same shape for US: filter strings outside 0 to 65535 fail ushort.TryParse and are
        /// skipped, and element values must be boxed ushort.
        /// </summary>
        private static bool CompareUShortVR(FilterOperation fo, Element e)
        {
            bool isMatch = false;

            List<ushort> FilterValues = new List<ushort>();
            List<ushort> DatasetValue = new List<ushort>();
            ushort ce = 0;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                if (ushort.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                for (int i = 0; i < e.VM; i++)
                {
                    DatasetValue.Add((ushort)e.GetValue(i));
                }
            }
            else
            {
                if (fo.SelectorAttribute.ValueNumber <= e.VM)
                    DatasetValue.Add((ushort)e.GetValue((int)(fo.SelectorAttribute.ValueNumber - 1)));
            }

            if (FilterValues.Count > 0)
            {
                foreach (ushort de in DatasetValue)
                {
                    switch (fo.Operator)
                    {
                        case FilterByOperator.RangeIncl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsInRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.RangeExcl:
                            if (FilterValues.Count >= 2)
                                isMatch = FilterValues[0].IsOutsideRange(FilterValues[1], de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.GreaterOrEqual:
                            isMatch = FilterValues[0].IsGreaterOrEqual(de);
                            break;
                        case FilterByOperator.LessOrEqual:
                            isMatch = FilterValues[0].IsLessOrEqual(de);
                            break;
                        case FilterByOperator.GreaterThan:
                            isMatch = FilterValues[0].IsGreaterThan(de);
                            break;
                        case FilterByOperator.LessThan:
                            isMatch = FilterValues[0].IsLessThan(de);
                            break;
                        case FilterByOperator.MemberOf:
                            isMatch = FilterValues.IsMemberOf(de);
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = FilterValues.IsNotMemberOf(de);
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// DA comparison. Filter strings are parsed with DateTime.TryParse under the current
        /// culture and skipped on failure. Element values come from DateList, selected 1-based by
        /// ValueNumber, and IsDateTimeMatch evaluates the operator.
        /// </summary>
        private static bool CompareDateVR(FilterOperation fo, Element e)
        {
            List<DateTime> FilterValues = new List<DateTime>();
            List<DateTime> DatasetValue = new List<DateTime>();
            DateTime ce = DateTime.Now;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                if (DateTime.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            var dl = new DateList(e);

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                foreach (DateTime dt in dl)
                {
                    DatasetValue.Add(dt);
                }
            }
            else
            {
                // Unlike the numeric comparers, this bound is checked against the list's Count
                // rather than the element's VM.
                if (fo.SelectorAttribute.ValueNumber <= dl.Count)
                    DatasetValue.Add(dl[(int)(fo.SelectorAttribute.ValueNumber - 1)]);
            }

            // Filter values go in as the first sequence and data set values as the second;
            // IsDateTimeMatch's parameter names run the other way.
            return IsDateTimeMatch(fo.Operator, FilterValues, DatasetValue);
        }

        /// <summary>
        /// TM comparison through TimeList, with the same parsing, selection and matching rules as
        /// CompareDateVR. DateTime.TryParse turns a filter string that holds only a time into that
        /// time on the current date.
        /// </summary>
        private static bool CompareTimeVR(FilterOperation fo, Element e)
        {
            List<DateTime> FilterValues = new List<DateTime>();
            List<DateTime> DatasetValue = new List<DateTime>();
            DateTime ce = DateTime.Now;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                if (DateTime.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            var tl = new TimeList(e);

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                foreach (DateTime dt in tl)
                {
                    DatasetValue.Add(dt);
                }
            }
            else
            {
                if (fo.SelectorAttribute.ValueNumber <= tl.Count)
                    DatasetValue.Add(tl[(int)(fo.SelectorAttribute.ValueNumber - 1)]);
            }

            return IsDateTimeMatch(fo.Operator, FilterValues, DatasetValue);
        }

        /// <summary>
        /// DT comparison through DateTimeList. Parsing, 1-based selection by ValueNumber against
        /// the list's Count, and matching follow CompareDateVR.
        /// </summary>
        private static bool CompareDateTimeVR(FilterOperation fo, Element e)
        {
            List<DateTime> FilterValues = new List<DateTime>();
            List<DateTime> DatasetValue = new List<DateTime>();
            DateTime ce = DateTime.Now;

            foreach (string value in fo.SelectorAttribute.AttributeValues)
            {
                if (DateTime.TryParse(value, out ce))
                {
                    FilterValues.Add(ce);
                }
            }

            var dtl = new DateTimeList(e);

            //If no specific attribute value number is specified, loop through 
            //the element and check all values.  Otherwise, check the specified
            //value number for a match.
            if (fo.SelectorAttribute.ValueNumber == 0)
            {
                foreach (DateTime dt in dtl)
                {
                    DatasetValue.Add(dt);
                }
            }
            else
            {
                if (fo.SelectorAttribute.ValueNumber <= dtl.Count)
                    DatasetValue.Add(dtl[(int)(fo.SelectorAttribute.ValueNumber - 1)]);
            }

            return IsDateTimeMatch(fo.Operator, FilterValues, DatasetValue);
        }

        /// <summary>
        /// The first sequence holds the filter values and the second holds the selected data set
        /// values. The result is false when either is empty; otherwise every data set value must
        /// pass. Only RangeIncl, MemberOf and NotMemberOf are supported; any other operator,
        /// including RangeExcl and the ordering operators, yields false.
        /// </summary>
        private static bool IsDateTimeMatch(FilterByOperator fbo, IEnumerable<DateTime> dataset, IEnumerable<DateTime> values)
        {
            bool isMatch = false;
            if (dataset.Count() > 0)
            {
                foreach (DateTime de in values)
                {
                    switch (fbo)
                    {
                        case FilterByOperator.RangeIncl:
                            // RangeIncl takes the first two parsed filter values as bounds; with
                            // only one parsed value it fails.
                            if (dataset.Count() >= 2)
                                isMatch = dataset.ElementAt(0).IsInRange(dataset.ElementAt(1), de);
                            else
                                isMatch = false;
                            break;
                        case FilterByOperator.MemberOf:
                            isMatch = dataset.IsMemberOf(de);
                            break;
                        case FilterByOperator.NotMemberOf:
                            isMatch = dataset.IsNotMemberOf(de);
                            break;
                        default:
                            isMatch = false;
                            break;
                    }

                    if (!isMatch) break;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Parses the alias setting read from the primary archive's site data. Entries are
        /// separated by ';', and each has the form 'fromTag~toTag:left=right,left=right' with tags
        /// in hexadecimal. Example: '0x00AA0001~0x00BB0002:ABC=X' maps 0x00AA0001 to (0x00BB0002,
        /// [('ABC','X')]).
        /// </summary>
        private static void PopulateFilterOperatorSelectorAttributeAliases()
        {
            // Assigned before anything can fail, so the property getter sees a non-null map and
            // never calls this method again.
            _filterOperatorSelectorAttributeAliases = new Dictionary<uint, Tuple<uint, List<Tuple<string, string>>>>();
            string aliases = null;
            try
            {
                // The ISiteData service interface is cast to IDicomTagReplacementSettings; a
                // failing cast or service call is caught below, the same way as a parse error.
                aliases = ((PACS.Services.IDicomTagReplacementSettings)Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<PACS.Services.ISiteData>()).DicomFilterSelectorAttributeAliases;
                // An empty or missing setting leaves the map empty.
                if (string.IsNullOrEmpty(aliases))
                    return;

                var aliasesSplit = aliases.Split(';');
                foreach (var alias in aliasesSplit)
                {
                    // Empty entries, such as the one after a trailing ';', are skipped.
                    if (!string.IsNullOrEmpty(alias))
                    {
                        var aliasSplit = alias.Split(':');
                        // Exactly one ':' and one '~' are required. Anything else throws
                        // FormatException, which aborts the rest of the parse.
                        if (aliasSplit.Length != 2)
                            throw new FormatException();
                        var aliasAttributeSplit = aliasSplit[0].Split('~');
                        if (aliasAttributeSplit.Length != 2)
                            throw new FormatException();
                        // Base-16 conversion accepts an optional 0x prefix. Non-hex text throws
                        // FormatException and a value beyond 64 bits throws OverflowException;
                        // both are caught below.
                        UInt64 fromAttribute = Convert.ToUInt64(aliasAttributeSplit[0], 16);
                        UInt64 toAttribute = Convert.ToUInt64(aliasAttributeSplit[1], 16);
                        // Empty items between commas are removed, but at least one 'left=right'
                        // pair must remain.
                        var valuesSplit = aliasSplit[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (valuesSplit.Length == 0)
                            throw new FormatException();

                        List<Tuple<string, string>> valueMatches = new List<Tuple<string, string>>();
                        foreach (var value in valuesSplit)
                        {
                            // With RemoveEmptyEntries, 'ABC=' or '=X' leaves one part and is
                            // rejected; a pair with a second '=' is rejected too.
                            var valueMatch = value.Split(new[] {'='}, StringSplitOptions.RemoveEmptyEntries);
                            if (valueMatch.Length != 2)
                                throw new FormatException();
                            valueMatches.Add(new Tuple<string, string>(valueMatch[0], valueMatch[1]));
                        }

                        // The tags are narrowed to uint to fit the map's key and target types. A
                        // later entry for the same from-tag replaces an earlier one.
                        _filterOperatorSelectorAttributeAliases[(uint)fromAttribute] = new Tuple<uint, List<Tuple<string, string>>>((uint)toAttribute, valueMatches);
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries stored before the failure stay in the map. The format hint is logged
                // only when the setting itself was read; a failure in the service call leaves
                // aliases null, so only the exception message is logged.
                if (!string.IsNullOrEmpty(aliases))
                    Logging.Default.Verbose(string.Format("'Dicom Filter Selector Attribute Aliases' was returned from server but parsing error occurred:\r\n'{0}!\r\n\r\nExpected format: {1}", aliases, "Incorrectly formatted 'Dicom Filter Selector Attribute Aliases' setting! Expected format: 0x00185101~0x00181400:LMLO,RMLO,LCC,RCC;"));
                Logging.Default.Verbose(string.Format("A problem occurred reading 'Dicom Filter Selector Attribute Aliases' from server:\r\n'{0}!", ex.Message));
            }
        }

        /// <summary>
        /// Parses the replacement-token setting into the dictionary that the TagReplacementTokens
        /// getter has already allocated. Entries are separated by ';', and each has the form
        /// 'hexTag:invalid=valid,invalid=valid'. Example: '0x00AA0001:abc=ABC' makes the value
        /// filter rewrite an element value 'abc' to 'ABC' for that tag.
        /// </summary>
        private static void PopulateTagReplacementTokens()
        {
            string tagReplacement = null;
            try
            {
                tagReplacement = ((PACS.Services.IDicomTagReplacementSettings)Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<PACS.Services.ISiteData>()).DicomFilterReplacementTags;
                if (!string.IsNullOrEmpty(tagReplacement))
                {
                    var tags = tagReplacement.Split(';');
                    foreach (var tag in tags)
                    {
                        // Empty entries are skipped. An entry without ':' makes tagSplit[1] throw
                        // IndexOutOfRangeException, and any text after a second ':' is ignored.
                        if (!string.IsNullOrEmpty(tag))
                        {
                            List<ReplacementToken> tokens = new List<ReplacementToken>();
                            var tagSplit = tag.Split(':');

                            UInt64 tagId = Convert.ToUInt64(tagSplit[0], 16);
                            // Commas are split without removing empty items, so a trailing ','
                            // yields an empty token that fails the two-part check.
                            var tokenSplit = tagSplit[1].Split(',');
                            foreach (var token in tokenSplit)
                            {
                                var tokenValues = token.Split('=').ToList();
                                // Exactly one '=' is required, but either side may be empty:
                                // 'abc=' is accepted and replaces 'abc' with an empty string.
                                if (tokenValues.Count != 2)
                                    throw new Exception("Incorrectly formatted replacement tokens");

                                tokens.Add(new ReplacementToken()
                                {
                                    InvalidValue = tokenValues[0],
                                    ValidValue = tokenValues[1],
                                });
                            }

                            // A later entry for the same tag replaces the earlier token list.
                            _tagReplacementTokens[tagId] = tokens;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure stops parsing. Tags stored earlier keep their tokens, and the
                // setting is not read again. The raw setting is logged only if it was received.
                if (!string.IsNullOrEmpty(tagReplacement))
                    Logging.Default.Verbose(string.Format("'Dicom Filter Replacement Tags' was returned from server but parsing error occurred:\r\n'{0}!", tagReplacement));
                Logging.Default.Verbose(string.Format("A problem occurred reading 'Dicom Filter Replacement Tags' from server:\r\n'{0}!", ex.Message));
            }
        }
    }
}
