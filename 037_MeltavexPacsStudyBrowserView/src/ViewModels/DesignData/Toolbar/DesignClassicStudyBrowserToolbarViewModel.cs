/*
 * Supplies a fixed set of sample toolbar buttons by subclassing
 * ClassicStudyBrowserToolbarViewModel and filling its inherited ToolbarItems collection in the
 * constructor. Each BrowserToolbarItem is bound to one of the two inherited commands,
 * StudyBrowserMenuCommand or SelectedStudiesCommand, and passes its own identifier string as the
 * command parameter. Icons come from one ClassicIconHelper. The items vary text placement,
 * orientation, font size, image size, image visibility and text rotation, so several layout
 * combinations are present at once.
 */
using System.Windows.Media;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Toolbar;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Toolbar
{
    /// <summary>
    /// Adds no members of its own. C# runs the base constructor before this one, so the constructor
    /// below uses whatever ToolbarItems and the two commands hold once the base constructor has
    /// finished.
    /// </summary>
    public class DesignClassicStudyBrowserToolbarViewModel : ClassicStudyBrowserToolbarViewModel
    {
        public DesignClassicStudyBrowserToolbarViewModel()
        {
            // One helper serves every icon lookup below. The second argument of FindIconResource
            // is the requested size: 16 for most items and 48 for the Patient CD item.
            var helper = new ClassicIconHelper();
            // CommandParameter repeats CommandIdentifier for every item, so the bound command
            // receives the identifier string. Exit, Manage Reports, Refresh Lists and Customize
            // Toolbar use StudyBrowserMenuCommand, and the rest use SelectedStudiesCommand. In
            // most items, FirstTextVisible and LastTextVisible take opposite values, and the items
            // switch between the two patterns.
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_Exit", CommandToRun = StudyBrowserMenuCommand, CommandParameter = "StudyBrowser_Exit", DisplayText = "Exit", BitmapSource = helper.FindIconResource("test", 16), ImageTextOrientation = System.Windows.Controls.Orientation.Horizontal, FirstTextVisible = System.Windows.Visibility.Visible, LastTextVisible = System.Windows.Visibility.Collapsed, Brush = new SolidColorBrush(Color.FromRgb(163, 59, 59)) });
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_ResetStatus", CommandToRun = SelectedStudiesCommand, CommandParameter = "StudyBrowser_ResetStatus", DisplayText = "Reset Status to New", BitmapSource = helper.FindIconResource("test", 16), ImageTextOrientation = System.Windows.Controls.Orientation.Horizontal, FirstTextVisible = System.Windows.Visibility.Collapsed, LastTextVisible = System.Windows.Visibility.Visible, Brush = new SolidColorBrush(Color.FromRgb(151, 154, 159)) });
            // Vertical orientation shows this layout next to the horizontal items around it.
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_StudyVerified", CommandToRun = SelectedStudiesCommand, CommandParameter = "StudyBrowser_StudyVerified", DisplayText = "Verified", BitmapSource = helper.FindIconResource("test", 16), ImageTextOrientation = System.Windows.Controls.Orientation.Vertical, FirstTextVisible = System.Windows.Visibility.Visible, LastTextVisible = System.Windows.Visibility.Collapsed, Brush = new SolidColorBrush(Color.FromRgb(102, 170, 112)) });
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_PeerReview", CommandToRun = SelectedStudiesCommand, CommandParameter = "StudyBrowser_PeerReview", DisplayText = "Peer Review...", BitmapSource = helper.FindIconResource("test", 16), ImageTextOrientation = System.Windows.Controls.Orientation.Vertical, FirstTextVisible = System.Windows.Visibility.Collapsed, LastTextVisible = System.Windows.Visibility.Visible, Brush = new SolidColorBrush(Color.FromRgb(117, 159, 192)) });
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_ExamReport", CommandToRun = SelectedStudiesCommand, CommandParameter = "StudyBrowser_ExamReport", DisplayText = "Exam Report...", BitmapSource = helper.FindIconResource("test", 16), ImageTextOrientation = System.Windows.Controls.Orientation.Horizontal, FirstTextVisible = System.Windows.Visibility.Visible, LastTextVisible = System.Windows.Visibility.Collapsed, Brush = new SolidColorBrush(Color.FromRgb(156, 145, 128)) });
            // Sets FontSize 16 and ImageSize 32, but the icon is still requested at size 16. The
            // displayed size and the requested size therefore differ here.
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_ManageReports", CommandToRun = StudyBrowserMenuCommand, CommandParameter = "StudyBrowser_ManageReports", DisplayText = "Manage Report Workflow...", BitmapSource = helper.FindIconResource("test", 16), ImageTextOrientation = System.Windows.Controls.Orientation.Horizontal, FirstTextVisible = System.Windows.Visibility.Collapsed, LastTextVisible = System.Windows.Visibility.Visible, FontSize = 16, ImageSize = 32, Brush = new SolidColorBrush(Color.FromRgb(163, 164, 98)) });
            // The icon is requested at 48, which matches ImageSize = 48. This is the only item
            // where the lookup size is not 16.
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_PatientCD", CommandToRun = SelectedStudiesCommand, CommandParameter = "StudyBrowser_PatientCD", DisplayText = "Patient CD/DVD/USB", BitmapSource = helper.FindIconResource("test", 48), ImageTextOrientation = System.Windows.Controls.Orientation.Vertical, FirstTextVisible = System.Windows.Visibility.Collapsed, LastTextVisible = System.Windows.Visibility.Visible, FontSize = 16, ImageSize = 48, Brush = new SolidColorBrush(Color.FromRgb(211, 154, 16)) });
            // Only FontSize is changed (to 20), and every other setting uses the common pattern.
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_RefreshLists", CommandToRun = StudyBrowserMenuCommand, CommandParameter = "StudyBrowser_RefreshLists", DisplayText = "Refresh Lists", BitmapSource = helper.FindIconResource("test", 16), ImageTextOrientation = System.Windows.Controls.Orientation.Horizontal, FirstTextVisible = System.Windows.Visibility.Visible, LastTextVisible = System.Windows.Visibility.Collapsed, FontSize = 20, Brush = new SolidColorBrush(Color.FromRgb(86, 117, 169)) });
            // Both text flags are Collapsed here, unlike every other item, where exactly one of
            // them is Visible.
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_Route", CommandToRun = SelectedStudiesCommand, CommandParameter = "StudyBrowser_Route", DisplayText = "Route...", BitmapSource = helper.FindIconResource("test", 16), ImageTextOrientation = System.Windows.Controls.Orientation.Horizontal, FirstTextVisible = System.Windows.Visibility.Collapsed, LastTextVisible = System.Windows.Visibility.Collapsed, Brush = new SolidColorBrush(Color.FromRgb(222, 122, 13)) });
            // ImageVisibility is Collapsed, so the icon that was looked up is hidden. The item
            // also combines this with TextRotation = 90.
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_Documents", CommandToRun = SelectedStudiesCommand, CommandParameter = "StudyBrowser_Documents", DisplayText = "Documents...", BitmapSource = helper.FindIconResource("test", 16), ImageTextOrientation = System.Windows.Controls.Orientation.Horizontal, FirstTextVisible = System.Windows.Visibility.Visible, LastTextVisible = System.Windows.Visibility.Collapsed, ImageVisibility = System.Windows.Visibility.Collapsed, TextRotation = 90, Brush = new SolidColorBrush(Color.FromRgb(152, 64, 128)) });
            // No BitmapSource is assigned, so the property keeps its default. The item also hides
            // the image and rotates the text the opposite way (-90) from the Documents item. It
            // reuses the same color as the Exit item.
            ToolbarItems.Add(new Models.Toolbar.BrowserToolbarItem { CommandIdentifier = "StudyBrowser_CustomizeToolbar", CommandToRun = StudyBrowserMenuCommand, CommandParameter = "StudyBrowser_CustomizeToolbar", DisplayText = "Customize Toolbar...", ImageTextOrientation = System.Windows.Controls.Orientation.Horizontal, FirstTextVisible = System.Windows.Visibility.Visible, LastTextVisible = System.Windows.Visibility.Collapsed, ImageVisibility = System.Windows.Visibility.Collapsed, TextRotation = -90, Brush = new SolidColorBrush(Color.FromRgb(163, 59, 59)) });
        }
    }
}
