// Stand-in for Telerik UI for WPF's FixedDocumentViewerMode.
namespace Telerik.Windows.Documents.Fixed.UI
{
    public enum FixedDocumentViewerMode
    {
        None,
        Pan,
        TextSelection
    }
}
