namespace Meltavex.Applications.PacsViewer {
    public partial class Strings {
        
        public static string R_DeviceControl0001 {
            get {
                return ResourceManager.GetString("R_DeviceControl0001", resourceCulture);
            }
        }
        
        public static string R_DeviceControl0002 {
            get {
                return ResourceManager.GetString("R_DeviceControl0002", resourceCulture);
            }
        }
        
        public static string R_DeviceControl0003 {
            get {
                return ResourceManager.GetString("R_DeviceControl0003", resourceCulture);
            }
        }
        
        public static string R_DeviceControl0004 {
            get {
                return ResourceManager.GetString("R_DeviceControl0004", resourceCulture);
            }
        }
        
        public static string R_DicomImageDocument0001 {
            get {
                return ResourceManager.GetString("R_DicomImageDocument0001", resourceCulture);
            }
        }
        
        public static string R_DicomImageDocument0002 {
            get {
                return ResourceManager.GetString("R_DicomImageDocument0002", resourceCulture);
            }
        }
        
        public static string R_DicomImageLabel0006 {
            get {
                return ResourceManager.GetString("R_DicomImageLabel0006", resourceCulture);
            }
        }
        
        public static string R_DicomPrinterOptionsControl0001 {
            get {
                return ResourceManager.GetString("R_DicomPrinterOptionsControl0001", resourceCulture);
            }
        }
        
        public static string R_DicomPrintOptionsControl0003 {
            get {
                return ResourceManager.GetString("R_DicomPrintOptionsControl0003", resourceCulture);
            }
        }
        
        public static string R_DicomViewer0001 {
            get {
                return ResourceManager.GetString("R_DicomViewer0001", resourceCulture);
            }
        }
        
        public static string R_DicomViewer0002 {
            get {
                return ResourceManager.GetString("R_DicomViewer0002", resourceCulture);
            }
        }
        
        public static string R_DicomViewer0003 {
            get {
                return ResourceManager.GetString("R_DicomViewer0003", resourceCulture);
            }
        }
        
        public static string R_DicomViewer0004 {
            get {
                return ResourceManager.GetString("R_DicomViewer0004", resourceCulture);
            }
        }
        
        public static string R_DicomViewer0005 {
            get {
                return ResourceManager.GetString("R_DicomViewer0005", resourceCulture);
            }
        }
        
        public static string R_DicomViewer0006 {
            get {
                return ResourceManager.GetString("R_DicomViewer0006", resourceCulture);
            }
        }
        
        public static string R_DicomViewer0007 {
            get {
                return ResourceManager.GetString("R_DicomViewer0007", resourceCulture);
            }
        }
        
        public static string R_DicomViewer0008 {
            get {
                return ResourceManager.GetString("R_DicomViewer0008", resourceCulture);
            }
        }
        
        public static string R_DicomViewer0009 {
            get {
                return ResourceManager.GetString("R_DicomViewer0009", resourceCulture);
            }
        }
        
        public static string R_DictationProviders0001 {
            get {
                return ResourceManager.GetString("R_DictationProviders0001", resourceCulture);
            }
        }
        
        public static string R_DictationProviders0002 {
            get {
                return ResourceManager.GetString("R_DictationProviders0002", resourceCulture);
            }
        }
        
        public static string R_DictationProviders0003 {
            get {
                return ResourceManager.GetString("R_DictationProviders0003", resourceCulture);
            }
        }
        
        public static string R_DictationProviders0004 {
            get {
                return ResourceManager.GetString("R_DictationProviders0004", resourceCulture);
            }
        }
        
        public static string R_DIRECTX {
            get {
                return ResourceManager.GetString("R_DIRECTX", resourceCulture);
            }
        }
        
        public static string R_DirectXImageControl0001 {
            get {
                return ResourceManager.GetString("R_DirectXImageControl0001", resourceCulture);
            }
        }
        
        public static string R_DirectXImageControl0002 {
            get {
                return ResourceManager.GetString("R_DirectXImageControl0002", resourceCulture);
            }
        }
        
        public static string R_DirectXImageControl0003 {
            get {
                return ResourceManager.GetString("R_DirectXImageControl0003", resourceCulture);
            }
        }
        
