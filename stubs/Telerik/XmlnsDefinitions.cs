// Stand-in for Telerik UI for WPF (not served by any registry): maps the Telerik XAML schema to the
// stand-in's namespaces, so XAML that says xmlns:telerik="http://schemas.telerik.com/2008/xaml/presentation"
// finds the stand-in controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Docking")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Navigation")]
