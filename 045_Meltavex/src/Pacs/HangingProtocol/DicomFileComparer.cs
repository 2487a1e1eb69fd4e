using System;

using System.Collections.Generic;

using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.HangingProtocol
{
    /// <summary>
    /// Represents an object which compares <see cref="DicomFileDocument"/>s.
    /// </summary>
    internal sealed class DicomFileComparer : IComparer<DicomFileDocument>
    {
        /// <summary>
        /// Stores the sorting operations to use when comparing DicomFile objects.
        /// </summary>
        private SortingOperationsSequence _sos;

        /// <summary>
        /// Constructs a new instance of a <see cref="DicomFileComparer"/> object using the specified
        /// parameters.
        /// </summary>
        /// <param name="sos">The sorting operations to use when comparing DicomFile objects.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sos"/> is null.</exception>
        public DicomFileComparer(SortingOperationsSequence sos)
        {
            if (null == sos)
                throw new ArgumentNullException("sos");

            _sos = sos;
        }

        /// <summary>
        /// Compares two <see cref="DicomFileDocument"/>s and returns a value indicating
        /// whether one the instance precedes, follows, or is in the same position in the
        /// sort order as the second instance.
        /// </summary>
        /// <param name="x">The first <see cref="DicomFileDocument"/> to compare.</param>
        /// <param name="y">The second <see cref="DicomFileDocument"/> to compare.</param>
        /// <returns>A signed integer that indicates the relative values of <paramref name="x"/> and <paramref name="y"/>.</returns>
        public int Compare(DicomFileDocument x, DicomFileDocument y)
        {
            // Starts at 1, so a null document or null DicomFile on either side always sorts x
            // after y, and two such documents are not equal to each other.
            var result = 1;

            var xDicomFile = null == x ? null : x.DicomFile;
            var yDicomFile = null == y ? null : y.DicomFile;

            if (null != xDicomFile && null != yDicomFile)
            {
                // Every operation overwrites result, so only the last sorting operation decides
                // the order; an empty sequence returns 1.
                foreach (var sortingOperation in _sos)
                {
                    var xel = xDicomFile.GetSelectorAttributeElement(sortingOperation.SelectorAttribute);
                    var yel = yDicomFile.GetSelectorAttributeElement(sortingOperation.SelectorAttribute);

                    result = this.CompareElements(sortingOperation, xel, yel);

                    // The sign is flipped after comparing, so a descending operation turns an
                    // ascending -1 into 1.
                    if (sortingOperation.SortDirection == Common.DicomData.SortingDirection.Decreasing)
                        result *= -1;
                }
            }

            return result;
        }

        /// <summary>
        /// Compares two <see cref="DicomData.Element"/>s and returns a value indicating
        /// whether one the instance precedes, follows, or is in the same position in the
        /// sort order as the second instance.
        /// </summary>
        /// <param name="sortingOperation">The <see cref="SortingOperation"/> containing information about how to compare the <see cref="DicomData.Element"/>.</param>
        /// <param name="xel">The first <see cref="DicomData.Element"/> to compare.</param>
        /// <param name="yel">The second <see cref="DicomData.Element"/> to compare.</param>
        /// <returns>A signed integer that indicates the relative values of <paramref name="xel"/> and <paramref name="yel"/>.</returns>
        private int CompareElements(SortingOperation sortingOperation, Common.DicomData.Element xel, Common.DicomData.Element yel)
        {
            // Starts at 1, so two elements that both have no values compare as x after y rather
            // than equal.
            var result = 1;

            if (xel.VM > 0 && yel.VM > 0)
            {
                // ValueNumber counts from 1; a value of zero or one beyond the element's VM falls
                // back to the first value, e.g. ValueNumber 3 with VM 2 reads index 0.
                var attributeValueNumber = (int)sortingOperation.SelectorAttribute.ValueNumber;
                var xAttributeValueNumber = attributeValueNumber > 0 && attributeValueNumber <= xel.VM ? attributeValueNumber - 1 : 0;
                var yAttributeValueNumber = attributeValueNumber > 0 && attributeValueNumber <= yel.VM ? attributeValueNumber - 1 : 0;

                switch (sortingOperation.SelectorAttribute.AttributeVR)
                {
                    case Common.DicomData.VR.AE:
                    case Common.DicomData.VR.AS:
                    case Common.DicomData.VR.AT:
                    case Common.DicomData.VR.CS:
                    case Common.DicomData.VR.DA:
                    case Common.DicomData.VR.DT:
                    case Common.DicomData.VR.LO:
                    case Common.DicomData.VR.LT:
                    case Common.DicomData.VR.PN:
                    case Common.DicomData.VR.SH:
                    case Common.DicomData.VR.ST:
                    case Common.DicomData.VR.TM:
                    case Common.DicomData.VR.UI:
                    case Common.DicomData.VR.UT:
                        // These VRs are compared as strings with the current culture's rules and
                        // case-sensitively, so the order may differ between cultures.
                        result = string.Compare((string)xel.GetValue(xAttributeValueNumber), (string)yel.GetValue(yAttributeValueNumber));
                        break;

                    case Common.DicomData.VR.DS:
                        // The casts require GetValue to return exactly the boxed type named by the
                        // VR; any other boxed type throws InvalidCastException.
                        result = decimal.Compare((decimal)xel.GetValue(xAttributeValueNumber), (decimal)yel.GetValue(yAttributeValueNumber));
                        break;

                    case Common.DicomData.VR.FD:
                    {
                        var xValue = (double)xel.GetValue(xAttributeValueNumber);
                        var yValue = (double)yel.GetValue(yAttributeValueNumber);
                        // When either value is NaN, neither comparison holds, so the result is 0
                        // and NaN sorts as equal to any other value.
                        result = xValue > yValue ? 1 : (xValue < yValue ? -1 : 0);
                        break;
                    }

                    case Common.DicomData.VR.FL:
                    {
                        var xValue = (float)xel.GetValue(xAttributeValueNumber);
                        var yValue = (float)yel.GetValue(yAttributeValueNumber);
                        result = xValue > yValue ? 1 : (xValue < yValue ? -1 : 0);
                        break;
                    }

                    case Common.DicomData.VR.IS:
                    {
                        var xValue = (int)xel.GetValue(xAttributeValueNumber);
                        var yValue = (int)yel.GetValue(yAttributeValueNumber);
                        result = xValue > yValue ? 1 : (xValue < yValue ? -1 : 0);
                        break;
                    }

                    case Common.DicomData.VR.SL:
                    {
                        var xValue = (long)xel.GetValue(xAttributeValueNumber);
                        var yValue = (long)yel.GetValue(yAttributeValueNumber);
                        result = xValue > yValue ? 1 : (xValue < yValue ? -1 : 0);
                        break;
                    }

                    case Common.DicomData.VR.SS:
                    {
                        var xValue = (short)xel.GetValue(xAttributeValueNumber);
                        var yValue = (short)yel.GetValue(yAttributeValueNumber);
                        result = xValue > yValue ? 1 : (xValue < yValue ? -1 : 0);
                        break;
                    }

                    case Common.DicomData.VR.UL:
                    {
                        var xValue = (ulong)xel.GetValue(xAttributeValueNumber);
                        var yValue = (ulong)yel.GetValue(yAttributeValueNumber);
                        result = xValue > yValue ? 1 : (xValue < yValue ? -1 : 0);
                        break;
                    }

                    case Common.DicomData.VR.US:
                    {
                        var xValue = (ushort)xel.GetValue(xAttributeValueNumber);
                        var yValue = (ushort)yel.GetValue(yAttributeValueNumber);
                        result = xValue > yValue ? 1 : (xValue < yValue ? -1 : 0);
                        break;
                    }

                    default:
                        // A VR not listed above stops the whole sort, and the exception reaches
                        // the caller of Compare.
                        throw new ArgumentException(string.Format("Unsupported or unknown VR: {0}", sortingOperation.SelectorAttribute.AttributeVR.ToString()));
                }
            }
            else if (xel.VM > 0)
            {
                result = 1;
            }
            else if (yel.VM > 0)
            {
                result = -1;
            }

            return result;
        }
    }
}
