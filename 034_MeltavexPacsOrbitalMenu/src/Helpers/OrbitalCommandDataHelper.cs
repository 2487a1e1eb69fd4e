/*
 * Maps orbital-menu command identifiers to the shared command objects, command parameters, icon
 * keys, hint strings and key bindings that menu items need. A single lazily created instance
 * builds its four command objects once, so every identifier routed to the same group receives the
 * same ICommand and is told apart only by the parameter from TranslateIdentifier. CommandMapping,
 * TranslateIdentifier, IconName and Hint are the lookups an item uses while it is set up for the
 * menu. SetHokeys walks a command tree with the same mapping and translation, so key bindings
 * reach the same commands and parameters as menu items.
 */
namespace Meltavex.Pacs.OrbitalMenu.Helpers
{
    #region Usings

    using System.Collections.Generic;
    using System.Windows.Input;

    using Meltavex.Pacs.OrbitalMenu.Commands;
    using Meltavex.Pacs.WPFCommon.Helpers;
    using Meltavex.Pacs.OrbitalMenu.Resources;

    using Meltavex.Pacs.WPFCommon.Interfaces;
    using Meltavex.Pacs.WPFCommon.Models;

    #endregion

    public class OrbitalCommandDataHelper : ICommandDataHelper
    {
        #region Static Fields

        private static OrbitalCommandDataHelper instance;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Private so that Instance is the only way to obtain the helper; InitializeCommands runs
        /// here, so the command properties and VisibleTags are non-null once Instance returns.
        /// </summary>
        private OrbitalCommandDataHelper()
        {
            this.InitializeCommands();
        }

        #endregion

        #region Public Properties

        public OrbitalMenuCommand ViewerCommand { get; set; }
        public SubMenuCommand SubMenuCommand { get; set; }
        public MenuCommand MenuCommand { get; set; }
        public ResetOrbitalPreferencesCommand ResetOrbitalPreferencesCommand { get; set; }

        /// <summary>
        /// Creates the helper on first access and returns that same object afterwards, so all
        /// callers share its commands and VisibleTags list.
        /// </summary>
        public static OrbitalCommandDataHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OrbitalCommandDataHelper();
                }