        public static string R_DirectXImageControl0004 {
            get {
                return ResourceManager.GetString("R_DirectXImageControl0004", resourceCulture);
            }
        }
        
        public static string R_DirectXImageControl0005 {
            get {
                return ResourceManager.GetString("R_DirectXImageControl0005", resourceCulture);
            }
        }
        
        public static string R_DirectXImageControl0006 {
            get {
                return ResourceManager.GetString("R_DirectXImageControl0006", resourceCulture);
            }
        }
        
        public static string R_DirectXImageControl0007 {
            get {
                return ResourceManager.GetString("R_DirectXImageControl0007", resourceCulture);
            }
        }
        
        public static string R_DirectXImageControl0008 {
            get {
                return ResourceManager.GetString("R_DirectXImageControl0008", resourceCulture);
            }
        }
        
        public static string R_DirectXRenderer0001 {
            get {
                return ResourceManager.GetString("R_DirectXRenderer0001", resourceCulture);
            }
        }
        
        public static string R_DisplaySet0001 {
            get {
                return ResourceManager.GetString("R_DisplaySet0001", resourceCulture);
            }
        }
        
        public static string R_DisplaySet0002 {
            get {
                return ResourceManager.GetString("R_DisplaySet0002", resourceCulture);
            }
        }
        
        public static string R_DisplaySetDocument0001 {
            get {
                return ResourceManager.GetString("R_DisplaySetDocument0001", resourceCulture);
            }
        }
        
        public static string R_DisplaySetDocument0002 {
            get {
                return ResourceManager.GetString("R_DisplaySetDocument0002", resourceCulture);
            }
        }
        
        public static string R_DisplaySetDocumentView0001 {
            get {
                return ResourceManager.GetString("R_DisplaySetDocumentView0001", resourceCulture);
            }
        }
        
        public static string R_DisplaySetSelectorDialog0001 {
            get {
                return ResourceManager.GetString("R_DisplaySetSelectorDialog0001", resourceCulture);
            }
        }
        
        public static string R_DisplaySetSelectorDialog0002 {
            get {
                return ResourceManager.GetString("R_DisplaySetSelectorDialog0002", resourceCulture);
            }
        }
        
