/*
 * Works out which anatomical plane a DICOM image lies in, and finds a hanging-protocol selector
 * attribute inside a file's dataset. GetImagePlane reduces the image orientation to a pair of
 * two-letter axis codes, one for rows and one for columns. It takes them from Patient Orientation
 * if present, and otherwise from the Image Orientation Patient direction cosines. It then maps
 * that pair to a plane value. GetSelectorAttributeElement first follows the selector's chain of
 * sequence tags and 1-based item numbers into nested items, then reads the attribute there. All
 * state is local to each call except the shared PlaneThreshold.
 */
using System;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.Documents;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Pacs.HangingProtocol {
    internal static class DicomFileExtensions {
        /// <summary>
        /// A direction-cosine component counts as lying along an axis only when its absolute value
        /// exceeds this. For example, a row cosine of (0.95, 0.2, 0.1) becomes "RL", while (0.7,
        /// 0.7, 0) matches no axis.
        /// </summary>
        private static decimal PlaneThreshold = 0.9m;
        /// <summary>
        /// Holds axis codes such as "RL", "AP" or "HF". An empty string means that direction could
        /// not be determined.
        /// </summary>
        private class RowColumnDirection {
            public string RowDirection = string.Empty;
            public string ColumnDirection = string.Empty;
        }

        /// <summary>
        /// Returns Unknown when neither orientation source yields a direction pair. Patient
        /// Orientation wins when it gives one, and Image Orientation Patient is only a fallback.
        /// </summary>
        public static ImagePlane GetImagePlane(this DicomFile lhs) {
            RowColumnDirection rcd = null;
            ImagePlane plane = ImagePlane.Unknown;
            // Get the IODs for the image plane and general image which can be used to determine the image
            // orientation.
            GeneralImageModuleIOD generalImageIod = new GeneralImageModuleIOD(lhs.DataSet);
            ImagePlaneModuleIOD imagePlaneIod = new ImagePlaneModuleIOD(lhs.DataSet);
            if (generalImageIod.HasPatientOrientation) {
                // The first option for determining the image orientation is through the Patient Orientation.
                // Numerical Values are based off (Table C.7.6.1-10) from DICOM PS3.3 2013 (http://dicom.nema.org/medical/dicom/2013/output/chtml/part03/sect_C.7.6.html#sect_C.7.6.1.1.2)
                rcd = GetRowColumnDirectionFromPatientOrientation(generalImageIod.PatientOrientation);
            }
            // Reached only when Patient Orientation is absent or has fewer than two values. VM > 5
            // requires all six cosines, three for the row and three for the column, before any of
            // them is read.
            if (rcd == null && imagePlaneIod.HasImageOrientationPatient &&
                                imagePlaneIod.BaseElementList.Get(VrDictionary.Tags.ImageOrientationPatient).VM > 5) {
                // If the Patient Orientation is not available or the Image Orientation is invalid, we use the 
                // Image Orientation Patient.  Numerical Value is based off (Table C.7.6.2-1) from DICOM PS3.3 2013
                // (http://dicom.nema.org/dicom/2013/output/chtml/part03/sect_C.7.6.2.html#sect_C.7.6.2.1.1)
                rcd = GetRowColumnDirectionFromImageOrientationPatient(imagePlaneIod.ImageOrientationPatient);
            }
            // Once directions come from Image Orientation Patient, the result is never null, so an
            // unmatched cosine leads to Oblique rather than Unknown.
            if (rcd != null) {
                // Based on the valid row and direction orientations, we can find the image orientation
                // using the values in Table C.7.6.1-2 of the DICOM spec.
                plane = GetImagePlane(rcd);
            }
            return plane;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null selector. Returns null when the sequence path
        /// cannot be followed; otherwise it returns whatever Get yields for the attribute tag.
        /// </summary>
        public static Element GetSelectorAttributeElement(this DicomFile lhs, SelectorAttribute sa) {
            if(sa == null) {
                throw new ArgumentNullException("sa");
            }
            ElementList el = null;
            // An empty pointer list means the attribute is read from the top-level dataset.
            if (sa.SelectorSequencePointer.Count > 0) {
                el = GetSequenceItemElementList(sa, lhs);
            } else {
                el = lhs.DataSet;
            }
            Element ret = null;
            if(el != null) {
                ret = el.Get(sa.Attribute);
            }
            return ret;
        }
        #region helper methods

        #region direction helper methods

        /// <summary>
        /// Needs at least two values, the row direction and then the column direction. With fewer
        /// it returns null so the caller falls back to Image Orientation Patient. A single letter
        /// is widened to a two-letter pair, for example "R" to "RL" or "H" to "HF". Multi-letter or
        /// unrecognised values are kept trimmed but otherwise unchanged, and if they match no pair
        /// in the plane table the result stays Unknown.
        /// </summary>
        private static RowColumnDirection GetRowColumnDirectionFromPatientOrientation(PatientOrientationIOD iod) {
            RowColumnDirection rcd = null;
            if(iod.BaseElement.VM > 1) {
                rcd = new RowColumnDirection { RowDirection = iod.RowsDirection.Trim(), ColumnDirection = iod.ColumnsDirection.Trim() };
                if(rcd.RowDirection.Length == 1) {
                    switch(rcd.RowDirection) {
                    case "R":
                        rcd.RowDirection = "RL";
                        break;
                    case "L":
                        rcd.RowDirection = "LR";
                        break;
                    case "A":
                        rcd.RowDirection = "AP";
                        break;
                    case "P":
                        rcd.RowDirection = "PA";
                        break;
                    case "H":
                        rcd.RowDirection = "HF";
                        break;
                    case "F":
                        rcd.RowDirection = "FH";
                        break;
                    default:
                        break;
                    }
                }
                if(rcd.ColumnDirection.Length == 1) {
                    switch(rcd.ColumnDirection) {
                    case "R":
                        rcd.ColumnDirection = "RL";
                        break;
                    case "L":
                        rcd.ColumnDirection = "LR";
                        break;
                    case "A":
                        rcd.ColumnDirection = "AP";
                        break;
                    case "P":
                        rcd.ColumnDirection = "PA";
                        break;
                    case "H":
                        rcd.ColumnDirection = "HF";
                        break;
                    case "F":
                        rcd.ColumnDirection = "FH";
                        break;
                    default:
                        break;
                    }
                }
            }
            return rcd;
        }

        /// <summary>
        /// Tests X, then Y, then Z, and the first component above the threshold wins. Abs ignores
        /// the sign, so a cosine of -0.98 on X still gives "RL". When no component passes, the code
        /// stays empty, which GetImagePlane reports as Oblique.
        /// </summary>
        private static RowColumnDirection GetRowColumnDirectionFromImageOrientationPatient(ImageOrientationPatientIOD iod) {
            RowColumnDirection rcd = new RowColumnDirection();
            if(Math.Abs(iod.RowX) > PlaneThreshold) {
                rcd.RowDirection = "RL";
            } else if(Math.Abs(iod.RowY) > PlaneThreshold) {
                rcd.RowDirection = "AP";
            } else if(Math.Abs(iod.RowZ) > PlaneThreshold){
                rcd.RowDirection = "HF";
            }
            if(Math.Abs(iod.ColumnX) > PlaneThreshold) {
                rcd.ColumnDirection = "RL";
            } else if(Math.Abs(iod.ColumnY) > PlaneThreshold) {
                rcd.ColumnDirection = "AP";
            } else if(Math.Abs(iod.ColumnZ) > PlaneThreshold) {
                rcd.ColumnDirection = "HF";
            }
            return rcd;
        }

        /// <summary>
        /// Either direction empty gives Oblique. Swapping row and column gives the same plane, so
        /// "RL"/"AP" and "AP"/"RL" are both Transverse. Any other non-empty pair, such as
        /// "RL"/"RL", stays Unknown.
        /// </summary>
        private static ImagePlane GetImagePlane(RowColumnDirection direction) {
            ImagePlane plane = ImagePlane.Unknown;
            if (String.IsNullOrEmpty(direction.RowDirection) || String.IsNullOrEmpty(direction.ColumnDirection)) {
                plane = ImagePlane.Oblique;
            } else if (String.Equals("RL", direction.RowDirection) && String.Equals("AP", direction.ColumnDirection)) {
                plane = ImagePlane.Transverse;
            } else if (String.Equals("RL", direction.RowDirection) && String.Equals("HF", direction.ColumnDirection)) {
                plane = ImagePlane.Coronal;
            } else if (String.Equals("AP", direction.RowDirection) && String.Equals("RL", direction.ColumnDirection)) {
                plane = ImagePlane.Transverse;
            } else if (String.Equals("AP", direction.RowDirection) && String.Equals("HF", direction.ColumnDirection)) {
                plane = ImagePlane.Sagittal;
            } else if (String.Equals("HF", direction.RowDirection) && String.Equals("RL", direction.ColumnDirection)) {
                plane = ImagePlane.Coronal;
            } else if (String.Equals("HF", direction.RowDirection) && String.Equals("AP", direction.ColumnDirection)) {
                plane = ImagePlane.Sagittal;
            }
            return plane;
        }

        #endregion

        #region attribute value helper methods

        /// <summary>
        /// Walks down one level per pointer. At level i it looks up the sequence tag in the current
        /// dataset and steps into item SelectorSequencePointerItems[i], counted from 1. For
        /// example, pointers [A, B] with items [2, 1] lead to the first item of B inside the second
        /// item of A. The items list is indexed in step with the pointers, so it must be at least
        /// as long.
        /// </summary>
        private static ElementList GetSequenceItemElementList(SelectorAttribute sa, DicomFile df) {
                Element el = null;
                ElementList dataset = df.DataSet;
                for (int i = 0; i < sa.SelectorSequencePointer.Count; i++) {
                    el = dataset.Get(sa.SelectorSequencePointer[i]);
                    // A missing sequence element at any level abandons the whole path and returns
                    // null.
                    if (el == null) {
                        dataset = null;
                        break;
                    }
                    // Item numbers are 1-based, hence the -1 below. A number larger than the item
                    // count gives null instead of an out-of-range read.
                    if (sa.SelectorSequencePointerItems[i] <= el.SequenceItemCount) {
                        dataset = el.GetSequenceItem((int)sa.SelectorSequencePointerItems[i] - 1);
                    } else {
                        dataset = null;
                        break;
                    }
                }
                return dataset;
        }
        #endregion
        #endregion
    }
}
