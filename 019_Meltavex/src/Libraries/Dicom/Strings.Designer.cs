namespace Meltavex.Libraries.Dicom
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;

    /// <summary>
    /// Accessors for the library's messages and formats, read from Strings.resx.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class Strings
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Strings()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Meltavex.Libraries.Dicom.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AnnotationCoordinates0001
        {
            get
            {
                return ResourceManager.GetString("AnnotationCoordinates0001", resourceCulture);
            }
        }

        internal static string CalibrationRequiredForScale
        {
            get
            {
                return ResourceManager.GetString("CalibrationRequiredForScale", resourceCulture);
            }
        }

        internal static string DicomDataset0018
        {
            get
            {
                return ResourceManager.GetString("DicomDataset0018", resourceCulture);
            }
        }

        internal static string DicomDataset0019
        {
            get
            {
                return ResourceManager.GetString("DicomDataset0019", resourceCulture);
            }
        }

        internal static string DicomDataset0021
        {
            get
            {
                return ResourceManager.GetString("DicomDataset0021", resourceCulture);
            }
        }

        internal static string DicomDataset0027
        {
            get
            {
                return ResourceManager.GetString("DicomDataset0027", resourceCulture);
            }
        }

        internal static string DicomDataset0029
        {
            get
            {
                return ResourceManager.GetString("DicomDataset0029", resourceCulture);
            }
        }

        internal static string DicomDataset0030
        {
            get
            {
                return ResourceManager.GetString("DicomDataset0030", resourceCulture);
            }
        }

        internal static string DicomDataset0031
        {
            get
            {
                return ResourceManager.GetString("DicomDataset0031", resourceCulture);
            }
        }

        internal static string DicomEchoSCU0001
        {
            get
            {
                return ResourceManager.GetString("DicomEchoSCU0001", resourceCulture);
            }
        }

        internal static string DicomEchoSCU0002
        {
            get
            {
                return ResourceManager.GetString("DicomEchoSCU0002", resourceCulture);
            }
        }

        internal static string DicomFile0001
        {
            get
            {
                return ResourceManager.GetString("DicomFile0001", resourceCulture);
            }
        }

        internal static string DicomFile0004
        {
            get
            {
                return ResourceManager.GetString("DicomFile0004", resourceCulture);
            }
        }

        internal static string DicomFile0005
        {
            get
            {
                return ResourceManager.GetString("DicomFile0005", resourceCulture);
            }
        }

        internal static string DicomFile0006
        {
            get
            {
                return ResourceManager.GetString("DicomFile0006", resourceCulture);
            }
        }

        internal static string DicomFile0007
        {
            get
            {
                return ResourceManager.GetString("DicomFile0007", resourceCulture);
            }
        }

        internal static string DicomFile0008
        {
            get
            {
                return ResourceManager.GetString("DicomFile0008", resourceCulture);
            }
        }

        internal static string DicomFile0009
        {
            get
            {
                return ResourceManager.GetString("DicomFile0009", resourceCulture);
            }
        }

        internal static string DicomFile0010
        {
            get
            {
                return ResourceManager.GetString("DicomFile0010", resourceCulture);
            }
        }

        internal static string DicomFile0011
        {
            get
            {
                return ResourceManager.GetString("DicomFile0011", resourceCulture);
            }
        }

        internal static string DicomFile0012
        {
            get
            {
                return ResourceManager.GetString("DicomFile0012", resourceCulture);
            }
        }

        internal static string DicomFile0013
        {
            get
            {
                return ResourceManager.GetString("DicomFile0013", resourceCulture);
            }
        }

        internal static string DicomFile0014
        {
            get
            {
                return ResourceManager.GetString("DicomFile0014", resourceCulture);
            }
        }

        internal static string DicomFile0015
        {
            get
            {
                return ResourceManager.GetString("DicomFile0015", resourceCulture);
            }
        }

        internal static string DicomFile0016
        {
            get
            {
                return ResourceManager.GetString("DicomFile0016", resourceCulture);
            }
        }

        internal static string DicomFile0017
        {
            get
            {
                return ResourceManager.GetString("DicomFile0017", resourceCulture);
            }
        }

        internal static string DicomFile0018
        {
            get
            {
                return ResourceManager.GetString("DicomFile0018", resourceCulture);
            }
        }

        internal static string DicomFile0019
        {
            get
            {
                return ResourceManager.GetString("DicomFile0019", resourceCulture);
            }
        }

        internal static string DicomFile0020
        {
            get
            {
                return ResourceManager.GetString("DicomFile0020", resourceCulture);
            }
        }

        internal static string DicomFile0021
        {
            get
            {
                return ResourceManager.GetString("DicomFile0021", resourceCulture);
            }
        }

        internal static string DicomFile0022
        {
            get
            {
                return ResourceManager.GetString("DicomFile0022", resourceCulture);
            }
        }

        internal static string DicomFile0023
        {
            get
            {
                return ResourceManager.GetString("DicomFile0023", resourceCulture);
            }
        }

        internal static string DicomFile0024
        {
            get
            {
                return ResourceManager.GetString("DicomFile0024", resourceCulture);
            }
        }

        internal static string DicomFile0025
        {
            get
            {
                return ResourceManager.GetString("DicomFile0025", resourceCulture);
            }
        }

        internal static string DicomFile0026
        {
            get
            {
                return ResourceManager.GetString("DicomFile0026", resourceCulture);
            }
        }

        internal static string DicomFindMoveSCU0001
        {
            get
            {
                return ResourceManager.GetString("DicomFindMoveSCU0001", resourceCulture);
            }
        }

        internal static string DicomFindMoveSCU0002
        {
            get
            {
                return ResourceManager.GetString("DicomFindMoveSCU0002", resourceCulture);
            }
        }

        internal static string DicomFindMoveSCU0003
        {
            get
            {
                return ResourceManager.GetString("DicomFindMoveSCU0003", resourceCulture);
            }
        }

        internal static string DicomFindMoveSCU0004
        {
            get
            {
                return ResourceManager.GetString("DicomFindMoveSCU0004", resourceCulture);
            }
        }

        internal static string DicomFindMoveSCU0005
        {
            get
            {
                return ResourceManager.GetString("DicomFindMoveSCU0005", resourceCulture);
            }
        }

        internal static string DicomFindMoveSCU0006
        {
            get
            {
                return ResourceManager.GetString("DicomFindMoveSCU0006", resourceCulture);
            }
        }

        internal static string DicomFindMoveSCU0007
        {
            get
            {
                return ResourceManager.GetString("DicomFindMoveSCU0007", resourceCulture);
            }
        }

        internal static string DicomImage0003
        {
            get
            {
                return ResourceManager.GetString("DicomImage0003", resourceCulture);
            }
        }

        internal static string DicomPrintSCU0002
        {
            get
            {
                return ResourceManager.GetString("DicomPrintSCU0002", resourceCulture);
            }
        }

        internal static string DicomPrintSCU0003
        {
            get
            {
                return ResourceManager.GetString("DicomPrintSCU0003", resourceCulture);
            }
        }

        internal static string DicomPrintSCU0004
        {
            get
            {
                return ResourceManager.GetString("DicomPrintSCU0004", resourceCulture);
            }
        }

        internal static string DicomPrintSCU0005
        {
            get
            {
                return ResourceManager.GetString("DicomPrintSCU0005", resourceCulture);
            }
        }

        internal static string DicomPrintSCU0006
        {
            get
            {
                return ResourceManager.GetString("DicomPrintSCU0006", resourceCulture);
            }
        }

        internal static string DicomPrintSCU0007
        {
            get
            {
                return ResourceManager.GetString("DicomPrintSCU0007", resourceCulture);
            }
        }

        internal static string DicomPrintSCU0008
        {
            get
            {
                return ResourceManager.GetString("DicomPrintSCU0008", resourceCulture);
            }
        }

        internal static string DicomPrintSCU0011
        {
            get
            {
                return ResourceManager.GetString("DicomPrintSCU0011", resourceCulture);
            }
        }

        internal static string DicomPrintSCU0012
        {
            get
            {
                return ResourceManager.GetString("DicomPrintSCU0012", resourceCulture);
            }
        }

        internal static string DicomPrintSCU0013
        {
            get
            {
                return ResourceManager.GetString("DicomPrintSCU0013", resourceCulture);
            }
        }

        internal static string DicomStoreSCU0001
        {
            get
            {
                return ResourceManager.GetString("DicomStoreSCU0001", resourceCulture);
            }
        }

        internal static string DicomStoreSCU0002
        {
            get
            {
                return ResourceManager.GetString("DicomStoreSCU0002", resourceCulture);
            }
        }

        internal static string DicomStoreSCU0004
        {
            get
            {
                return ResourceManager.GetString("DicomStoreSCU0004", resourceCulture);
            }
        }

        internal static string DicomStoreSCU0005
        {
            get
            {
                return ResourceManager.GetString("DicomStoreSCU0005", resourceCulture);
            }
        }

        internal static string DicomStoreSCU0006
        {
            get
            {
                return ResourceManager.GetString("DicomStoreSCU0006", resourceCulture);
            }
        }

        internal static string GdiDicomImageView0001
        {
            get
            {
                return ResourceManager.GetString("GdiDicomImageView0001", resourceCulture);
            }
        }

        internal static string GdiDicomImageView0002
        {
            get
            {
                return ResourceManager.GetString("GdiDicomImageView0002", resourceCulture);
            }
        }

        internal static string GdiDicomImageView0005
        {
            get
            {
                return ResourceManager.GetString("GdiDicomImageView0005", resourceCulture);
            }
        }

        internal static string GdiDicomImageView0006
        {
            get
            {
                return ResourceManager.GetString("GdiDicomImageView0006", resourceCulture);
            }
        }

        internal static string NRServerAE0001
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0001", resourceCulture);
            }
        }

        internal static string NRServerAE0002
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0002", resourceCulture);
            }
        }

        internal static string NRServerAE0003
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0003", resourceCulture);
            }
        }

        internal static string NRServerAE0004
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0004", resourceCulture);
            }
        }

        internal static string NRServerAE0005
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0005", resourceCulture);
            }
        }

        internal static string NRServerAE0006
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0006", resourceCulture);
            }
        }

        internal static string NRServerAE0007
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0007", resourceCulture);
            }
        }

        internal static string NRServerAE0008
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0008", resourceCulture);
            }
        }

        internal static string NRServerAE0009
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0009", resourceCulture);
            }
        }

        internal static string NRServerAE0010
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0010", resourceCulture);
            }
        }

        internal static string NRServerAE0011
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0011", resourceCulture);
            }
        }

        internal static string NRServerAE0012
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0012", resourceCulture);
            }
        }

        internal static string NRServerAE0013
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0013", resourceCulture);
            }
        }

        internal static string NRServerAE0014
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0014", resourceCulture);
            }
        }

        internal static string NRServerAE0015
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0015", resourceCulture);
            }
        }

        internal static string NRServerAE0016
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0016", resourceCulture);
            }
        }

        internal static string NRServerAE0017
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0017", resourceCulture);
            }
        }

        internal static string NRServerAE0018
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0018", resourceCulture);
            }
        }

        internal static string NRServerAE0019
        {
            get
            {
                return ResourceManager.GetString("NRServerAE0019", resourceCulture);
            }
        }

        internal static string NRStoreService0001
        {
            get
            {
                return ResourceManager.GetString("NRStoreService0001", resourceCulture);
            }
        }

        internal static string QueryProcessor0003
        {
            get
            {
                return ResourceManager.GetString("QueryProcessor0003", resourceCulture);
            }
        }

        internal static string QueryProcessor0004
        {
            get
            {
                return ResourceManager.GetString("QueryProcessor0004", resourceCulture);
            }
        }

        internal static string QueryProcessorDateFormatDashes
        {
            get
            {
                return ResourceManager.GetString("QueryProcessorDateFormatDashes", resourceCulture);
            }
        }

        internal static string ScaleNotAvailableWithRegionalCalibration
        {
            get
            {
                return ResourceManager.GetString("ScaleNotAvailableWithRegionalCalibration", resourceCulture);
            }
        }
    }
}
