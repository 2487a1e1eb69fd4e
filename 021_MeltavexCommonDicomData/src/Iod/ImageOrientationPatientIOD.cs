/*
 * Reads and writes the six values of an image orientation (patient) element as decimal properties,
 * with RowX through ColumnZ mapped to value indexes 0 to 5. The values are kept in the element as
 * strings, formatted and parsed with the invariant culture. A getter returns zero when the element
 * holds too few values, and a setter either replaces the value at its index or appends a new one.
 */
namespace Meltavex.Common.DicomData.Iod
{
    using System;

    public sealed class ImageOrientationPatientIOD
    {
        /// <summary>
        /// Set only by the element constructor and read by every property; the parameterless
        /// constructor leaves it unset.
        /// </summary>
        private Element imageOrientationPatient;

        public ImageOrientationPatientIOD()
        {
        }

        /// <summary>
        /// Accepts only a non-null element tagged as image orientation patient, throwing
        /// ArgumentNullException or ApplicationException otherwise.
        /// </summary>
        public ImageOrientationPatientIOD(Element e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            if (e.Tag != VrDictionary.Tags.ImageOrientationPatient)
            {
                throw new ApplicationException("Invalid element for Image Orientation Patient");
            }

            imageOrientationPatient = e;
        }

        public decimal RowX
        {
            get
            {
                // An element with no values reads as zero instead of failing; each later getter
                // applies the same rule to its own index, so ColumnX, for example, needs a VM of
                // at least 4.
                if (imageOrientationPatient.VM == 0)
                {
                    return decimal.Zero;
                }

                // NumberStyles.Any with the invariant culture accepts a sign, a period separator
                // and an exponent; a value that is not a string becomes null through the as cast,
                // and decimal.Parse then throws ArgumentNullException.
                return decimal.Parse(imageOrientationPatient.GetValue(0) as string, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo);
            }

            set
            {
                if (imageOrientationPatient.VM > 0)
                {
                    // Invariant formatting always writes a period as the separator, so 0.5 is
                    // stored as "0.5" in any locale and the invariant parse reads back the same
                    // value.
                    imageOrientationPatient.SetValue(0, value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
                else
                {
                    // Add appends at the current end, which is index 0 here because VM is 0.
                    imageOrientationPatient.Add(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
            }

        }

        public decimal RowY
        {
            get
            {
                if (imageOrientationPatient.VM < 2)
                {
                    return decimal.Zero;
                }

                return decimal.Parse(imageOrientationPatient.GetValue(1) as string, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo);

            }

            set
            {
                if (imageOrientationPatient.VM > 1)
                {
                    imageOrientationPatient.SetValue(1, value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
                else
                {
                    // Add appends at index VM, which is 1 only when RowX is already present; with
                    // VM 0 this value lands at index 0, where RowX then reads it. Filling an empty
                    // element therefore needs the setters called in order, RowX through ColumnZ.
                    imageOrientationPatient.Add(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
            }
        }

        public decimal RowZ
        {
            get
            {
                if (imageOrientationPatient.VM < 3)
                {
                    return decimal.Zero;
                }

                return decimal.Parse(imageOrientationPatient.GetValue(2) as string, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo);

            }

            set
            {
                if (imageOrientationPatient.VM > 2)
                {
                    imageOrientationPatient.SetValue(2, value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
                else
                {
                    imageOrientationPatient.Add(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
            }
        }

        public decimal ColumnX
        {
            get
            {
                if (imageOrientationPatient.VM < 4)
                {
                    return decimal.Zero;
                }

                return decimal.Parse(imageOrientationPatient.GetValue(3) as string, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo);

            }

            set
            {
                if (imageOrientationPatient.VM > 3)
                {
                    imageOrientationPatient.SetValue(3, value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
                else
                {
                    // The same append rule applies: with VM 3 the value lands at index 3, but with
                    // VM 1 it becomes index 1, where RowY reads it.
                    imageOrientationPatient.Add(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
            }
        }

        public decimal ColumnY
        {
            get
            {
                if (imageOrientationPatient.VM < 5)
                {
                    return decimal.Zero;
                }

                return decimal.Parse(imageOrientationPatient.GetValue(4) as string, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo);

            }

            set
            {
                if (imageOrientationPatient.VM > 4)
                {
                    imageOrientationPatient.SetValue(4, value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
                else
                {
                    imageOrientationPatient.Add(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
            }
        }

        public decimal ColumnZ
        {
            get
            {
                if (imageOrientationPatient.VM < 6)
                {
                    return decimal.Zero;
                }

                return decimal.Parse(imageOrientationPatient.GetValue(5) as string, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo);

            }

            set
            {
                if (imageOrientationPatient.VM > 5)
                {
                    imageOrientationPatient.SetValue(5, value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
                else
                {
                    // Once all six setters have run in order, VM is 6 and each getter finds its
                    // own value.
                    imageOrientationPatient.Add(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
            }
        }


        
    }
}