                return instance;
            }
        }

        /// <summary>
        /// Starts as an empty list, so IsItemVisible reports every tag as invisible until callers
        /// add tags; setting it to null makes IsItemVisible throw.
        /// </summary>
        public List<string> VisibleTags { get; set; }

        #endregion

        #region Public Methods and Operators

        public string DefaultGestureText(string commandIdentifier)
        {
            return "";
        }

        /// <summary>
        /// Returns an empty string for every identifier, and SetupForUseInMenu copies this result
        /// into each item's TagName.
        /// </summary>
        public string TagName(string commandIdentifier)
        {
			return "";
        }

        /// <summary>
        /// Null or empty yields null; the first block of case labels yields SubMenuCommand, the
        /// second MenuCommand, the reset identifier ResetOrbitalPreferencesCommand, and anything
        /// unlisted ViewerCommand. For example "MR" maps to MenuCommand, while "StudyForm_Zoom"
        /// falls to ViewerCommand. Matching is exact and case-sensitive, so "Annotations" and
        /// "Annotation" land in different groups.
        /// </summary>
        public ICommand CommandMapping(string commandIdentifier)
        {
            ICommand rV = null;
            if (string.IsNullOrEmpty(commandIdentifier))
            {
                return rV;
            }

            switch (commandIdentifier)
            {
                case "Annotations":
                case "ROI":
                case "FlipRotate":
                case "Zoom":
                case "Magnification":
                case "HangingProtocolLayouts":
                case "WindowLevel":

                // Blank lines between labels do not end a group; every label down to the next
                // statement shares it.
                case "SortImages":
                case "Views":
                case "Colorize":


                case "StructuredReport":
                case "CriticalFindings":

                case "Cardio":
                case "Ortho":
                case "Neuro":
                case "Oncology":
                case "Mammo":
                case "GI":
                case "Chest":
                    rV = this.SubMenuCommand;
                    break;

                case "FileHandling":
                case "BasicTools":
                case "AdvancedTools":
                case "Annotation":
                case "Collaboration":
                case "Specialty":
                case "Favorites":

                case "SubMenus":
                case "CT":
                case "CR":
                case "DX":
                case "ECG":
                case "EPS":
                case "ES":
                case "GM":
                case "HD":
                case "IO":
                case "IVUS":
                case "MR":
                case "MG":
                case "NM":
                case "PT":
                case "PX":
                case "RF":
                case "RG":
                case "SC":
                case "SM":
                case "US":
                case "XA":
                case "XC":
                    rV = this.MenuCommand;
                    break;
                case "ResetRadiusPreferences":
                    rV = this.ResetOrbitalPreferencesCommand;
                    break;
                default:
                    rV = this.ViewerCommand;
                    break;
            }

            return rV;
        }

        /// <summary>
        /// Returns the identifier unchanged unless it is one of the four listed, which are replaced
        /// by fixed strings. The result becomes the command parameter in both SetHokeys and
        /// SetupForUseInMenu, so changing a replacement changes what the shared command receives
        /// from both the menu and the keyboard.
        /// </summary>
        public string TranslateIdentifier(string commandIdentifier)
        {
            var rV = commandIdentifier;
            switch (commandIdentifier)
            {
                case "StudyBrowser_SeriesList":
                    rV = "StudyBrowser_ViewSeriesInformation";
                    break;
                case "StudyBrowser_RelatedStudiesList":
                    rV = "StudyBrowser_ViewPatientHistory";
                    break;

                    case "HangingProtocols":
                    rV = "\\\\StudyBrowser_SettingsManage hanging-protocols...";
                    break;
                case "StudyPresenters":
                    rV = "\\\\StudyBrowser_SettingsManage study presentation...";
                    break;
            }

            return rV;
        }

        /// <summary>
        /// Excludes three identifiers, including the separator marker. Every other identifier
        /// returns true, including a null one, which matches no case. The command itself must not
        /// be null because its identifier is read directly.
        /// </summary>
        public bool SupportsCommand(ICommandItem command)
        {
            switch (command.CommandIdentifier)
            {
                case "StudyForm_PatientCD":
                case "StudyBrowser_PatientCD":
                case "SEPARATOR":
                    return false;
            }
            return true;
        }

        public bool IsItemVisible(string tagName)
        {
            bool isVisible = this.VisibleTags.Contains(tagName);
            return isVisible;
        }

        /// <summary>
        /// Derives an icon key, then lets a fixed table override it. With three or more
        /// underscore-separated parts the first is dropped and the rest are rejoined, so
        /// "StudyForm_MPR_3D" becomes "MPR_3D" before the table maps it to "3D". With exactly two
        /// parts the second is kept without spaces, so "StudyBrowser_View Series" gives
        /// "ViewSeries". Without an underscore, or with null or empty input, the identifier is
        /// returned unchanged.
        /// </summary>
        public string IconName(string commandIdentifier)
        {
            if (string.IsNullOrEmpty(commandIdentifier))
            {
                return commandIdentifier;
            }
            var rV = commandIdentifier;

            string[] split = rV.Split('_');
            if (split.Length > 2) // Handle Three or more _, remove first, join second as a complete identifier
            {
                var list = new List<string>(split);
                list.RemoveAt(0); // remove first
                rV = string.Join("_", list.ToArray());
            }
            else if (split.Length == 2) // Remove first and spaces
            {
                rV = split[1].Replace(" ", string.Empty);
            }

            // The switch tests the original identifier, not the trimmed key, so these overrides
            // apply whatever the split produced.
            switch (commandIdentifier)
            {
                case "StudyForm_MPR":
                    rV = "3D";
                    break;
                case "StudyForm_MPR_3D":
                    rV = "3D";
                    break;
                case "StudyForm_PreviousSeries":
                    rV = "ArrowLeft_Blue";
                    break;
                case "StudyForm_NextSeries":
                    rV = "ArrowRight_Blue";
                    break;
                case "StudyForm_PreviousStudy":
                    rV = "ArrowLeft_Green";
                    break;
                case "StudyForm_NextStudy":
                    rV = "ArrowRight_Green";
                    break;
                case "StudyForm_PreviousPage":
                    rV = "ArrowLeft_Lavender";
                    break;
                case "StudyForm_NextPage":
                    rV = "ArrowRight_Lavender";
                    break;
                case "StudyForm_LaunchMammo":
                    rV = "Mammo";
                    break;
                case "StudyForm_OrthopedicTemplate":
                    rV = "Ortho";
                    break;
                case "Annotations":
                    rV = "Annotation";
                    break;
            }

            return rV;
        }

        /// <summary>
        /// Walks the command tree depth-first and adds one InputBinding for each item whose gesture
        /// text converts to a KeyGesture. Items with empty gesture text, or text that converts to
        /// something else, get no binding, but their children are still visited. Calling this twice
        /// on the same collection adds every binding twice.
        /// </summary>
        public void SetHokeys(List<CommandItem> commandItems, InputBindingCollection bindings)
        {
            var cnvtr = new KeyGestureConverter();
            foreach (var command in commandItems)
            {
                if (command.GestureText != string.Empty)
                {
                    var gesture =
                        cnvtr.ConvertFrom(command.GestureText) as KeyGesture;
                    if (gesture != null)
                    {
                        var binding = new InputBinding(
                            this.CommandMapping(command.CommandIdentifier),
                            gesture)
                                          {
                                              CommandParameter =
                                                  this.TranslateIdentifier(
                                                      command.CommandIdentifier)
                                          };
                        bindings.Add(binding);
                    }
                }

                if (command.ChildrenCommands != null && command.ChildrenCommands.Count > 0)
                {
                    SetHokeys(command.ChildrenCommands, bindings);
                }
            }
        }

        /// <summary>
        /// Reads the resource string named after the identifier with "_Hint" appended, so "Zoom"
        /// reads "Zoom_Hint"; ResourceManager.GetString returns null when no such entry exists.
        /// </summary>
        public string Hint(string commandIdentifier)
        {
            return Strings.ResourceManager.GetString(string.Format("{0}_Hint", commandIdentifier));
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates one instance of each command and an empty tag list, and every later mapping
        /// hands out these same objects.
        /// </summary>
        private void InitializeCommands()
        {
            this.ViewerCommand = new OrbitalMenuCommand();
            this.SubMenuCommand = new SubMenuCommand();
            this.MenuCommand = new MenuCommand();
            this.ResetOrbitalPreferencesCommand = new ResetOrbitalPreferencesCommand();
            this.VisibleTags = new List<string>();
        }

        #endregion
    }
}
