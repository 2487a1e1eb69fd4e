#region Using

using System;
using System.Collections.Generic;

#endregion

namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// This class contains the known abstract syntaxes (SOP classes), and the private ones met so
    /// far.
    /// </summary>
    public sealed class WellKnownASNs
    {
        #region " Static Variable"

        /// <summary>
        /// private dictionary used to help look up abstract syntaxes.
        /// </summary>
        private static Dictionary<string, AbstractSyntax> sm_asnDictionary = new Dictionary<string, AbstractSyntax>();

        /// <summary>
        /// the storage SOP classes, in the order they are registered.
        /// </summary>
        private static List<AbstractSyntax> sm_storageAsns = new List<AbstractSyntax>();

        #endregion

        #region " Properties "

        /// <summary>
        /// Computed Radiography Image Storage
        /// </summary>
        public static readonly AbstractSyntax ComputedRadiographyImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.1",
                                                                                            "Computed Radiography Image Storage");

        /// <summary>
        /// Digital Mammography X-Ray Image Storage - For Processing
        /// </summary>
        public static readonly AbstractSyntax DigitalMammographyXRayImageStorageProcessing = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.1.2.1",
                                                                                            "Digital Mammography X-Ray Image Storage - For Processing");

        /// <summary>
        /// CT Image Storage
        /// </summary>
        public static readonly AbstractSyntax CTImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.2",
                                                                                            "CT Image Storage");

        /// <summary>
        /// Ultrasound Multi-frame Image Storage (Retired)
        /// </summary>
        public static readonly AbstractSyntax UltrasoundMultiframeImageStorageRETIRED = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.3",
                                                                                            "Ultrasound Multi-frame Image Storage (Retired)");

        /// <summary>
        /// Ultrasound Multi-frame Image Storage
        /// </summary>
        public static readonly AbstractSyntax UltrasoundMultiframeImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.3.1",
                                                                                            "Ultrasound Multi-frame Image Storage");

        /// <summary>
        /// MR Image Storage
        /// </summary>
        public static readonly AbstractSyntax MRImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.4",
                                                                                            "MR Image Storage");

        /// <summary>
        /// Ultrasound Image Storage
        /// </summary>
        public static readonly AbstractSyntax UltrasoundImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.6.1",
                                                                                            "Ultrasound Image Storage");

        /// <summary>
        /// Secondary Capture Image Storage
        /// </summary>
        public static readonly AbstractSyntax SecondaryCaptureImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.7",
                                                                                            "Secondary Capture Image Storage");

        /// <summary>
        /// Multi-frame Single Bit Secondary Capture Image Storage
        /// </summary>
        public static readonly AbstractSyntax MultiFrameSingleBitSecondaryCaptureImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.7.1",
                                                                                            "Multi-frame Single Bit Secondary Capture Image Storage");

        /// <summary>
        /// Multi-frame Grayscale Byte Secondary Capture Image Storage
        /// </summary>
        public static readonly AbstractSyntax MultiFrameGrayscaleByteSecondaryCaptureImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.7.2",
                                                                                            "Multi-frame Grayscale Byte Secondary Capture Image Storage");

        /// <summary>
        /// Multi-frame Grayscale Word Secondary Capture Image Storage
        /// </summary>
        public static readonly AbstractSyntax MultiFrameGrayscaleWordSecondaryCaptureImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.7.3",
                                                                                            "Multi-frame Grayscale Word Secondary Capture Image Storage");

        /// <summary>
        /// Multi-frame True Color Secondary Capture Image Storage
        /// </summary>
        public static readonly AbstractSyntax MultiFrameTrueColorSecondaryCaptureImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.7.4",
                                                                                            "Multi-frame True Color Secondary Capture Image Storage");

        /// <summary>
        /// Grayscale Softcopy Presentation State Storage
        /// </summary>
        public static readonly AbstractSyntax GrayscaleSoftcopyPresentationStateStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.11.1",
                                                                                            "Grayscale Softcopy Presentation State Storage");

        /// <summary>
        /// Color Softcopy Presentation State Storage
        /// </summary>
        public static readonly AbstractSyntax ColorSoftcopyPresentationStateStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.11.2",
                                                                                            "Color Softcopy Presentation State Storage");

        /// <summary>
        /// Pseudo-Color Softcopy Presentation State Storage
        /// </summary>
        public static readonly AbstractSyntax PseudoColorSoftcopyPresentationStateStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.11.3",
                                                                                            "Pseudo-Color Softcopy Presentation State Storage");

        /// <summary>
        /// Breast Tomosynthesis Image Storage
        /// </summary>
        public static readonly AbstractSyntax BreastTomosynthesisImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.13.1.3",
                                                                                            "Breast Tomosynthesis Image Storage");

        /// <summary>
        /// VL Multi-frame Image Storage (Retired)
        /// </summary>
        public static readonly AbstractSyntax VLMultiframeImageStorageRETIRED = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.77.2",
                                                                                            "VL Multi-frame Image Storage (Retired)");

        /// <summary>
        /// Mammography CAD SR
        /// </summary>
        public static readonly AbstractSyntax MammographyCADStructuredReport = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.88.50",
                                                                                            "Mammography CAD SR");

        /// <summary>
        /// Key Object Selection Document
        /// </summary>
        public static readonly AbstractSyntax KeyObjectSelectionDocument = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.88.59",
                                                                                            "Key Object Selection Document");

        /// <summary>
        /// Basic Film Session SOP Class
        /// </summary>
        public static readonly AbstractSyntax BasicFilmSessionSOPClass = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.1.1",
                                                                                            "Basic Film Session SOP Class");

        /// <summary>
        /// Basic Grayscale Print Management Meta SOP Class
        /// </summary>
        public static readonly AbstractSyntax BasicGrayscalePrintManagementMetaSOPClass = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.1.9",
                                                                                            "Basic Grayscale Print Management Meta SOP Class");

        /// <summary>
        /// Basic Color Print Management Meta SOP Class
        /// </summary>
        public static readonly AbstractSyntax BasicColorPrintManagementMetaSOPClass = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.1.18",
                                                                                            "Basic Color Print Management Meta SOP Class");

        /// <summary>
        /// Stored Print Storage SOP Class (Retired)
        /// </summary>
        public static readonly AbstractSyntax StoredPrintStorageRETIRED = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.1.27",
                                                                                            "Stored Print Storage SOP Class (Retired)");

        /// <summary>
        /// Hardcopy Grayscale Image Storage SOP Class (Retired)
        /// </summary>
        public static readonly AbstractSyntax HardcopyGrayscaleImageStorageRETIRED = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.1.29",
                                                                                            "Hardcopy Grayscale Image Storage SOP Class (Retired)");

        /// <summary>
        /// Hardcopy Color Image Storage SOP Class (Retired)
        /// </summary>
        public static readonly AbstractSyntax HardcopyColorImageStorageRETIRED = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.1.30",
                                                                                            "Hardcopy Color Image Storage SOP Class (Retired)");

        /// <summary>
        /// Pull Print Request SOP Class (Retired)
        /// </summary>
        public static readonly AbstractSyntax PullPrintRequestSOPClass = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.1.31",
                                                                                            "Pull Print Request SOP Class (Retired)");

        #endregion

        #region " Other storage classes "

        /// <summary>
        /// Digital X-Ray Image Storage - For Presentation
        /// </summary>
        private static readonly AbstractSyntax DigitalXRayImageStoragePresentation = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.1.1",
                                                                                            "Digital X-Ray Image Storage - For Presentation");

        /// <summary>
        /// Digital X-Ray Image Storage - For Processing
        /// </summary>
        private static readonly AbstractSyntax DigitalXRayImageStorageProcessing = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.1.1.1",
                                                                                            "Digital X-Ray Image Storage - For Processing");

        /// <summary>
        /// Digital Mammography X-Ray Image Storage - For Presentation
        /// </summary>
        private static readonly AbstractSyntax DigitalMammographyXRayImageStoragePresentation = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.1.2",
                                                                                            "Digital Mammography X-Ray Image Storage - For Presentation");

        /// <summary>
        /// Enhanced CT Image Storage
        /// </summary>
        private static readonly AbstractSyntax EnhancedCTImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.2.1",
                                                                                            "Enhanced CT Image Storage");

        /// <summary>
        /// Enhanced MR Image Storage
        /// </summary>
        private static readonly AbstractSyntax EnhancedMRImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.4.1",
                                                                                            "Enhanced MR Image Storage");

        /// <summary>
        /// X-Ray Angiographic Image Storage
        /// </summary>
        private static readonly AbstractSyntax XRayAngiographicImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.12.1",
                                                                                            "X-Ray Angiographic Image Storage");

        /// <summary>
        /// X-Ray Radiofluoroscopic Image Storage
        /// </summary>
        private static readonly AbstractSyntax XRayRadiofluoroscopicImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.12.2",
                                                                                            "X-Ray Radiofluoroscopic Image Storage");

        /// <summary>
        /// Nuclear Medicine Image Storage
        /// </summary>
        private static readonly AbstractSyntax NuclearMedicineImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.20",
                                                                                            "Nuclear Medicine Image Storage");

        /// <summary>
        /// VL Photographic Image Storage
        /// </summary>
        private static readonly AbstractSyntax VLPhotographicImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.77.1.4",
                                                                                            "VL Photographic Image Storage");

        /// <summary>
        /// Basic Text SR
        /// </summary>
        private static readonly AbstractSyntax BasicTextSR = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.88.11",
                                                                                            "Basic Text SR");

        /// <summary>
        /// Enhanced SR
        /// </summary>
        private static readonly AbstractSyntax EnhancedSR = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.88.22",
                                                                                            "Enhanced SR");

        /// <summary>
        /// Comprehensive SR
        /// </summary>
        private static readonly AbstractSyntax ComprehensiveSR = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.88.33",
                                                                                            "Comprehensive SR");

        /// <summary>
        /// Encapsulated PDF Storage
        /// </summary>
        private static readonly AbstractSyntax EncapsulatedPDFStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.104.1",
                                                                                            "Encapsulated PDF Storage");

        /// <summary>
        /// Positron Emission Tomography Image Storage
        /// </summary>
        private static readonly AbstractSyntax PositronEmissionTomographyImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.128",
                                                                                            "Positron Emission Tomography Image Storage");

        /// <summary>
        /// RT Image Storage
        /// </summary>
        private static readonly AbstractSyntax RTImageStorage = new AbstractSyntax(
                                                                                            "1.2.840.10008.5.1.4.1.1.481.1",
                                                                                            "RT Image Storage");

        #endregion

        #region " Initialize "

        /// <summary>
        /// Static field initializers run in textual order before this body, so the collections and
        /// every readonly syntax already exist when they are registered here.
        /// </summary>
        static WellKnownASNs()
        {
            AddStorage(ComputedRadiographyImageStorage);
            AddStorage(DigitalMammographyXRayImageStorageProcessing);
            AddStorage(CTImageStorage);
            AddStorage(UltrasoundMultiframeImageStorageRETIRED);
            AddStorage(UltrasoundMultiframeImageStorage);
            AddStorage(MRImageStorage);
            AddStorage(UltrasoundImageStorage);
            AddStorage(SecondaryCaptureImageStorage);
            AddStorage(MultiFrameSingleBitSecondaryCaptureImageStorage);
            AddStorage(MultiFrameGrayscaleByteSecondaryCaptureImageStorage);
            AddStorage(MultiFrameGrayscaleWordSecondaryCaptureImageStorage);
            AddStorage(MultiFrameTrueColorSecondaryCaptureImageStorage);
            AddStorage(GrayscaleSoftcopyPresentationStateStorage);
            AddStorage(ColorSoftcopyPresentationStateStorage);
            AddStorage(PseudoColorSoftcopyPresentationStateStorage);
            AddStorage(BreastTomosynthesisImageStorage);
            AddStorage(VLMultiframeImageStorageRETIRED);
            AddStorage(MammographyCADStructuredReport);
            AddStorage(KeyObjectSelectionDocument);
            Add(BasicFilmSessionSOPClass);
            Add(BasicGrayscalePrintManagementMetaSOPClass);
            Add(BasicColorPrintManagementMetaSOPClass);
            AddStorage(StoredPrintStorageRETIRED);
            AddStorage(HardcopyGrayscaleImageStorageRETIRED);
            AddStorage(HardcopyColorImageStorageRETIRED);
            Add(PullPrintRequestSOPClass);
            AddStorage(DigitalXRayImageStoragePresentation);
            AddStorage(DigitalXRayImageStorageProcessing);
            AddStorage(DigitalMammographyXRayImageStoragePresentation);
            AddStorage(EnhancedCTImageStorage);
            AddStorage(EnhancedMRImageStorage);
            AddStorage(XRayAngiographicImageStorage);
            AddStorage(XRayRadiofluoroscopicImageStorage);
            AddStorage(NuclearMedicineImageStorage);
            AddStorage(VLPhotographicImageStorage);
            AddStorage(BasicTextSR);
            AddStorage(EnhancedSR);
            AddStorage(ComprehensiveSR);
            AddStorage(EncapsulatedPDFStorage);
            AddStorage(PositronEmissionTomographyImageStorage);
            AddStorage(RTImageStorage);
        }

        private static void Add(AbstractSyntax asn)
        {
            sm_asnDictionary.Add((string)asn, asn);
        }

        private static void AddStorage(AbstractSyntax asn)
        {
            Add(asn);
            sm_storageAsns.Add(asn);
        }
        #endregion

        #region " Interfaces "

        /// <summary>
        /// The known storage SOP classes.
        /// </summary>
        public static IEnumerable<AbstractSyntax> AllStorageASNs
        {
            get { return sm_storageAsns.AsReadOnly(); }
        }

        /// <summary>
        /// Checks to see if the specified asn exists in the WellKnownASNs list
        /// </summary>
        /// <param name="asn">Abstract Syntax to look for</param>
        /// <returns>bool</returns>
        public static bool Exists(string asn)
        {
            lock (sm_asnDictionary)
            {
                return (sm_asnDictionary.ContainsKey(asn.Trim()));
            }
        }

        /// <summary>
        /// Returns a known abstract syntax
        /// </summary>
        /// <param name="asn">the abstract syntax to return</param>
        /// <returns>AbstractSyntax</returns>
        public static AbstractSyntax Get(string asn)
        {
            lock (sm_asnDictionary)
            {
                return (sm_asnDictionary[asn.Trim()]);
            }
        }

        /// <summary>
        /// Returns the known abstract syntax for the UID; an unknown (private) UID gets a new
        /// abstract syntax named after the UID itself, which is kept for later look-ups.
        /// </summary>
        /// <param name="asn">the abstract syntax UID</param>
        /// <returns>AbstractSyntax</returns>
        public static AbstractSyntax GetOrCreatePrivateASN(string asn)
        {
            string key = asn.Trim();
            lock (sm_asnDictionary)
            {
                AbstractSyntax result;
                if (!sm_asnDictionary.TryGetValue(key, out result))
                {
                    result = new AbstractSyntax(key, key);
                    sm_asnDictionary.Add(key, result);
                }
                return result;
            }
        }
        #endregion
    }
}
