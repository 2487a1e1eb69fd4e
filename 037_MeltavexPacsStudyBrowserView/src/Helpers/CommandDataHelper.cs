/*
 * Translates the string identifiers of configured command items into what a WPF menu or toolbar
 * needs: the ICommand to run, the parameter to pass it, a tab or view tag name, an icon key and,
 * through SetHokeys, keyboard InputBindings. All commands are static singletons created once by
 * the static constructor and shared by every instance. Many identifiers therefore land on the same
 * command object and are told apart only by the parameter bound with them. SetHokeys is where
 * CommandMapping and TranslateIdentifier are used together. VisibleTags is a static list that
 * other code fills and IsItemVisible drains one entry at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Commands;
using Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands;
using Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands;
using Meltavex.Pacs.StudyBrowserView.Commands.SelectionCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.ViewModels;
using Meltavex.Pacs.WPFCommon.Helpers;
using Meltavex.Pacs.WPFCommon.Interfaces;
using Meltavex.Shared.Messaging;


namespace Meltavex.Pacs.StudyBrowserView.Helpers
{
    public class CommandDataHelper : ICommandDataHelper
    {
        /// <summary>
        /// Runs once, before the type is first used, so every static command property is set before
        /// any mapping method can return it. Because the setters are public, a replacement assigned
        /// elsewhere changes what every instance returns from then on.
        /// </summary>
        static CommandDataHelper()
        {
            SelectedStudiesCommand = new SelectedStudiesCommand();
            SelectedStudiesSeriesCommand = new SelectedStudiesSeriesCommand();
            StudyBrowserMenuCommand = new StudyBrowserMenuCommand();
            StudyBrowserViewMenuCommand = new StudyBrowserViewMenuCommand();
            ResetFiltersCommand = new ResetFiltersCommand();
            RefreshListsCommand = new RefreshListsCommand();
            SubMenuCommand = new SubMenuCommand();
            WorkSpaceCommand = new WorkSpaceCommand();
            NextWorklistItemCommand = new NextWorklistItemCommand();
            ShowHideDockingTabsCommand = new ShowHideDockingTabsCommand();
            SelectedWorklistCommand = new SelectedWorklistCommand();
        }


        #region Implementation of ICommandDataHelper
        /// <summary>
        /// Gives the tab or view tag for view-related identifiers. Three tags are literal strings;
        /// the rest are BroswerViewType member names produced by ToString, so renaming an enum
        /// member changes the tag. For example, "StudyBrowser_SeriesList" yields
        /// "SeriesInformationView". Every identifier with a tag here is routed by CommandMapping to
        /// StudyBrowserViewMenuCommand, except ViewDockingTabs, which goes to
        /// ShowHideDockingTabsCommand.
        /// </summary>
        public string TagName(string commandIdentifier)
        {
            // Starts empty, so an unlisted identifier returns an empty tag. A null identifier also
            // returns empty, because a switch on a null string matches no case.
            var name = "";
            switch (commandIdentifier)
            {
                // The worklist, teaching-file and preliminary-results tabs use literal tag strings
                // rather than enum names.
                case "StudyBrowser_WorkList":
                    name = "WorklistTab";
                    break;
                case "StudyBrowser_SearchTeachingFiles":
                    name = "TeachingFilesTab";
                    break;
                case "StudyBrowser_ViewPreliminaryResultsTab":
                    name = "PreliminaryResultsTab";
                    break;
                case "StudyBrowser_ViewFilteredStudies":
                    name = BroswerViewType.FilteredStudiesView.ToString();
                    break;
                case "StudyBrowser_RelatedStudiesList":
                    name = BroswerViewType.PatientHistoryView.ToString();
                    break;
                case "StudyBrowser_SeriesImages":
                    name = BroswerViewType.SeriesImageView.ToString();
                    break;
                case "StudyBrowser_SeriesList":
                    name = BroswerViewType.SeriesInformationView.ToString();
                    break;
                case "StudyBrowser_ViewReport":
                    name = BroswerViewType.ReportView.ToString();
                    break;
                case "StudyBrowser_ViewHangingProtocols":
                    name = BroswerViewType.HangingProtocolsView.ToString();
                    break;
                case "StudyBrowser_ViewPreliminaryReportComments":
                    name = BroswerViewType.PreliminaryReportActivity.ToString();
                    break;
                case "StudyBrowser_ViewPreliminaryReportResult":
                    name = BroswerViewType.PreliminaryReport.ToString();
                    break;
                case "StudyBrowser_ViewDockingTabs":
                    name = BroswerViewType.DockingTabs.ToString();
                    break;
                case "StudyBrowser_ViewerStatistics":
                    name = BroswerViewType.ViewerStatisticsTab.ToString();
                    break;

            }
            return name;
        }
        /// <summary>
        /// Static and public, so one list is shared by all instances and any code can add to it. A
        /// tag may appear more than once, and each copy makes IsItemVisible answer true once.
        /// </summary>
        public static List<string> VisibleTags= new List<string>();
        /// <summary>
        /// Picks the shared command that handles an identifier, and returns null for any identifier
        /// it does not list. A null identifier throws at the IndexOf call. Which group an
        /// identifier sits in decides which command object receives the action.
        /// </summary>
        public ICommand CommandMapping(string commandIdentifier)
        {
            ICommand command = null;
            // An ordinal IndexOf result of zero means the identifier starts with this prefix. Any
            // identifier carrying the prefix, such as "StudyBrowser_CustomToolConfiguration2",
            // goes to SelectedStudiesSeriesCommand before the switch is consulted.
            if (commandIdentifier.IndexOf("StudyBrowser_CustomToolConfiguration", StringComparison.Ordinal) == 0)
            {
                command = SelectedStudiesSeriesCommand;
                return command;
            }

            // Matching is exact and case-sensitive, so an identifier that differs only in case
            // falls through and returns null.
            switch (commandIdentifier)
            {
                // Menu headers, including the custom tool menu, all share SubMenuCommand.
                case "StudyBrowser_File":
                case "StudyBrowser_WorklistPopup":
                case "StudyBrowser_Study":
                case "StudyBrowser_View":
                case "StudyBrowser_Settings":
                case "StudyBrowser_Help":
                case "StudyBrowser_Priority":
                case "StudyBrowser_Collaboration":
                case "StudyBrowser_Preferences":
                case "CustomMenuItem_Tool":

                    command = SubMenuCommand;
                    break;

                // Application-level menu actions. HangingProtocols and StudyPresenters lack the
                // StudyBrowser_ prefix, and they are the two entries in this group that
                // TranslateIdentifier rewrites before they are bound as parameters.
                case "StudyBrowser_OpenFromDirectory":
                case "StudyBrowser_OpenFromFile":
                case "StudyBrowser_Exit":
                case "StudyBrowser_ManageReports":
                case "StudyBrowser_Options":
                case "StudyBrowser_WLPresets":
                case "StudyBrowser_ConfigureMonitors":
                case "StudyBrowser_ResetPreferences":
                case "StudyBrowser_ImportPreferences":
                case "StudyBrowser_SavePreferences":
                case "StudyBrowser_ReloadPreferences":
                case "StudyBrowser_ImportArchivePreferences":
                case "StudyBrowser_ExportPreferences":
                case "StudyBrowser_ExportUserPreferences":
                case "StudyBrowser_SaveSitePreferences":
                case "StudyBrowser_CustomizeToolbar":
                case "HangingProtocols":
                case "StudyPresenters":
                case "StudyBrowser_Instructions":
                case "StudyBrowser_CurrentUserInfo":
                case "StudyBrowser_ContactSupport":
                case "StudyBrowser_SubmitFeedback":
                case "StudyBrowser_UserManual":
                case "StudyBrowser_VideoHelp":
                case "StudyBrowser_WhatsNew":
                case "StudyBrowser_About":
                    command = StudyBrowserMenuCommand;
                    break;

                // Resetting filters and refreshing lists each have their own dedicated command.
                case "StudyBrowser_ResetFilters":
                    command = ResetFiltersCommand;
                    break;
                case "StudyBrowser_RefreshLists":
                    command = RefreshListsCommand;
                    break;

                // Actions on existing worklist entries. These are kept apart from AddToWorklist
                // and AssignToWorklist below, which act on the selected studies.
                case "StudyBrowser_OpenFromWorklist":
                case "StudyBrowser_RemoveFromWorklist":
                case "StudyBrowser_ClearWorklist":
                    command = SelectedWorklistCommand;
                    break;
                // Actions on the currently selected studies, including priority, status and
                // checkout changes. All of them share SelectedStudiesCommand.
                case "StudyBrowser_AddToWorklist":
                case "StudyBrowser_AssignToWorklist":
                case "StudyBrowser_SelectAll":
                case "StudyBrowser_Open":
                case "StudyBrowser_Print":
                case "StudyBrowser_Route":
                case "StudyBrowser_Documents":
                case "StudyBrowser_TestCommand":
                case "StudyBrowser_ExamReport":
                case "StudyBrowser_RISInformation":
                case "StudyBrowser_LaunchCardio":
                case "StudyBrowser_LaunchMammo":
                case "StudyBrowser_RetrieveImages":
                case "StudyBrowser_PatientCD":
                case "StudyBrowser_AssignPassword":
                case "StudyBrowser_ScanComplete":
                case "StudyBrowser_ViewStudyOnOtherWorkstation":
                case "StudyBrowser_TeachingFile":
                case "StudyBrowser_StudyOfInterest":
                case "StudyBrowser_PriorityRoutine":
                case "StudyBrowser_PriorityStat":
                case "StudyBrowser_PriorityHigh":
                case "StudyBrowser_PriorityMedium":
                case "StudyBrowser_PriorityLow":
                case "StudyBrowser_Checkout":
                case "StudyBrowser_UndoCheckout":
                case "StudyBrowser_StudyVerified":
                case "StudyBrowser_Reviewed":
                case "StudyBrowser_ResetStatus":
                case "StudyBrowser_PeerReview":
                case "StudyBrowser_UtilizationReview":
                    command = SelectedStudiesCommand;
                    break;
                // Shares SelectedStudiesSeriesCommand with the CustomToolConfiguration prefix
                // handled above.
                case "StudyBrowser_OrthopedicTemplate":
                    command = SelectedStudiesSeriesCommand;
                    break;
                    
                // View and tab toggles. Each one also has a TagName entry. SeriesList and
                // RelatedStudiesList reach the command with the parameter rewritten by
                // TranslateIdentifier.
                case "StudyBrowser_WorkList":
                case "StudyBrowser_SearchTeachingFiles":
                case "StudyBrowser_ViewPreliminaryResultsTab":
                case "StudyBrowser_RelatedStudiesList":
                case "StudyBrowser_SeriesList":
                case "StudyBrowser_SeriesImages":
                case "StudyBrowser_ViewReport":
                case "StudyBrowser_ViewHangingProtocols":
                case "StudyBrowser_ViewFilteredStudies":
                case "StudyBrowser_ViewPreliminaryReportComments":
                case "StudyBrowser_ViewPreliminaryReportResult":
                case "StudyBrowser_ViewerStatistics":
                    command = StudyBrowserViewMenuCommand;
                    break;

                // Closing one workspace and closing all of them share WorkSpaceCommand.
                case "StudyBrowser_CloseAll":
                case "StudyBrowser_WorkspaceClose":
                    command = WorkSpaceCommand;
                    break;

                case "StudyBrowser_CloseAndOpenNextWorklistItem":
                    command = NextWorklistItemCommand;
                    break;

                // Has a TagName entry, but uses its own show/hide command instead of
                // StudyBrowserViewMenuCommand.
                case "StudyBrowser_ViewDockingTabs":
                    command = ShowHideDockingTabsCommand;
                    break;
            }
            // Stays null when no case matched. SetHokeys passes this value straight into an
            // InputBinding, whose constructor rejects a null command with an
            // ArgumentNullException.
            return command;
        }

        /// <summary>
        /// Gives the parameter that goes with the command. It is the identifier itself, or null for
        /// null, unless the identifier is one of four that are rewritten. Two list identifiers
        /// become View-named identifiers, and the hanging-protocol and study-presenter entries
        /// become fixed strings. For example, "StudyBrowser_RelatedStudiesList" becomes
        /// "StudyBrowser_ViewPatientHistory", while "StudyBrowser_Open" is returned unchanged.
        /// </summary>
        public string TranslateIdentifier(string commandIdentifier)
        {
            string commandParameter = commandIdentifier;

            switch (commandIdentifier)
            {
                case "StudyBrowser_SeriesList":
                    commandParameter = "StudyBrowser_ViewSeriesInformation";
                    break;
                
                case "StudyBrowser_RelatedStudiesList":
                    commandParameter = "StudyBrowser_ViewPatientHistory";
                    break;

                case "HangingProtocols":
                    // The doubled backslashes are C# escapes, so at runtime the string starts with
                    // two backslash characters.
                    commandParameter = "\\\\StudyBrowser_SettingsManage hanging-protocols...";
                    break;

                case "StudyPresenters":
                    commandParameter = "\\\\StudyBrowser_SettingsManage study presentation...";
                    break;
            }
            return commandParameter;
        }

        /// <summary>
        /// Filters out the AutoSearch and SEPARATOR items and any item whose DisplayText is null or
        /// empty. Every other item is supported, even one for which CommandMapping has no command.
        /// A null command item throws on the first property access.
        /// </summary>
        public bool SupportsCommand(ICommandItem command)
        {
            if (command.CommandIdentifier == "StudyBrowser_AutoSearch" ||
                    command.CommandIdentifier == "SEPARATOR")
            {
                return false;
            }

            if ((command.DisplayText == null) || (string.IsNullOrEmpty(command.DisplayText)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Answers true once for each listed copy of the tag and removes that copy. Asking twice
        /// about a tag added once gives true, then false, because List.Remove takes out only the
        /// first match.
        /// </summary>
        public bool IsItemVisible(string tagName)
        {
            var isVisible = VisibleTags.Contains(tagName);
            if (isVisible) VisibleTags.Remove(tagName);
            return isVisible;
        }

        /// <summary>
        /// Maps an identifier to an icon resource key. Identifiers without a key, such as
        /// StudyBrowser_TestCommand or null, get an empty string, and IconHelper.FindIconResource
        /// returns null for that. Keys can be shared: StudyBrowser_Open and
        /// StudyBrowser_OpenFromFile both give "OpenImage", and StudyBrowser_VideoHelp reuses
        /// "UserManual".
        /// </summary>
        public string IconName(string commandIdentifier)
        {
            string iconName = string.Empty;
            switch (commandIdentifier)
            {
                case "StudyBrowser_About":
                    iconName = "About";
                    break;
                case "StudyBrowser_AddToWorklist":
                    iconName = "AddToWorklist";
                    break;
                case "StudyBrowser_AssignToWorklist":
                    iconName = "Assign";
                    break;
                case "StudyBrowser_AssignPassword":
                    iconName = "AssignPassword";
                    break;
                case "StudyBrowser_Checkout":
                    iconName = "CheckOut";
                    break;
                case "StudyBrowser_ClearWorklist":
                    iconName = "ClearWorklist";
                    break;
                case "StudyBrowser_CloseAll":
                    iconName = "CloseAllWorkspaces";
                    break;
                case "StudyBrowser_CloseAndOpenNextWorklistItem":
                    iconName = "NextWorklist";
                    break;
                case "StudyBrowser_Collaboration":
                    iconName = "Collaboration";
                    break;
                case "StudyBrowser_ConfigureMonitors":
                    iconName = "ConfigureMonitors";
                    break;
                case "StudyBrowser_ContactSupport":
                    iconName = "ContactSupport";
                    break;
                case "StudyBrowser_CurrentUserInfo":
                    iconName = "CurrentUserInformation";
                    break;
                case "StudyBrowser_CustomizeToolbar":
                    iconName = "CustomizeToolbar";
                    break;
                case "StudyBrowser_Documents":
                    iconName = "DocsImage";
                    break;
                case "StudyBrowser_ExamReport":
                    iconName = "ExamReportImage";
                    break;
                case "StudyBrowser_Exit":
                    iconName = "ExitImage";
                    break;
                case "StudyBrowser_ExportPreferences":
                    iconName = "ExportPreferences";
                    break;
                case "StudyBrowser_ExportUserPreferences":
                    iconName = "ExportUserPreferences";
                    break;
                case "StudyBrowser_ViewFilteredStudies":
                    iconName = "FilteredStudies";
                    break;
                case "HangingProtocols":
                    iconName = "ManageHangingProtocols";
                    break;
                case "StudyBrowser_ViewHangingProtocols":
                    iconName = "HangingProtocolLayouts";
                    break;
                case "StudyBrowser_ImportArchivePreferences":
                    iconName = "RestoreFromBackup";
                    break;
                case "StudyBrowser_SeriesImages":
                    iconName = "Images";
                    break;
                case "StudyBrowser_ImportPreferences":
                    iconName = "ImportPreferences";
                    break;
                case "StudyBrowser_Instructions":
                    iconName = "Instructions";
                    break;
                case "StudyBrowser_ManageReports":
                    iconName = "ManageReportImage";
                    break;
                case "StudyBrowser_Open":
                    iconName = "OpenImage";
                    break;
                case "StudyBrowser_OpenFromDirectory":
                    iconName = "OpenDirectory";
                    break;
                case "StudyBrowser_OpenFromFile":
                    iconName = "OpenImage";
                    break;
                case "StudyBrowser_OpenFromWorklist":
                    iconName = "OpenWorklistItem";
                    break;
                case "StudyBrowser_Options":
                    iconName = "Options";
                    break;
                case "StudyBrowser_OrthopedicTemplate":
                    iconName = "LaunchOrthopedicTools";
                    break;
                case "StudyBrowser_PatientCD":
                    iconName = "PatientCDImage";
                    break;
                case "StudyBrowser_Preferences":
                    iconName = "Preferences";
                    break;
                case "StudyBrowser_Priority":
                    iconName = "Priority";
                    break;
                case "StudyBrowser_PriorityHigh":
                    iconName = "PriorityHigh";
                    break;
                case "StudyBrowser_PriorityLow":
                    iconName = "PriorityLow";
                    break;
                case "StudyBrowser_PriorityMedium":
                    iconName = "PriorityMedium";
                    break;
                case "StudyBrowser_PriorityRoutine":
                    iconName = "PriorityRoutine";
                    break;
                case "StudyBrowser_PriorityStat":
                    iconName = "PriorityStat";
                    break;
                case "StudyBrowser_RelatedStudiesList":
                    iconName = "PatientHistory";
                    break;
                case "StudyBrowser_PeerReview":
                    iconName = "PeerReviewImage";
                    break;
                case "StudyBrowser_RefreshLists":
                    iconName = "RefreshListsImage";
                    break;
                case "StudyBrowser_RemoveFromWorklist":
                    iconName = "RemoveWorklistItem";
                    break;
                case "StudyBrowser_ResetPreferences":
                    iconName = "ResetPreferences";
                    break;
                case "StudyBrowser_RetrieveImages":
                    iconName = "RetrieveImages";
                    break;
                case "StudyBrowser_RISInformation":
                    iconName = "RISInformation";
                    break;
                case "StudyBrowser_Route":
                    iconName = "RouteImage";
                    break;
                case "StudyBrowser_ResetFilters":
                    iconName = "ResetFilters";
                    break;
                case "StudyBrowser_ResetStatus":
                    iconName = "ResetImage";
                    break;
                case "StudyBrowser_Reviewed":
                    iconName = "Reviewed";
                    break;
                case "StudyBrowser_ViewReport":
                    iconName = "ReportView";
                    break;
                case "StudyBrowser_SaveSitePreferences":
                    iconName = "SaveAsDefaultPreferences";
                    break;
                case "StudyBrowser_SelectAll":
                    iconName = "SelectAllImage";
                    break;
                case "StudyBrowser_SeriesList":
                    iconName = "SeriesView";
                    break;
                case "StudyBrowser_ScanComplete":
                    iconName = "ScanComplete";
                    break;
                case "StudyBrowser_StudyOfInterest":
                    iconName = "StudyOfInterest";
                    break;
                case "StudyPresenters":
                    iconName = "ManageStudyPresenters";
                    break;
                case "StudyBrowser_SubmitFeedback":
                    iconName = "SubmitFeedback";
                    break;
                case "StudyBrowser_StudyVerified":
                    iconName = "VerifiedImage";
                    break;
                case "StudyBrowser_TeachingFile":
                    iconName = "TeachingFile";
                    break;
                case "StudyBrowser_SearchTeachingFiles":
                    iconName = "TeachingFileTab";
                    break;
                case "StudyBrowser_UndoCheckout":
                    iconName = "UndoCheckout";
                    break;
                case "StudyBrowser_UserManual":
                    iconName = "UserManual";
                    break;
                case "StudyBrowser_UtilizationReview":
                    iconName = "UtilizationReview";
                    break;
                case "StudyBrowser_VideoHelp":
                    iconName = "UserManual";
                    break;
                case "StudyBrowser_ViewerStatistics":
                    iconName = "RadiologistProductivity";
                    break;
                case "StudyBrowser_ViewStudyOnOtherWorkstation":
                    iconName = "ViewStudyOnOtherWorkstation";
                    break;
                case "StudyBrowser_WhatsNew":
                    iconName = "WhatsNew";
                    break;
                case "StudyBrowser_WLPresets":
                    iconName = "WindowLevelPresets";
                    break;
                case "StudyBrowser_WorkList":
                    iconName = "WorklistTab";
                    break;
                case "StudyBrowser_WorkspaceClose":
                    iconName = "CloseWorkspace";
                    break;
            }
            return iconName;
        }

        /// <summary>
        /// Walks the command-item tree depth-first. For each item with gesture text, it parses the
        /// text with KeyGestureConverter and adds an InputBinding that runs the mapped command with
        /// the translated identifier as its parameter. A parent's binding is added before its
        /// children's. For example, "StudyBrowser_RelatedStudiesList" with gesture "Ctrl+H" binds
        /// StudyBrowserViewMenuCommand with the parameter "StudyBrowser_ViewPatientHistory".
        /// Nothing is cleared first, so calling this twice on the same collection adds every
        /// binding again.
        /// </summary>
        public void SetHokeys(List<WPFCommon.Models.CommandItem> commandItems, InputBindingCollection bindings)
        {
            var converter = new KeyGestureConverter();
            foreach (var commandItem in commandItems)
            {
                if (commandItem.GestureText != string.Empty)
                {
                    // The as-cast plus the null check skips any conversion result that is not a
                    // KeyGesture.
                    var keyGesture = converter.ConvertFrom(commandItem.GestureText) as KeyGesture;
                    if (keyGesture != null)
                    {
                        // CommandMapping and TranslateIdentifier both receive the untranslated
                        // identifier. The command is chosen from the original name, and only the
                        // parameter is rewritten.
                        var inputb = new InputBinding(CommandMapping(commandItem.CommandIdentifier),
                            keyGesture)
                        {
                            CommandParameter = TranslateIdentifier(commandItem.CommandIdentifier)
                        };
                        bindings.Add(inputb);
                    }
                }
                // Children are visited even when the parent had no gesture, so shortcuts on nested
                // menu items are still bound.
                if (commandItem.ChildrenCommands != null)
                {
                    if(commandItem.ChildrenCommands.Count>0) SetHokeys(commandItem.ChildrenCommands, bindings);
                }
            }
        }
       
        /// <summary>
        /// Returns null for every identifier, so this helper supplies no hint text.
        /// </summary>
        public string Hint( string commandIdentifier)
        {
            return null;
        }
        #endregion


        #region Commands

        /// <summary>
        /// Static command singletons shared by every instance. CommandMapping hands out these same
        /// objects rather than new ones.
        /// </summary>
        public static StudyBrowserMenuCommand StudyBrowserMenuCommand
        { get; set; }
        public static StudyBrowserViewMenuCommand StudyBrowserViewMenuCommand
        { get; set; }
        public static SelectedStudiesCommand SelectedStudiesCommand
        { get; set; }
        public static SelectedStudiesSeriesCommand SelectedStudiesSeriesCommand
        { get; set; }
        public static ResetFiltersCommand ResetFiltersCommand
        { get; set; }
        public static RefreshListsCommand RefreshListsCommand
        { get; set; }
        public static SubMenuCommand SubMenuCommand
        { get; set; }
        public static WorkSpaceCommand WorkSpaceCommand
        { get; set; }
        public static NextWorklistItemCommand NextWorklistItemCommand
        { get; set; }
        public static SelectedWorklistCommand SelectedWorklistCommand
        { get; set; }

        /// <summary>
        /// Declared apart from the other commands, but set in the same static constructor.
        /// </summary>
        public static ShowHideDockingTabsCommand ShowHideDockingTabsCommand
        { get; set; }

        #endregion
    }
}
