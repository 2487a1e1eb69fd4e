/*
 * Fills the study browser toolbar with eleven sample buttons for the designer. Each item names a
 * command identifier and reuses it as the command parameter. It routes to one of two base
 * commands: StudyBrowserMenuCommand for four application-level actions (Exit, Manage Report
 * Workflow, Refresh Lists, Customize Toolbar), and SelectedStudiesCommand for the seven actions on
 * selected studies. Icons are looked up by resource key through one shared IconHelper. The items
 * vary orientation, first and last text visibility, font size, image size, image visibility, text
 * rotation and brush colour, so the designer shows several combinations side by side.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.StudyBrowserView.Models.Toolbar;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Toolbar;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Toolbar
{
    public class DesignStudyBrowserToolbarViewModel : StudyBrowserToolbarViewModel
    {
        public DesignStudyBrowserToolbarViewModel()
        {
            // One helper instance serves all ten icon lookups; Customize Toolbar is the only item
            // given no IconSource.
            var iconHelper = new IconHelper();
            // ToolbarItems must already exist when this body runs, since the constructor only adds
            // to it. Items land in the order added, Exit first. CommandToRun receives whatever
            // object StudyBrowserMenuCommand returns at this point in construction.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_Exit",
                CommandToRun = StudyBrowserMenuCommand,
                CommandParameter = "StudyBrowser_Exit",
                DisplayText = "Exit",
                IconSource = iconHelper.FindIconResource("ExitImage"),
                ImageTextOrientation = Orientation.Horizontal,
                FirstTextVisible = Visibility.Visible,
                LastTextVisible = Visibility.Collapsed,
                Brush = new SolidColorBrush(Color.FromRgb(163, 59, 59))
            });
            // First of the seven SelectedStudiesCommand items. It is horizontal like Exit but
            // flips the visibility pair: FirstTextVisible is collapsed and LastTextVisible is
            // visible.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_ResetStatus",
                CommandToRun = SelectedStudiesCommand,
                CommandParameter = "StudyBrowser_ResetStatus",
                DisplayText = "Reset Status to New",
                IconSource = iconHelper.FindIconResource("ResetImage"),
                ImageTextOrientation = Orientation.Horizontal,
                FirstTextVisible = Visibility.Collapsed,
                LastTextVisible = Visibility.Visible,
                Brush = new SolidColorBrush(Color.FromRgb(151, 154, 159))
            });
            // Vertical orientation with FirstTextVisible shown and LastTextVisible collapsed.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_StudyVerified",
                CommandToRun = SelectedStudiesCommand,
                CommandParameter = "StudyBrowser_StudyVerified",
                DisplayText = "Verified",
                IconSource = iconHelper.FindIconResource("VerifiedImage"),
                ImageTextOrientation = Orientation.Vertical,
                FirstTextVisible = Visibility.Visible,
                LastTextVisible = Visibility.Collapsed,
                Brush = new SolidColorBrush(Color.FromRgb(102, 170, 112))
            });

            // Vertical counterpart of Reset Status, with FirstTextVisible collapsed and
            // LastTextVisible visible.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_PeerReview",
                CommandToRun = SelectedStudiesCommand,
                CommandParameter = "StudyBrowser_PeerReview",
                DisplayText = "Peer Review...",
                IconSource = iconHelper.FindIconResource("PeerReviewImage"),
                ImageTextOrientation = Orientation.Vertical,
                FirstTextVisible = Visibility.Collapsed,
                LastTextVisible = Visibility.Visible,
                Brush = new SolidColorBrush(Color.FromRgb(117, 159, 192))
            });
            // Horizontal again with FirstTextVisible shown. FontSize and ImageSize are left at
            // their defaults.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_ExamReport",
                CommandToRun = SelectedStudiesCommand,
                CommandParameter = "StudyBrowser_ExamReport",
                DisplayText = "Exam Report...",
                IconSource = iconHelper.FindIconResource("ExamReportImage"),
                ImageTextOrientation = Orientation.Horizontal,
                FirstTextVisible = Visibility.Visible,
                LastTextVisible = Visibility.Collapsed,
                Brush = new SolidColorBrush(Color.FromRgb(156, 145, 128))
            });
            // First item to override sizes, with FontSize 16 and ImageSize 48. It routes to
            // StudyBrowserMenuCommand rather than the selected-studies command.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_ManageReports",
                CommandToRun = StudyBrowserMenuCommand,
                CommandParameter = "StudyBrowser_ManageReports",
                DisplayText = "Manage Report Workflow...",
                IconSource = iconHelper.FindIconResource("ManageReportImage"),
                ImageTextOrientation = Orientation.Horizontal,
                FirstTextVisible = Visibility.Collapsed,
                LastTextVisible = Visibility.Visible,
                FontSize = 16,
                ImageSize = 48,
                Brush = new SolidColorBrush(Color.FromRgb(163, 164, 98))
            });
            // Same 16 and 48 sizing as Manage Report Workflow, but in vertical orientation and
            // routed to SelectedStudiesCommand.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_PatientCD",
                CommandToRun = SelectedStudiesCommand,
                CommandParameter = "StudyBrowser_PatientCD",
                DisplayText = "Patient CD/DVD/USB",
                IconSource = iconHelper.FindIconResource("PatientCDImage"),
                ImageTextOrientation = Orientation.Vertical,
                FirstTextVisible = Visibility.Collapsed,
                LastTextVisible = Visibility.Visible,
                FontSize = 16,
                ImageSize = 48,
                Brush = new SolidColorBrush(Color.FromRgb(211, 154, 16))
            });
            // Sets FontSize 20 without touching ImageSize; 20 is the largest font among the sample
            // items, against 16 on two others.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_RefreshLists",
                CommandToRun = StudyBrowserMenuCommand,
                CommandParameter = "StudyBrowser_RefreshLists",
                DisplayText = "Refresh Lists",
                IconSource = iconHelper.FindIconResource("RefreshListsImage"),
                ImageTextOrientation = Orientation.Horizontal,
                FirstTextVisible = Visibility.Visible,
                LastTextVisible = Visibility.Collapsed,
                FontSize = 20,
                Brush = new SolidColorBrush(Color.FromRgb(86, 117, 169))
            });
            // Only item with both FirstTextVisible and LastTextVisible collapsed. ImageVisibility
            // is left at its default.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_Route",
                CommandToRun = SelectedStudiesCommand,
                CommandParameter = "StudyBrowser_Route",
                DisplayText = "Route...",
                IconSource = iconHelper.FindIconResource("RouteImage"),
                ImageTextOrientation = Orientation.Horizontal,
                FirstTextVisible = Visibility.Collapsed,
                LastTextVisible = Visibility.Collapsed,
                Brush = new SolidColorBrush(Color.FromRgb(222, 122, 13))
            });
            // Collapses the image and rotates the text by 90. An IconSource is still assigned even
            // though ImageVisibility is collapsed.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_Documents",
                CommandToRun = SelectedStudiesCommand,
                CommandParameter = "StudyBrowser_Documents",
                DisplayText = "Documents...",
                IconSource = iconHelper.FindIconResource("DocsImage"),
                ImageTextOrientation = Orientation.Horizontal,
                FirstTextVisible = Visibility.Visible,
                LastTextVisible = Visibility.Collapsed,
                ImageVisibility = Visibility.Collapsed,
                TextRotation = 90,
                Brush = new SolidColorBrush(Color.FromRgb(152, 64, 128))
            });
            // Mirrors Documents with TextRotation -90 and no IconSource. It reuses the Exit
            // colour, RGB 163, 59, 59, and routes to StudyBrowserMenuCommand.
            ToolbarItems.Add(new BrowserToolbarItem()
            {
                CommandIdentifier = "StudyBrowser_CustomizeToolbar",
                CommandToRun = StudyBrowserMenuCommand,
                CommandParameter = "StudyBrowser_CustomizeToolbar",
                DisplayText = "Customize Toolbar...",
                ImageTextOrientation = Orientation.Horizontal,
                FirstTextVisible = Visibility.Visible,
                LastTextVisible = Visibility.Collapsed,
                ImageVisibility = Visibility.Collapsed,
                TextRotation = -90,
                Brush = new SolidColorBrush(Color.FromRgb(163, 59, 59))
            });
        }
    }
}