        public static string R_DisplaySetSelectorDialog0003 {
            get {
                return ResourceManager.GetString("R_DisplaySetSelectorDialog0003", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0001 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0001", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0002 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0002", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0003 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0003", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0004 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0004", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0005 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0005", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0006 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0006", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0007 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0007", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0008 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0008", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0009 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0009", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0010 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0010", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0011 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0011", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0012 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0012", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0013 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0013", resourceCulture);
            }
        }
        
        public static string R_DocumentDisplayManager0014 {
            get {
                return ResourceManager.GetString("R_DocumentDisplayManager0014", resourceCulture);
            }
        }
        
        public static string R_EditAutoWinLevelParamDialog0004 {
            get {
                return ResourceManager.GetString("R_EditAutoWinLevelParamDialog0004", resourceCulture);
            }
        }
        
        public static string R_FavoriteViewsControl0005 {
            get {
                return ResourceManager.GetString("R_FavoriteViewsControl0005", resourceCulture);
            }
        }
        
        public static string R_FavoriteViewsControl0006 {
            get {
                return ResourceManager.GetString("R_FavoriteViewsControl0006", resourceCulture);
            }
        }
        
        public static string R_FavoriteViewsControl0007 {
            get {
                return ResourceManager.GetString("R_FavoriteViewsControl0007", resourceCulture);
            }
        }
        
        public static string R_FavoriteViewsControl0008 {
            get {
                return ResourceManager.GetString("R_FavoriteViewsControl0008", resourceCulture);
            }
        }
        
        public static string R_FavoriteViewsControl0009 {
            get {
                return ResourceManager.GetString("R_FavoriteViewsControl0009", resourceCulture);
            }
        }
        
        public static string R_FavoriteViewsControl0010 {
            get {
                return ResourceManager.GetString("R_FavoriteViewsControl0010", resourceCulture);
            }
        }
        
        public static string R_FavoriteViewsControl0011 {
            get {
                return ResourceManager.GetString("R_FavoriteViewsControl0011", resourceCulture);
            }
        }
        
        public static string R_Filter0001 {
            get {
                return ResourceManager.GetString("R_Filter0001", resourceCulture);
            }
        }
        
        public static string R_FilterControl0004 {
            get {
                return ResourceManager.GetString("R_FilterControl0004", resourceCulture);
            }
        }
        
        public static string R_FilterControl0005 {
            get {
                return ResourceManager.GetString("R_FilterControl0005", resourceCulture);
            }
        }
        
        public static string R_FilterControl0015 {
            get {
                return ResourceManager.GetString("R_FilterControl0015", resourceCulture);
            }
        }
        
        public static string R_FilterControl0016 {
            get {
                return ResourceManager.GetString("R_FilterControl0016", resourceCulture);
            }
        }
        
        public static string R_FilterControl0017 {
            get {
                return ResourceManager.GetString("R_FilterControl0017", resourceCulture);
            }
        }
        
        public static string R_FilterControl0018 {
            get {
                return ResourceManager.GetString("R_FilterControl0018", resourceCulture);
            }
        }
        
        public static string R_FilterControl0019 {
            get {
                return ResourceManager.GetString("R_FilterControl0019", resourceCulture);
            }
        }
        
        public static string R_FilterControl0022 {
            get {
                return ResourceManager.GetString("R_FilterControl0022", resourceCulture);
            }
        }
        
        public static string R_FilterSearchControl0001 {
            get {
                return ResourceManager.GetString("R_FilterSearchControl0001", resourceCulture);
            }
        }
        
        public static string R_FilterSearchControl0002 {
            get {
                return ResourceManager.GetString("R_FilterSearchControl0002", resourceCulture);
            }
        }
        
        public static string R_FilterSetEditControl0001 {
            get {
                return ResourceManager.GetString("R_FilterSetEditControl0001", resourceCulture);
            }
        }
        
        public static string R_FilterSetEditControl0002 {
            get {
                return ResourceManager.GetString("R_FilterSetEditControl0002", resourceCulture);
            }
        }
        
        public static string R_FilterSetEditControl0003 {
            get {
                return ResourceManager.GetString("R_FilterSetEditControl0003", resourceCulture);
            }
        }
        
        public static string R_FloatingSeriesForm0001 {
            get {
                return ResourceManager.GetString("R_FloatingSeriesForm0001", resourceCulture);
            }
        }
        
        public static string R_FormatChooserDialog0002 {
            get {
                return ResourceManager.GetString("R_FormatChooserDialog0002", resourceCulture);
            }
        }
        
        public static string R_FormatChooserDialog0003 {
            get {
                return ResourceManager.GetString("R_FormatChooserDialog0003", resourceCulture);
            }
        }
        
        public static string R_FormatChooserDialog0004 {
            get {
                return ResourceManager.GetString("R_FormatChooserDialog0004", resourceCulture);
            }
        }
        
        public static string R_GDIPLUS {
            get {
                return ResourceManager.GetString("R_GDIPLUS", resourceCulture);
            }
        }
        
        public static string R_GeneralPreferences0001 {
            get {
                return ResourceManager.GetString("R_GeneralPreferences0001", resourceCulture);
            }
        }
        
        public static string R_HangingProtocol0001 {
            get {
                return ResourceManager.GetString("R_HangingProtocol0001", resourceCulture);
            }
        }
        
        public static string R_HangingProtocol0002 {
            get {
                return ResourceManager.GetString("R_HangingProtocol0002", resourceCulture);
            }
        }
        
        public static string R_HangingProtocol0003 {
            get {
                return ResourceManager.GetString("R_HangingProtocol0003", resourceCulture);
            }
        }
        
        public static string R_HangingProtocol0004 {
            get {
                return ResourceManager.GetString("R_HangingProtocol0004", resourceCulture);
            }
        }
        
        public static string R_HangingProtocol0005 {
            get {
                return ResourceManager.GetString("R_HangingProtocol0005", resourceCulture);
            }
        }
        
        public static string R_HangingProtocol0006 {
            get {
                return ResourceManager.GetString("R_HangingProtocol0006", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolDisplay0001 {
            get {
                return ResourceManager.GetString("R_HangingProtocolDisplay0001", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolDisplay0002 {
            get {
                return ResourceManager.GetString("R_HangingProtocolDisplay0002", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolEnvironment0001 {
            get {
                return ResourceManager.GetString("R_HangingProtocolEnvironment0001", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolManager0001 {
            get {
                return ResourceManager.GetString("R_HangingProtocolManager0001", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolManager0002 {
            get {
                return ResourceManager.GetString("R_HangingProtocolManager0002", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolManager0003 {
            get {
                return ResourceManager.GetString("R_HangingProtocolManager0003", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolManager0004 {
            get {
                return ResourceManager.GetString("R_HangingProtocolManager0004", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolManager0005 {
            get {
                return ResourceManager.GetString("R_HangingProtocolManager0005", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolManager0006 {
            get {
                return ResourceManager.GetString("R_HangingProtocolManager0006", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolManager0007 {
            get {
                return ResourceManager.GetString("R_HangingProtocolManager0007", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolPreferences0002 {
            get {
                return ResourceManager.GetString("R_HangingProtocolPreferences0002", resourceCulture);
            }
        }
        
        public static string R_HangingProtocolPreferences0003 {
            get {
                return ResourceManager.GetString("R_HangingProtocolPreferences0003", resourceCulture);
            }
        }
        
        public static string R_HPDefinitionEditPage0001 {
            get {
                return ResourceManager.GetString("R_HPDefinitionEditPage0001", resourceCulture);
            }
        }
        
        public static string R_HPDisplayBoxLayout0001 {
            get {
                return ResourceManager.GetString("R_HPDisplayBoxLayout0001", resourceCulture);
            }
        }
        
        public static string R_HPDisplayBoxLayout0002 {
            get {
                return ResourceManager.GetString("R_HPDisplayBoxLayout0002", resourceCulture);
            }
        }
        
        public static string R_HPDisplayBoxLayout0003 {
            get {
                return ResourceManager.GetString("R_HPDisplayBoxLayout0003", resourceCulture);
            }
        }
        
        public static string R_HPDisplayBoxLayout0004 {
            get {
                return ResourceManager.GetString("R_HPDisplayBoxLayout0004", resourceCulture);
            }
        }
        
        public static string R_HPDisplayBoxLayout0005 {
            get {
                return ResourceManager.GetString("R_HPDisplayBoxLayout0005", resourceCulture);
            }
        }
        
        public static string R_HPDisplayBoxLayout0006 {
            get {
                return ResourceManager.GetString("R_HPDisplayBoxLayout0006", resourceCulture);
            }
        }
        
        public static string R_HPDisplayBoxLayout0007 {
            get {
                return ResourceManager.GetString("R_HPDisplayBoxLayout0007", resourceCulture);
            }
        }
        
        public static string R_HPDisplayEditForm0001 {
            get {
                return ResourceManager.GetString("R_HPDisplayEditForm0001", resourceCulture);
            }
        }
        
        public static string R_HPDisplaySetFilterEditForm0001 {
            get {
                return ResourceManager.GetString("R_HPDisplaySetFilterEditForm0001", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0001 {
            get {
                return ResourceManager.GetString("R_HPEditForm0001", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0002 {
            get {
                return ResourceManager.GetString("R_HPEditForm0002", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0003 {
            get {
                return ResourceManager.GetString("R_HPEditForm0003", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0004 {
            get {
                return ResourceManager.GetString("R_HPEditForm0004", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0005 {
            get {
                return ResourceManager.GetString("R_HPEditForm0005", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0006 {
            get {
                return ResourceManager.GetString("R_HPEditForm0006", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0007 {
            get {
                return ResourceManager.GetString("R_HPEditForm0007", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0008 {
            get {
                return ResourceManager.GetString("R_HPEditForm0008", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0009 {
            get {
                return ResourceManager.GetString("R_HPEditForm0009", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0010 {
            get {
                return ResourceManager.GetString("R_HPEditForm0010", resourceCulture);
            }
        }
        
        public static string R_HPEditForm0011 {
            get {
                return ResourceManager.GetString("R_HPEditForm0011", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0001 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0001", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0002 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0002", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0003 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0003", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0004 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0004", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0005 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0005", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0006 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0006", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0007 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0007", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0008 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0008", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0009 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0009", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0010 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0010", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0011 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0011", resourceCulture);
            }
        }
        
        public static string R_HPEditImageBox0012 {
            get {
                return ResourceManager.GetString("R_HPEditImageBox0012", resourceCulture);
            }
        }
        
        public static string R_HPLayoutHolderControl0001 {
            get {
                return ResourceManager.GetString("R_HPLayoutHolderControl0001", resourceCulture);
            }
        }
        
        public static string R_HPLayoutHolderControl0002 {
            get {
                return ResourceManager.GetString("R_HPLayoutHolderControl0002", resourceCulture);
            }
        }
        
        public static string R_HPLayoutSetsEditPage0001 {
            get {
                return ResourceManager.GetString("R_HPLayoutSetsEditPage0001", resourceCulture);
            }
        }
        
        public static string R_HPLayoutSetsEditPage0002 {
            get {
                return ResourceManager.GetString("R_HPLayoutSetsEditPage0002", resourceCulture);
            }
        }
        
        public static string R_HPLayoutSetsEditPage0003 {
            get {
                return ResourceManager.GetString("R_HPLayoutSetsEditPage0003", resourceCulture);
            }
        }
        
        public static string R_HPLayoutSetsEditPage0004 {
            get {
                return ResourceManager.GetString("R_HPLayoutSetsEditPage0004", resourceCulture);
            }
        }
        
        public static string R_HPLayoutSetsEditPage0005 {
            get {
                return ResourceManager.GetString("R_HPLayoutSetsEditPage0005", resourceCulture);
            }
        }
        
        public static string R_HPPanel0001 {
            get {
                return ResourceManager.GetString("R_HPPanel0001", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0001 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0001", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0002 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0002", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0003 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0003", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0004 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0004", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0005 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0005", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0006 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0006", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0007 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0007", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0008 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0008", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0009 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0009", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0010 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0010", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0011 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0011", resourceCulture);
            }
        }
        
        public static string R_HPPreviewControl0012 {
            get {
                return ResourceManager.GetString("R_HPPreviewControl0012", resourceCulture);
            }
        }
        
        public static string R_ImageBox0001 {
            get {
                return ResourceManager.GetString("R_ImageBox0001", resourceCulture);
            }
        }
        
        public static string R_ImageBox0002 {
            get {
                return ResourceManager.GetString("R_ImageBox0002", resourceCulture);
            }
        }
        
        public static string R_ImageBox0003 {
            get {
                return ResourceManager.GetString("R_ImageBox0003", resourceCulture);
            }
        }
        
        public static string R_ImageBox0004 {
            get {
                return ResourceManager.GetString("R_ImageBox0004", resourceCulture);
            }
        }
        
        public static string R_ImageBoxControl0001 {
            get {
                return ResourceManager.GetString("R_ImageBoxControl0001", resourceCulture);
            }
        }
        
        public static string R_ImageBoxControl0002 {
            get {
                return ResourceManager.GetString("R_ImageBoxControl0002", resourceCulture);
            }
        }
        
        public static string R_ImageBoxControl0003 {
            get {
                return ResourceManager.GetString("R_ImageBoxControl0003", resourceCulture);
            }
        }
        
        public static string R_ImageBoxControl0004 {
            get {
                return ResourceManager.GetString("R_ImageBoxControl0004", resourceCulture);
            }
        }
        
        public static string R_ImageBoxControl0005 {
            get {
                return ResourceManager.GetString("R_ImageBoxControl0005", resourceCulture);
            }
        }
        
        public static string R_ImageBoxControl0006 {
            get {
                return ResourceManager.GetString("R_ImageBoxControl0006", resourceCulture);
            }
        }
        
        public static string R_ImageBoxControl0007 {
            get {
                return ResourceManager.GetString("R_ImageBoxControl0007", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0003 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0003", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0004 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0004", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0005 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0005", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0006 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0006", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0007 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0007", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0008 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0008", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0009 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0009", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0010 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0010", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0011 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0011", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0012 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0012", resourceCulture);
            }
        }
        
        public static string R_ImageBoxDisplaySet0013 {
            get {
                return ResourceManager.GetString("R_ImageBoxDisplaySet0013", resourceCulture);
            }
        }
        
        public static string R_ImageComputationDialog0001 {
            get {
                return ResourceManager.GetString("R_ImageComputationDialog0001", resourceCulture);
            }
        }
        
        public static string R_ImageComputationDialog0002 {
            get {
                return ResourceManager.GetString("R_ImageComputationDialog0002", resourceCulture);
            }
        }
        
        public static string R_ImageComputationDialog0003 {
            get {
                return ResourceManager.GetString("R_ImageComputationDialog0003", resourceCulture);
            }
        }
        
        public static string R_ImageComputationDialog0004 {
            get {
                return ResourceManager.GetString("R_ImageComputationDialog0004", resourceCulture);
            }
        }
        
        public static string R_ImageControl0001 {
            get {
                return ResourceManager.GetString("R_ImageControl0001", resourceCulture);
            }
        }
        
        public static string R_ImageControl0002 {
            get {
                return ResourceManager.GetString("R_ImageControl0002", resourceCulture);
            }
        }
        
        public static string R_ImageControl0003 {
            get {
                return ResourceManager.GetString("R_ImageControl0003", resourceCulture);
            }
        }
        
        public static string R_ImageControl0004 {
            get {
                return ResourceManager.GetString("R_ImageControl0004", resourceCulture);
            }
        }
        
        public static string R_ImageControl0005 {
            get {
                return ResourceManager.GetString("R_ImageControl0005", resourceCulture);
            }
        }
        
        public static string R_ImageControl0006 {
            get {
                return ResourceManager.GetString("R_ImageControl0006", resourceCulture);
            }
        }
        
        public static string R_ImageControl0007 {
            get {
                return ResourceManager.GetString("R_ImageControl0007", resourceCulture);
            }
        }
        
        public static string R_ImageControl0008 {
            get {
                return ResourceManager.GetString("R_ImageControl0008", resourceCulture);
            }
        }
        
        public static string R_ImageControl0009 {
            get {
                return ResourceManager.GetString("R_ImageControl0009", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0009 {
            get {
                return ResourceManager.GetString("R_ImageDocument0009", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0010 {
            get {
                return ResourceManager.GetString("R_ImageDocument0010", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0011 {
            get {
                return ResourceManager.GetString("R_ImageDocument0011", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0012 {
            get {
                return ResourceManager.GetString("R_ImageDocument0012", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0013 {
            get {
                return ResourceManager.GetString("R_ImageDocument0013", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0014 {
            get {
                return ResourceManager.GetString("R_ImageDocument0014", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0015 {
            get {
                return ResourceManager.GetString("R_ImageDocument0015", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0016 {
            get {
                return ResourceManager.GetString("R_ImageDocument0016", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0017 {
            get {
                return ResourceManager.GetString("R_ImageDocument0017", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0018 {
            get {
                return ResourceManager.GetString("R_ImageDocument0018", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0019 {
            get {
                return ResourceManager.GetString("R_ImageDocument0019", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0020 {
            get {
                return ResourceManager.GetString("R_ImageDocument0020", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0021 {
            get {
                return ResourceManager.GetString("R_ImageDocument0021", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0022 {
            get {
                return ResourceManager.GetString("R_ImageDocument0022", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0023 {
            get {
                return ResourceManager.GetString("R_ImageDocument0023", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0024 {
            get {
                return ResourceManager.GetString("R_ImageDocument0024", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0025 {
            get {
                return ResourceManager.GetString("R_ImageDocument0025", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0026 {
            get {
                return ResourceManager.GetString("R_ImageDocument0026", resourceCulture);
            }
        }
        
        public static string R_ImageDocument0027 {
            get {
                return ResourceManager.GetString("R_ImageDocument0027", resourceCulture);
            }
        }
    }
}
