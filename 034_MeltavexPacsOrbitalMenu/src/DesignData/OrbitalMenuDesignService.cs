/*
 * Generates sample orbital-menu data from a fixed pool of command identifiers for design-time
 * views. One Random, seeded from the clock, drives every random choice. GenerateMasterList turns
 * each identifier in the pool into a fully populated item. The dummy generators draw identifiers
 * at random, so they can repeat, and the "mostly blank" ones set only the identifier. Display text
 * comes from splitting an identifier on '_', dropping any "StudyForm" or "StudyBrowser" segment
 * and joining the rest with no separator. Icons are looked up through the OrbitalCommandDataHelper
 * and OrbitalIconHelper singletons.
 */
using Meltavex.Pacs.OrbitalMenu.Commands;
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Models;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Meltavex.Pacs.OrbitalMenu.DesignData
{
    public static class OrbitalMenuDesignService
    {
        /// <summary>
        /// The tick count is cast to int, so only its low 32 bits seed the generator and separate
        /// runs get different sequences. This one instance is shared by every method in the class.
        /// </summary>
        static readonly Random _NumberGenerator = new Random((int)DateTime.Now.Ticks);

        /// <summary>
        /// Returns one item per pool entry, in pool order. Each item has a new OrbitalMenuCommand,
        /// uses its identifier as the command parameter, gets a random check state, and has no
        /// children and an empty gesture text.
        /// </summary>
        public static List<OrbitalMenuCommandItem> GenerateMasterList()
        {
            List<OrbitalMenuCommandItem> list = new List<OrbitalMenuCommandItem>();
            foreach (string item in CommandIdentifiers)
            {
                string displayText = "";
                // Example: "StudyForm_MPR_3D" splits into StudyForm, MPR and 3D and gives "MPR3D".
                // "HangingProtocols" has no '_' and stays whole.
                string[] words = item.Split('_');
                for(int i = 0; i < words.Length; i++)
                {
                    //we don't display the namespace prefix
                    if (words[i] != "StudyForm" && words[i] != "StudyBrowser")
                    {
                        // The filter checks every segment, not only the first.
                        // "StudyForm_PatientCD" and "StudyBrowser_PatientCD" both end up as
                        // "PatientCD", and the same happens for Route and Documents.
                        displayText += words[i];
                    }
                }
                list.Add(new OrbitalMenuCommandItem()
                {
                    CommandIdentifier = item,
                    CommandToRun = new OrbitalMenuCommand(),
                    CommandParameter = item,
                    DisplayText = displayText,
                    IconSource = OrbitalIconHelper.Instance.FindIconResource(OrbitalCommandDataHelper.Instance.IconName(item)),
                    IsChecked = _NumberGenerator.Next(2) > 0 ? true : false,
                    ChildrenCommands = new List<OrbitalMenuCommandItem>(),
                    GestureText = ""
                });
            }
            return list;
        }

        /// <summary>
        /// Each item is drawn on its own, so the list can contain repeats. A count of zero or less
        /// returns an empty list.
        /// </summary>
        public static List<OrbitalMenuCommandItem> GenerateDummyCommandItems(int count)
        {
            List<OrbitalMenuCommandItem> list = new List<OrbitalMenuCommandItem>();
            for (int i = 0; i < count; i++)
            {
                OrbitalMenuCommandItem item = GenerateDummyCommandItem();
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Shapes the item the same way as a master-list entry, but the identifier is picked at
        /// random from the pool.
        /// </summary>
        public static OrbitalMenuCommandItem GenerateDummyCommandItem()
        {
            string commandIdentifier = GetRandomCommandIdentifier();

            string displayText = "";
            string[] words = commandIdentifier.Split('_');
            for (int i = 0; i < words.Length; i++)
            {
                //we don't display the namespace prefix
                if (words[i] != "StudyForm" && words[i] != "StudyBrowser")
                {
                    displayText += words[i];
                }
            }
            return new OrbitalMenuCommandItem()
            {
                CommandIdentifier = commandIdentifier,
                CommandToRun = new OrbitalMenuCommand(),
                CommandParameter = commandIdentifier,
                DisplayText = displayText,
                IconSource = OrbitalIconHelper.Instance.FindIconResource(OrbitalCommandDataHelper.Instance.IconName(commandIdentifier)),
                IsChecked = _NumberGenerator.Next(2) > 0 ? true : false,
                ChildrenCommands = new List<OrbitalMenuCommandItem>(),
                GestureText = ""
            };
        }

        /// <summary>
        /// Same as GenerateDummyCommandItems, except each item carries only a random
        /// CommandIdentifier and every other property keeps the OrbitalMenuCommandItem default.
        /// </summary>
        public static List<OrbitalMenuCommandItem> GenerateMostlyBlankDummyCommandItems(int count)
        {
            List<OrbitalMenuCommandItem> list = new List<OrbitalMenuCommandItem>();
            for (int i = 0; i < count; i++)
            {
                OrbitalMenuCommandItem item = GenerateMostlyBlankDummyCommandItem();
                list.Add(item);
            }

            return list;
        }

        public static OrbitalMenuCommandItem GenerateMostlyBlankDummyCommandItem()
        {
            string commandIdentifier = GetRandomCommandIdentifier();
            return new OrbitalMenuCommandItem()
            {
                CommandIdentifier = commandIdentifier
            };
        }

        public static bool GetRandomBool()
        {
            // Next(1, 10) returns 1 to 9, and only 6, 7, 8 and 9 pass, so the result is true with
            // odds of 4 in 9, not even odds.
            return _NumberGenerator.Next(1, 10) > 5;
        }

        public static string GetRandomModality()
        {
            // Next(1, 24) returns 1 to 23. Each value is cast to Modality and formatted, and a
            // value with no named member formats as its number.
            return ((Modality)_NumberGenerator.Next(1,24)).ToString();
        }

        public static string GetRandomCommandIdentifier()
        {
            // The upper bound of Next is exclusive, so the index runs from 0 to Count - 1. The
            // pool is non-empty, so every call finds an entry.
            return CommandIdentifiers[_NumberGenerator.Next(0, CommandIdentifiers.Count)];
        }

        /// <summary>
        /// The identifier pool. Its order sets the order of GenerateMasterList, and its length
        /// bounds GetRandomCommandIdentifier. Most entries carry a StudyForm_ or StudyBrowser_
        /// prefix. A few have no prefix, and their whole identifier becomes the display text.
        /// </summary>
        static List<string> CommandIdentifiers = new List<string>()
        {
            "StudyBrowser_PatientCD",
            "StudyBrowser_RefreshLists",
            "StudyBrowser_Route",
            "StudyBrowser_Documents",
            "HangingProtocols",
            "StudyBrowser_OpenFromDirectory",
            "StudyBrowser_OpenFromFile",
            "StudyForm_About",
            "StudyForm_AddCriticalFindings",
            "StudyForm_AddStudyFindingRecord",
            "StudyForm_AddToKeyImages",
            "StudyForm_AdjustAll",
            "StudyForm_AdjustAutoWinLevel",
            "StudyForm_AdvancedAnalysis",
            "StudyForm_Aggregate",
            "StudyForm_AnnotationHistory",
            "StudyForm_ApplyNextLayout",
            "StudyForm_ApplyPreviousLayout",
            "StudyForm_Arrow",
            "StudyForm_AssignPassword",
            "StudyForm_AutoSync",
            "StudyForm_AutoWinLevel",
            "StudyForm_ByImageNumberAscending",
            "StudyForm_ByImageNumberDescending",
            "StudyForm_BySliceLocationAscending",
            "StudyForm_BySliceLocationDescending",
            "StudyForm_CalciumScoring",
            "StudyForm_CalibrateMeasurement",
            "StudyForm_Checkout",
            "StudyForm_ChooseImageLayout",
            "StudyForm_ChooseSeries",
            "StudyForm_ChooseSeriesLayout",
            "StudyForm_Cine",
            "StudyForm_Circle",
            "StudyForm_CloseAll",
            "StudyForm_CloseAllAndShowStudyBrowser",
            "StudyForm_CloseAndOpenNextWorklistItem",
            "StudyForm_CobbAngle",
            "StudyForm_Color",
            "StudyForm_ColorLUT1",
            "StudyForm_ColorLUT10",
            "StudyForm_ColorLUT11",
            "StudyForm_ColorLUT12",
            "StudyForm_ColorLUT13",
            "StudyForm_ColorLUT14",
            "StudyForm_ColorLUT2",
            "StudyForm_ColorLUT3",
            "StudyForm_ColorLUT4",
            "StudyForm_ColorLUT5",
            "StudyForm_ColorLUT6",
            "StudyForm_ColorLUT7",
            "StudyForm_ColorLUT8",
            "StudyForm_ColorLUT9",
            "StudyForm_Comments",
            "StudyForm_Coordinates",
            "StudyForm_CreateNewView",
            "StudyForm_CrossLocalize",
            "StudyForm_CustomizeToolbar",
            "StudyForm_Details",
            "StudyForm_DiagnosticDetails",
            "StudyForm_Dictate",
            "StudyForm_Documents",
            "StudyForm_EchocardiogramMeasurements",
            "StudyForm_EjectionFraction",
            "StudyForm_EjectionFractionAnnotation",
            "StudyForm_Ellipse",
            "StudyForm_EqualizeHistogram",
            "StudyForm_Erase",
            "StudyForm_EraseAll",
            "StudyForm_ExamReport",
            "StudyForm_Exit",
            "StudyForm_ExportToFile",
            "StudyForm_FavoriteView1",
            "StudyForm_FavoriteView10",
            "StudyForm_FavoriteView2",
            "StudyForm_FavoriteView3",
            "StudyForm_FavoriteView4",
            "StudyForm_FavoriteView5",
            "StudyForm_FavoriteView6",
            "StudyForm_FavoriteView7",
            "StudyForm_FavoriteView8",
            "StudyForm_FavoriteView9",
            "StudyForm_FavoriteViews",
            "StudyForm_FirstImage",
            "StudyForm_FlipHorizontal",
            "StudyForm_FlipVertical",
            "StudyForm_Font",
            "StudyForm_HideAll",
            "StudyForm_History",
            "StudyForm_ImageFusion",
            "StudyForm_Instructions",
            "StudyForm_Invert",
            "StudyForm_KeyImages",
            "StudyForm_LastImage",
            "StudyForm_LaunchCardio",
            "StudyForm_LaunchMammo",
            "StudyForm_LocalContrastEnhancement",
            "StudyForm_MagnifyDown",
            "StudyForm_MagnifyGlassSize",
            "StudyForm_MagnifyMode",
            "StudyForm_MagnifyUp",
            "StudyForm_ManageReports",
            "StudyForm_MarkReviewedCloseAllShowStudyBrowser",
            "StudyForm_MarkReviewedCloseAndOpenNextWorklistItem",
            "StudyForm_MeasureAngle",
            "StudyForm_MeasureArea",
            "StudyForm_MeasureLength",
            "StudyForm_MeasurePath",
            "StudyForm_Minimize",
            "StudyForm_MoveImages",
            "StudyForm_MoveNextZoomQuadrant",
            "StudyForm_MovePreviousZoomQuadrant",
            "StudyForm_MPR",
            "StudyForm_MPR_3D",
            "StudyForm_3D",
            "StudyForm_MREjectionFraction",
            "StudyForm_NextImage",
            "StudyForm_NextPage",
            "StudyForm_NextSeries",
            "StudyForm_NextStudy",
            "StudyForm_NextWorkspace",
            "StudyForm_OrthopedicTemplate",
            "StudyForm_PatientCD",
            "StudyForm_PatientHistory",
            "StudyForm_PeerReview",
            "StudyForm_Pen",
            "StudyForm_PercentStenosis",
            "StudyForm_Play",
            "StudyForm_Point",
            "StudyForm_Polygon",
            "StudyForm_PreviousImage",
            "StudyForm_PreviousPage",
            "StudyForm_PreviousSeries",
            "StudyForm_PreviousStudy",
            "StudyForm_PreviousWorkspace",
            "StudyForm_Print",
            "StudyForm_PriorityHigh",
            "StudyForm_PriorityLow",
            "StudyForm_PriorityMedium",
            "StudyForm_PriorityRoutine",
            "StudyForm_PriorityStat",
            "StudyForm_Record",
            "StudyForm_Rectangle",
            "StudyForm_Redo",
            "StudyForm_Reload",
            "StudyForm_RemoveFromKeyImages",
            "StudyForm_RemoveImage",
            "StudyForm_Research",
            "StudyForm_ResetColors",
            "StudyForm_ResetCursor",
            "StudyForm_ResetStatus",
            "StudyForm_ReverseCrossLocalize",
            "StudyForm_Reviewed",
            "StudyForm_RISInformation",
            "StudyForm_ROICircle",
            "StudyForm_ROIEllipse",
            "StudyForm_RoiFlowVolume",
            "StudyForm_ROIOverTime",
            "StudyForm_ROIPoint",
            "StudyForm_ROIPolygon",
            "StudyForm_ROIRectangle",
            "StudyForm_RotateLeft",
            "StudyForm_RotateRight",
            "StudyForm_Route",
            "StudyForm_SaveViewSettings",
            "StudyForm_SelectAllImages",
            "StudyForm_SelectAllSeries",
            "StudyForm_SeriesClose",
            "StudyForm_SeriesSplitHorizontal",
            "StudyForm_SeriesSplitVertical",
            "StudyForm_SetSync",
            "StudyForm_SetWinLevel",
            "StudyForm_SetWLPreset1",
            "StudyForm_SetWLPreset10",
            "StudyForm_SetWLPreset11",
            "StudyForm_SetWLPreset12",
            "StudyForm_SetWLPreset2",
            "StudyForm_SetWLPreset3",
            "StudyForm_SetWLPreset4",
            "StudyForm_SetWLPreset5",
            "StudyForm_SetWLPreset6",
            "StudyForm_SetWLPreset7",
            "StudyForm_SetWLPreset8",
            "StudyForm_SetWLPreset9",
            "StudyForm_Sharpen",
            "StudyForm_ShowAllSeries",
            "StudyForm_ShowScale",
            "StudyForm_ShowStudyBrowser",
            "StudyForm_Smooth",
            "StudyForm_Spine",
            "StudyForm_SRShowFindingCenter",
            "StudyForm_SRShowFindingOutline",
            "StudyForm_SRShowIndividualCalcifcations",
            "StudyForm_Stop",
            "StudyForm_StudyClose",
            "StudyForm_StudyCloseAndShowStudyBrowser",
            "StudyForm_StudyOfInterest",
            "StudyForm_StudySplitVertical",
            "StudyForm_StudyVerified",
            "StudyForm_Subtract",
            "StudyForm_SubtractMultiFrame",
            "StudyForm_TeachingFile",
            "StudyForm_Text",
            "StudyForm_Tiled",
            "StudyForm_TabarFilter",
            "StudyForm_Undo",
            "StudyForm_UndoCheckout",
            "StudyForm_UndoSelectAllImages",
            "StudyForm_UploadToMileNex",
            "StudyForm_UserManual",
            "StudyForm_UtilizationReview",
            "StudyForm_ViewStudyOnOtherWorkstation",
            "StudyForm_WhatsNew",
            "StudyForm_WLPreset1",
            "StudyForm_WLPreset10",
            "StudyForm_WLPreset11",
            "StudyForm_WLPreset12",
            "StudyForm_WLPreset2",
            "StudyForm_WLPreset3",
            "StudyForm_WLPreset4",
            "StudyForm_WLPreset5",
            "StudyForm_WLPreset6",
            "StudyForm_WLPreset7",
            "StudyForm_WLPreset8",
            "StudyForm_WLPreset9",
            "StudyForm_WorkspaceClose",
            "StudyForm_ZoomNone",
            "StudyForm_ZoomToFill",
            "StudyForm_ZoomToFit",
            "StudyForm_ZoomMap",
            "StudyPresenters"
        };

        /// <summary>
        /// Each channel gets Next(1, 32), an odd multiplier from 1 to 31, times 2 plus 50, which
        /// gives even values from 52 to 112. For example, a draw of 31 gives 112. Alpha is fully
        /// opaque, so the colors are opaque and fairly dark.
        /// </summary>
        private static Color GenerateColor()
        {
            byte a = 255;
            byte r = (byte)((_NumberGenerator.Next(1, 32) * 2) + 50);
            byte g = (byte)((_NumberGenerator.Next(1, 32) * 2) + 50);
            byte b = (byte)((_NumberGenerator.Next(1, 32) * 2) + 50);
            return Color.FromArgb(a, r, g, b);
        }
    }
}
