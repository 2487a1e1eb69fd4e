/*
 * Shows and edits the viewer's general preferences on one options page. OnLoad runs when the page
 * loads: it copies values from App.Instance.Preferences into the checkboxes, radio groups, track
 * bars and spinners, and hides controls that the user's permissions do not cover. OnSave copies
 * the values back and applies a few of them at once: the drag threshold, the annotation filters of
 * open studies, and orbital-menu keyboard handling. UpdateRelatedControls keeps dependent options
 * consistent and runs whenever certain checkboxes change. The mouse handlers on the left panel
 * show a tooltip over a disabled child, because a disabled control gets no mouse events of its
 * own.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Libraries.DicomControls;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;
using Meltavex.Security;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Options page whose controls mirror GeneralPreferences, OrbitalMenuPrefs and some
    /// study-browser settings. The controls are created and laid out from resources in
    /// InitializeComponent, and their values are moved in and out by OnLoad and OnSave.
    /// </summary>
    public class OptionsPageGeneral : OptionsPage
    {
        private CheckBox checkBoxAutoCheckoutOnOpen;
        private CheckBox autoSelectRelatedStudyCheck;
        private CheckBox autoSubtractCheck;
        private CheckBox autoShowCheck;
        private CheckBox smartLayoutCheck;
        private CheckBox checkBoxAutoReviewOnClose;
        /// <summary>
        /// Holds only promptBeforeReviewingCheck, so hiding this panel also hides its space in the
        /// layout.
        /// </summary>
        private Panel panel3;
        /// <summary>
        /// Wraps the hanging-protocol sync group, so the whole group can be hidden with one call
        /// when the permission is missing.
        /// </summary>
        private Panel syncHPPanel;
        private GroupBox autoSyncHPOptionsGB;
        private RadioButton syncHPRadio3;
        private RadioButton syncHPRadio2;
        private RadioButton syncHPRadio1;
        private Panel panelMouseScrollSensitivity;
        private Label labelMouseScrollSensitivity;
        private CheckBox autoSharpenCheck;
        private CheckBox addStudySplitCheck;
        private CheckBox resetFiltersCheck;
        private CheckBox showPatientHistoryCheck;
        private CheckBox showOtherUsersAnnotationsCheck;
        private CheckBox checkBoxShowHistoryWhenOpeningWithBarcode;
        private CheckBox promptBeforeReviewingCheck;
        private Panel panelLeft;
        private Panel panelRight;
        private CheckBox multipleReportWindowsCheck;
        private CheckBox showStudyNotesCheck;
        private Panel panelMinDragDist;
        private NumericUpDown minDragDistUpDown;
        private Label label1;
        private CheckBox allDiffFramesOfRefCheck;
        private CheckBox promptBeforeClearingWorklistCheck;
        private CheckBox promptBeforeExitingCheck;
        private CheckBox promptBeforeSavingCheck;
        private CheckBox promptBeforeReviewingUnviewedImagesCheck;
        private CheckBox useNewWorkspaceCheck;
        /// <summary>
        /// Holds promptForRelatedStudiesCheck and the empty panel7, and is hidden with it when the
        /// related-study permission is missing.
        /// </summary>
        private Panel panel6;
        private CheckBox promptForRelatedStudiesCheck;
        private Panel panel7;
        private CheckBox mostRecentStudiesCheck;
        /// <summary>
        /// Holds only checkBoxAutoReviewOnClose, and is hidden together with it.
        /// </summary>
        private Panel panel1;
        private CheckBox sortPriorityCheck;
        private Panel panelMouseWheellSensitivity;
        private Label labelMouseWheelSensitivity;
        private CheckBox _useDataSourceFiltersCheck;
        /// <summary>
        /// Range 1 to 20 with a large change of 1, so each keyboard or page step moves the value by
        /// exactly one.
        /// </summary>
        private TrackBar scrollSensitivityTrackBar;
        /// <summary>
        /// Range 1 to 15, narrower than the scroll track bar; OnLoad clamps stored values above 15
        /// down to 15.
        /// </summary>
        private TrackBar wheelSensitivityTrackBar;
        private CheckBox _showKeyImagesDialog;
        private CheckBox _resetCursorWithStudyClose;
        private CheckBox _autoRefreshStudyBrowserCheck;
        /// <summary>
        /// Stays null unless the site forces stat studies on top, so the mouse handlers check for
        /// null first. Its Tag records the control whose tooltip is showing, or null when none is
        /// shown.
        /// </summary>
        private ToolTip _sortPriorityToolTip;
        private CheckBox showRISInfoCheck;
        /// <summary>
        /// Enabled only while showRISInfoCheck is checked, so the fade and timeout settings are
        /// editable only when the info window is shown.
        /// </summary>
        private Panel risInfoTimeoutPanel;
        private NumericUpDown risInfoTimeoutUpDown;
        private Panel panel5;
        private Panel _panelMagnifyWindowSize;
        private ComboBox _magnifyWindowSizeCombo;
        private Label labelMagnifyWindowSize;
        private CheckBox fadeRISInfoCheck;
        private CheckBox _displaySpineLabelCrossReferencesCheckBox;
        private CheckBox showExamReportCheck;
        private CheckBox _autoLocalContrastEnhanceCRs;
        private CheckBox autoPositionCheck;
        private CheckBox _drawArrowHeadToTail;
        private CheckBox _enableTeachingFiles;
        private GroupBox closePrimaryStudyOptions;
        private RadioButton _rbClosePrimaryDoNothing;
        private RadioButton _rbClosePrimaryCloseComparisons;
        private RadioButton _rbClosePrimaryPromptForNew;
        private RadioButton _rbClosePrimaryAutoPromote;
        private GroupBox radiusMenuGroupBox;
        private RadioButton _rbRadiusPallet;
        private RadioButton _rbRadiusContext;
        private RadioButton _rbRadiusDisabled;
        private CheckBox _launchDicomEditorOnExport;
        private CheckBox _statAtTopInPatientHistory;

        private CheckBox checkBoxKeepStudySelectedInBrowser;
        /// <summary>
        /// Container for components that need disposing; Dispose releases it.
        /// </summary>
        private IContainer components;

        #region Constructor(s)

        /// <summary>
        /// All controls exist and resources are applied once this returns; preference values are
        /// only loaded later, in OnLoad.
        /// </summary>
        public OptionsPageGeneral()
        {
            InitializeComponent();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Disposes the component container only on an explicit dispose, not on finalization, and
        /// then lets the base class release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (OptionsPageGeneral));
            panelLeft = new Panel();
            checkBoxKeepStudySelectedInBrowser = new CheckBox();
            _statAtTopInPatientHistory = new CheckBox();
            _launchDicomEditorOnExport = new CheckBox();
            _resetCursorWithStudyClose = new CheckBox();
            _showKeyImagesDialog = new CheckBox();
            _useDataSourceFiltersCheck = new CheckBox();
            sortPriorityCheck = new CheckBox();
            mostRecentStudiesCheck = new CheckBox();
            multipleReportWindowsCheck = new CheckBox();
            _autoLocalContrastEnhanceCRs = new CheckBox();
            autoSharpenCheck = new CheckBox();
            addStudySplitCheck = new CheckBox();
            resetFiltersCheck = new CheckBox();
            showOtherUsersAnnotationsCheck = new CheckBox();
            showStudyNotesCheck = new CheckBox();
            checkBoxShowHistoryWhenOpeningWithBarcode = new CheckBox();
            showPatientHistoryCheck = new CheckBox();
            panel6 = new Panel();
            promptForRelatedStudiesCheck = new CheckBox();
            panel7 = new Panel();
            autoSelectRelatedStudyCheck = new CheckBox();
            useNewWorkspaceCheck = new CheckBox();
            panel3 = new Panel();
            promptBeforeReviewingCheck = new CheckBox();
            panel1 = new Panel();
            checkBoxAutoReviewOnClose = new CheckBox();
            checkBoxAutoCheckoutOnOpen = new CheckBox();
            autoSubtractCheck = new CheckBox();
            autoPositionCheck = new CheckBox();
            autoShowCheck = new CheckBox();
            smartLayoutCheck = new CheckBox();
            radiusMenuGroupBox = new GroupBox();
            _rbRadiusContext = new RadioButton();
            _rbRadiusPallet = new RadioButton();
            _rbRadiusDisabled = new RadioButton();
            syncHPPanel = new Panel();
            autoSyncHPOptionsGB = new GroupBox();
            syncHPRadio3 = new RadioButton();
            syncHPRadio2 = new RadioButton();
            syncHPRadio1 = new RadioButton();
            panelMouseScrollSensitivity = new Panel();
            scrollSensitivityTrackBar = new TrackBar();
            labelMouseScrollSensitivity = new Label();
            panelRight = new Panel();
            closePrimaryStudyOptions = new GroupBox();
            _rbClosePrimaryAutoPromote = new RadioButton();
            _rbClosePrimaryPromptForNew = new RadioButton();
            _rbClosePrimaryCloseComparisons = new RadioButton();
            _rbClosePrimaryDoNothing = new RadioButton();
            _drawArrowHeadToTail = new CheckBox();
            _enableTeachingFiles = new CheckBox();
            _panelMagnifyWindowSize = new Panel();
            _magnifyWindowSizeCombo = new ComboBox();
            labelMagnifyWindowSize = new Label();
            showExamReportCheck = new CheckBox();
            risInfoTimeoutPanel = new Panel();
            risInfoTimeoutUpDown = new NumericUpDown();
            fadeRISInfoCheck = new CheckBox();
            panel5 = new Panel();
            showRISInfoCheck = new CheckBox();
            _autoRefreshStudyBrowserCheck = new CheckBox();
            _displaySpineLabelCrossReferencesCheckBox = new CheckBox();
            allDiffFramesOfRefCheck = new CheckBox();
            promptBeforeClearingWorklistCheck = new CheckBox();
            promptBeforeExitingCheck = new CheckBox();
            promptBeforeSavingCheck = new CheckBox();
            promptBeforeReviewingUnviewedImagesCheck = new CheckBox();
            panelMouseWheellSensitivity = new Panel();
            wheelSensitivityTrackBar = new TrackBar();
            labelMouseWheelSensitivity = new Label();
            panelMinDragDist = new Panel();
            minDragDistUpDown = new NumericUpDown();
            label1 = new Label();
            panelLeft.SuspendLayout();
            panel6.SuspendLayout();
            panel3.SuspendLayout();
            panel1.SuspendLayout();
            radiusMenuGroupBox.SuspendLayout();
            syncHPPanel.SuspendLayout();
            autoSyncHPOptionsGB.SuspendLayout();
            panelMouseScrollSensitivity.SuspendLayout();
            ((ISupportInitialize) (scrollSensitivityTrackBar)).BeginInit();
            panelRight.SuspendLayout();
            closePrimaryStudyOptions.SuspendLayout();
            _panelMagnifyWindowSize.SuspendLayout();
            risInfoTimeoutPanel.SuspendLayout();
            ((ISupportInitialize) (risInfoTimeoutUpDown)).BeginInit();
            panelMouseWheellSensitivity.SuspendLayout();
            ((ISupportInitialize) (wheelSensitivityTrackBar)).BeginInit();
            panelMinDragDist.SuspendLayout();
            ((ISupportInitialize) (minDragDistUpDown)).BeginInit();
            SuspendLayout();
            // 
            // panelLeft
            // 
            panelLeft.Controls.Add(checkBoxKeepStudySelectedInBrowser);
            panelLeft.Controls.Add(_statAtTopInPatientHistory);
            panelLeft.Controls.Add(_launchDicomEditorOnExport);
            panelLeft.Controls.Add(_resetCursorWithStudyClose);
            panelLeft.Controls.Add(_showKeyImagesDialog);
            panelLeft.Controls.Add(_useDataSourceFiltersCheck);
            panelLeft.Controls.Add(sortPriorityCheck);
            panelLeft.Controls.Add(mostRecentStudiesCheck);
            panelLeft.Controls.Add(multipleReportWindowsCheck);
            panelLeft.Controls.Add(_autoLocalContrastEnhanceCRs);
            panelLeft.Controls.Add(autoSharpenCheck);
            panelLeft.Controls.Add(addStudySplitCheck);
            panelLeft.Controls.Add(resetFiltersCheck);
            panelLeft.Controls.Add(showOtherUsersAnnotationsCheck);
            panelLeft.Controls.Add(showStudyNotesCheck);
            panelLeft.Controls.Add(checkBoxShowHistoryWhenOpeningWithBarcode);
            panelLeft.Controls.Add(showPatientHistoryCheck);
            panelLeft.Controls.Add(panel6);
            panelLeft.Controls.Add(autoSelectRelatedStudyCheck);
            panelLeft.Controls.Add(useNewWorkspaceCheck);
            panelLeft.Controls.Add(panel3);
            panelLeft.Controls.Add(panel1);
            panelLeft.Controls.Add(checkBoxAutoCheckoutOnOpen);
            panelLeft.Controls.Add(autoSubtractCheck);
            panelLeft.Controls.Add(autoPositionCheck);
            panelLeft.Controls.Add(autoShowCheck);
            panelLeft.Controls.Add(smartLayoutCheck);
            resources.ApplyResources(panelLeft, "panelLeft");
            panelLeft.Name = "panelLeft";
            // 
            // checkBoxKeepStudySelectedInBrowser
            // 
            resources.ApplyResources(checkBoxKeepStudySelectedInBrowser, "checkBoxKeepStudySelectedInBrowser");
            checkBoxKeepStudySelectedInBrowser.Name = "checkBoxKeepStudySelectedInBrowser";
            checkBoxKeepStudySelectedInBrowser.UseVisualStyleBackColor = true;
            // 
            // _statAtTopInPatientHistory
            // 
            resources.ApplyResources(_statAtTopInPatientHistory, "_statAtTopInPatientHistory");
            _statAtTopInPatientHistory.Name = "_statAtTopInPatientHistory";
            _statAtTopInPatientHistory.UseVisualStyleBackColor = true;
            // 
            // _launchDicomEditorOnExport
            // 
            resources.ApplyResources(_launchDicomEditorOnExport, "_launchDicomEditorOnExport");
            _launchDicomEditorOnExport.Name = "_launchDicomEditorOnExport";
            _launchDicomEditorOnExport.UseVisualStyleBackColor = true;
            // 
            // _resetCursorWithStudyClose
            // 
            resources.ApplyResources(_resetCursorWithStudyClose, "_resetCursorWithStudyClose");
            _resetCursorWithStudyClose.Name = "_resetCursorWithStudyClose";
            _resetCursorWithStudyClose.UseVisualStyleBackColor = true;
            // 
            // _showKeyImagesDialog
            // 
            resources.ApplyResources(_showKeyImagesDialog, "_showKeyImagesDialog");
            _showKeyImagesDialog.Name = "_showKeyImagesDialog";
            _showKeyImagesDialog.UseVisualStyleBackColor = true;
            // 
            // _useDataSourceFiltersCheck
            // 
            resources.ApplyResources(_useDataSourceFiltersCheck, "_useDataSourceFiltersCheck");
            _useDataSourceFiltersCheck.Name = "_useDataSourceFiltersCheck";
            _useDataSourceFiltersCheck.UseVisualStyleBackColor = true;
            // 
            // sortPriorityCheck
            // 
            resources.ApplyResources(sortPriorityCheck, "sortPriorityCheck");
            sortPriorityCheck.Name = "sortPriorityCheck";
            sortPriorityCheck.UseVisualStyleBackColor = true;
            // 
            // mostRecentStudiesCheck
            // 
            resources.ApplyResources(mostRecentStudiesCheck, "mostRecentStudiesCheck");
            mostRecentStudiesCheck.Name = "mostRecentStudiesCheck";
            mostRecentStudiesCheck.UseVisualStyleBackColor = true;
            // 
            // multipleReportWindowsCheck
            // 
            resources.ApplyResources(multipleReportWindowsCheck, "multipleReportWindowsCheck");
            multipleReportWindowsCheck.Name = "multipleReportWindowsCheck";
            // 
            // _autoLocalContrastEnhanceCRs
            // 
            resources.ApplyResources(_autoLocalContrastEnhanceCRs, "_autoLocalContrastEnhanceCRs");
            _autoLocalContrastEnhanceCRs.Name = "_autoLocalContrastEnhanceCRs";
            _autoLocalContrastEnhanceCRs.UseVisualStyleBackColor = true;
            // 
            // autoSharpenCheck
            // 
            resources.ApplyResources(autoSharpenCheck, "autoSharpenCheck");
            autoSharpenCheck.Name = "autoSharpenCheck";
            // 
            // addStudySplitCheck
            // 
            resources.ApplyResources(addStudySplitCheck, "addStudySplitCheck");
            addStudySplitCheck.Name = "addStudySplitCheck";
            // 
            // resetFiltersCheck
            // 
            resources.ApplyResources(resetFiltersCheck, "resetFiltersCheck");
            resetFiltersCheck.Name = "resetFiltersCheck";
            // 
            // showOtherUsersAnnotationsCheck
            // 
            resources.ApplyResources(showOtherUsersAnnotationsCheck, "showOtherUsersAnnotationsCheck");
            showOtherUsersAnnotationsCheck.Name = "showOtherUsersAnnotationsCheck";
            // 
            // showStudyNotesCheck
            // 
            resources.ApplyResources(showStudyNotesCheck, "showStudyNotesCheck");
            showStudyNotesCheck.Name = "showStudyNotesCheck";
            // 
            // checkBoxShowHistoryWhenOpeningWithBarcode
            // 
            resources.ApplyResources(checkBoxShowHistoryWhenOpeningWithBarcode, "checkBoxShowHistoryWhenOpeningWithBarcode");
            checkBoxShowHistoryWhenOpeningWithBarcode.Name = "checkBoxShowHistoryWhenOpeningWithBarcode";
            // 
            // showPatientHistoryCheck
            // 
            resources.ApplyResources(showPatientHistoryCheck, "showPatientHistoryCheck");
            showPatientHistoryCheck.Name = "showPatientHistoryCheck";
            // 
            // panel6
            // 
            panel6.Controls.Add(promptForRelatedStudiesCheck);
            panel6.Controls.Add(panel7);
            resources.ApplyResources(panel6, "panel6");
            panel6.Name = "panel6";
            // 
            // promptForRelatedStudiesCheck
            // 
            resources.ApplyResources(promptForRelatedStudiesCheck, "promptForRelatedStudiesCheck");
            promptForRelatedStudiesCheck.Name = "promptForRelatedStudiesCheck";
            // 
            // panel7
            // 
            resources.ApplyResources(panel7, "panel7");
            panel7.Name = "panel7";
            // 
            // autoSelectRelatedStudyCheck
            // 
            resources.ApplyResources(autoSelectRelatedStudyCheck, "autoSelectRelatedStudyCheck");
            autoSelectRelatedStudyCheck.Name = "autoSelectRelatedStudyCheck";
            autoSelectRelatedStudyCheck.CheckedChanged += OnRelatedControlChanged;
            // 
            // useNewWorkspaceCheck
            // 
            resources.ApplyResources(useNewWorkspaceCheck, "useNewWorkspaceCheck");
            useNewWorkspaceCheck.Name = "useNewWorkspaceCheck";
            // 
            // panel3
            // 
            panel3.Controls.Add(promptBeforeReviewingCheck);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // 
            // promptBeforeReviewingCheck
            // 
            resources.ApplyResources(promptBeforeReviewingCheck, "promptBeforeReviewingCheck");
            promptBeforeReviewingCheck.Name = "promptBeforeReviewingCheck";
            // 
            // panel1
            // 
            panel1.Controls.Add(checkBoxAutoReviewOnClose);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // checkBoxAutoReviewOnClose
            // 
            resources.ApplyResources(checkBoxAutoReviewOnClose, "checkBoxAutoReviewOnClose");
            checkBoxAutoReviewOnClose.Name = "checkBoxAutoReviewOnClose";
            checkBoxAutoReviewOnClose.CheckedChanged += OnRelatedControlChanged;
            // 
            // checkBoxAutoCheckoutOnOpen
            // 
            resources.ApplyResources(checkBoxAutoCheckoutOnOpen, "checkBoxAutoCheckoutOnOpen");
            checkBoxAutoCheckoutOnOpen.Name = "checkBoxAutoCheckoutOnOpen";
            checkBoxAutoCheckoutOnOpen.CheckedChanged += OnRelatedControlChanged;
            // 
            // autoSubtractCheck
            // 
            resources.ApplyResources(autoSubtractCheck, "autoSubtractCheck");
            autoSubtractCheck.Name = "autoSubtractCheck";
            // 
            // autoPositionCheck
            // 
            resources.ApplyResources(autoPositionCheck, "autoPositionCheck");
            autoPositionCheck.Name = "autoPositionCheck";
            autoPositionCheck.UseVisualStyleBackColor = true;
            // 
            // autoShowCheck
            // 
            resources.ApplyResources(autoShowCheck, "autoShowCheck");
            autoShowCheck.Name = "autoShowCheck";
            // 
            // smartLayoutCheck
            // 
            resources.ApplyResources(smartLayoutCheck, "smartLayoutCheck");
            smartLayoutCheck.Name = "smartLayoutCheck";
            // 
            // radiusMenuGroupBox
            // 
            radiusMenuGroupBox.Controls.Add(_rbRadiusContext);
            radiusMenuGroupBox.Controls.Add(_rbRadiusPallet);
            radiusMenuGroupBox.Controls.Add(_rbRadiusDisabled);
            resources.ApplyResources(radiusMenuGroupBox, "radiusMenuGroupBox");
            radiusMenuGroupBox.Name = "radiusMenuGroupBox";
            radiusMenuGroupBox.TabStop = false;
            // 
            // _rbRadiusContext
            // 
            resources.ApplyResources(_rbRadiusContext, "_rbRadiusContext");
            _rbRadiusContext.Name = "_rbRadiusContext";
            _rbRadiusContext.UseVisualStyleBackColor = true;
            // 
            // _rbRadiusPallet
            // 
            resources.ApplyResources(_rbRadiusPallet, "_rbRadiusPallet");
            _rbRadiusPallet.Name = "_rbRadiusPallet";
            _rbRadiusPallet.UseVisualStyleBackColor = true;
            // 
            // _rbRadiusDisabled
            // 
            resources.ApplyResources(_rbRadiusDisabled, "_rbRadiusDisabled");
            _rbRadiusDisabled.Name = "_rbRadiusDisabled";
            _rbRadiusDisabled.UseVisualStyleBackColor = true;
            // 
            // syncHPPanel
            // 
            syncHPPanel.Controls.Add(autoSyncHPOptionsGB);
            resources.ApplyResources(syncHPPanel, "syncHPPanel");
            syncHPPanel.Name = "syncHPPanel";
            // 
            // autoSyncHPOptionsGB
            // 
            autoSyncHPOptionsGB.BackColor = SystemColors.Control;
            autoSyncHPOptionsGB.Controls.Add(syncHPRadio3);
            autoSyncHPOptionsGB.Controls.Add(syncHPRadio2);
            autoSyncHPOptionsGB.Controls.Add(syncHPRadio1);
            resources.ApplyResources(autoSyncHPOptionsGB, "autoSyncHPOptionsGB");
            autoSyncHPOptionsGB.Name = "autoSyncHPOptionsGB";
            autoSyncHPOptionsGB.TabStop = false;
            // 
            // syncHPRadio3
            // 
            resources.ApplyResources(syncHPRadio3, "syncHPRadio3");
            syncHPRadio3.Name = "syncHPRadio3";
            // 
            // syncHPRadio2
            // 
            resources.ApplyResources(syncHPRadio2, "syncHPRadio2");
            syncHPRadio2.Name = "syncHPRadio2";
            // 
            // syncHPRadio1
            // 
            resources.ApplyResources(syncHPRadio1, "syncHPRadio1");
            syncHPRadio1.Name = "syncHPRadio1";
            // 
            // panelMouseScrollSensitivity
            // 
            panelMouseScrollSensitivity.Controls.Add(scrollSensitivityTrackBar);
            panelMouseScrollSensitivity.Controls.Add(labelMouseScrollSensitivity);
            resources.ApplyResources(panelMouseScrollSensitivity, "panelMouseScrollSensitivity");
            panelMouseScrollSensitivity.Name = "panelMouseScrollSensitivity";
            // 
            // scrollSensitivityTrackBar
            // 
            resources.ApplyResources(scrollSensitivityTrackBar, "scrollSensitivityTrackBar");
            scrollSensitivityTrackBar.LargeChange = 1;
            scrollSensitivityTrackBar.Maximum = 20;
            scrollSensitivityTrackBar.Minimum = 1;
            scrollSensitivityTrackBar.Name = "scrollSensitivityTrackBar";
            scrollSensitivityTrackBar.TickStyle = TickStyle.None;
            scrollSensitivityTrackBar.Value = 1;
            // 
            // labelMouseScrollSensitivity
            // 
            resources.ApplyResources(labelMouseScrollSensitivity, "labelMouseScrollSensitivity");
            labelMouseScrollSensitivity.Name = "labelMouseScrollSensitivity";
            // 
            // panelRight
            // 
            panelRight.Controls.Add(radiusMenuGroupBox);
            panelRight.Controls.Add(closePrimaryStudyOptions);
            panelRight.Controls.Add(_drawArrowHeadToTail);
            panelRight.Controls.Add(_enableTeachingFiles);
            panelRight.Controls.Add(_panelMagnifyWindowSize);
            panelRight.Controls.Add(showExamReportCheck);
            panelRight.Controls.Add(risInfoTimeoutPanel);
            panelRight.Controls.Add(showRISInfoCheck);
            panelRight.Controls.Add(_autoRefreshStudyBrowserCheck);
            panelRight.Controls.Add(_displaySpineLabelCrossReferencesCheckBox);
            panelRight.Controls.Add(allDiffFramesOfRefCheck);
            panelRight.Controls.Add(promptBeforeClearingWorklistCheck);
            panelRight.Controls.Add(promptBeforeExitingCheck);
            panelRight.Controls.Add(promptBeforeSavingCheck);
            panelRight.Controls.Add(promptBeforeReviewingUnviewedImagesCheck);
            panelRight.Controls.Add(panelMouseWheellSensitivity);
            panelRight.Controls.Add(panelMinDragDist);
            panelRight.Controls.Add(panelMouseScrollSensitivity);
            panelRight.Controls.Add(syncHPPanel);
            resources.ApplyResources(panelRight, "panelRight");
            panelRight.Name = "panelRight";
            // 
            // closePrimaryStudyOptions
            // 
            closePrimaryStudyOptions.Controls.Add(_rbClosePrimaryAutoPromote);
            closePrimaryStudyOptions.Controls.Add(_rbClosePrimaryPromptForNew);
            closePrimaryStudyOptions.Controls.Add(_rbClosePrimaryCloseComparisons);
            closePrimaryStudyOptions.Controls.Add(_rbClosePrimaryDoNothing);
            resources.ApplyResources(closePrimaryStudyOptions, "closePrimaryStudyOptions");
            closePrimaryStudyOptions.Name = "closePrimaryStudyOptions";
            closePrimaryStudyOptions.TabStop = false;
            // 
            // _rbClosePrimaryAutoPromote
            // 
            resources.ApplyResources(_rbClosePrimaryAutoPromote, "_rbClosePrimaryAutoPromote");
            _rbClosePrimaryAutoPromote.Name = "_rbClosePrimaryAutoPromote";
            _rbClosePrimaryAutoPromote.TabStop = true;
            _rbClosePrimaryAutoPromote.UseVisualStyleBackColor = true;
            // 
            // _rbClosePrimaryPromptForNew
            // 
            resources.ApplyResources(_rbClosePrimaryPromptForNew, "_rbClosePrimaryPromptForNew");
            _rbClosePrimaryPromptForNew.Name = "_rbClosePrimaryPromptForNew";
            _rbClosePrimaryPromptForNew.TabStop = true;
            _rbClosePrimaryPromptForNew.UseVisualStyleBackColor = true;
            // 
            // _rbClosePrimaryCloseComparisons
            // 
            resources.ApplyResources(_rbClosePrimaryCloseComparisons, "_rbClosePrimaryCloseComparisons");
            _rbClosePrimaryCloseComparisons.Name = "_rbClosePrimaryCloseComparisons";
            _rbClosePrimaryCloseComparisons.TabStop = true;
            _rbClosePrimaryCloseComparisons.UseVisualStyleBackColor = true;
            // 
            // _rbClosePrimaryDoNothing
            // 
            resources.ApplyResources(_rbClosePrimaryDoNothing, "_rbClosePrimaryDoNothing");
            _rbClosePrimaryDoNothing.Name = "_rbClosePrimaryDoNothing";
            _rbClosePrimaryDoNothing.TabStop = true;
            _rbClosePrimaryDoNothing.UseVisualStyleBackColor = true;
            // 
            // _drawArrowHeadToTail
            // 
            resources.ApplyResources(_drawArrowHeadToTail, "_drawArrowHeadToTail");
            _drawArrowHeadToTail.Name = "_drawArrowHeadToTail";
            _drawArrowHeadToTail.UseVisualStyleBackColor = true;
            // 
            // _enableTeachingFiles
            // 
            resources.ApplyResources(_enableTeachingFiles, "_enableTeachingFiles");
            _enableTeachingFiles.Name = "_enableTeachingFiles";
            _enableTeachingFiles.UseVisualStyleBackColor = true;
            // 
            // _panelMagnifyWindowSize
            // 
            _panelMagnifyWindowSize.Controls.Add(_magnifyWindowSizeCombo);
            _panelMagnifyWindowSize.Controls.Add(labelMagnifyWindowSize);
            resources.ApplyResources(_panelMagnifyWindowSize, "_panelMagnifyWindowSize");
            _panelMagnifyWindowSize.Name = "_panelMagnifyWindowSize";
            // 
            // _magnifyWindowSizeCombo
            // 
            _magnifyWindowSizeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            _magnifyWindowSizeCombo.FormattingEnabled = true;
            resources.ApplyResources(_magnifyWindowSizeCombo, "_magnifyWindowSizeCombo");
            _magnifyWindowSizeCombo.Name = "_magnifyWindowSizeCombo";
            // 
            // labelMagnifyWindowSize
            // 
            resources.ApplyResources(labelMagnifyWindowSize, "labelMagnifyWindowSize");
            labelMagnifyWindowSize.Name = "labelMagnifyWindowSize";
            // 
            // showExamReportCheck
            // 
            resources.ApplyResources(showExamReportCheck, "showExamReportCheck");
            showExamReportCheck.Name = "showExamReportCheck";
            showExamReportCheck.UseVisualStyleBackColor = true;
            // 
            // risInfoTimeoutPanel
            // 
            risInfoTimeoutPanel.Controls.Add(risInfoTimeoutUpDown);
            risInfoTimeoutPanel.Controls.Add(fadeRISInfoCheck);
            risInfoTimeoutPanel.Controls.Add(panel5);
            resources.ApplyResources(risInfoTimeoutPanel, "risInfoTimeoutPanel");
            risInfoTimeoutPanel.Name = "risInfoTimeoutPanel";
            // 
            // risInfoTimeoutUpDown
            // 
            resources.ApplyResources(risInfoTimeoutUpDown, "risInfoTimeoutUpDown");
            risInfoTimeoutUpDown.Name = "risInfoTimeoutUpDown";
            // 
            // fadeRISInfoCheck
            // 
            resources.ApplyResources(fadeRISInfoCheck, "fadeRISInfoCheck");
            fadeRISInfoCheck.Name = "fadeRISInfoCheck";
            fadeRISInfoCheck.UseVisualStyleBackColor = true;
            // 
            // panel5
            // 
            resources.ApplyResources(panel5, "panel5");
            panel5.Name = "panel5";
            // 
            // showRISInfoCheck
            // 
            resources.ApplyResources(showRISInfoCheck, "showRISInfoCheck");
            showRISInfoCheck.Name = "showRISInfoCheck";
            showRISInfoCheck.CheckedChanged += OnRelatedControlChanged;
            // 
            // _autoRefreshStudyBrowserCheck
            // 
            resources.ApplyResources(_autoRefreshStudyBrowserCheck, "_autoRefreshStudyBrowserCheck");
            _autoRefreshStudyBrowserCheck.Name = "_autoRefreshStudyBrowserCheck";
            _autoRefreshStudyBrowserCheck.UseVisualStyleBackColor = true;
            // 
            // _displaySpineLabelCrossReferencesCheckBox
            // 
            resources.ApplyResources(_displaySpineLabelCrossReferencesCheckBox, "_displaySpineLabelCrossReferencesCheckBox");
            _displaySpineLabelCrossReferencesCheckBox.Name = "_displaySpineLabelCrossReferencesCheckBox";
            _displaySpineLabelCrossReferencesCheckBox.UseVisualStyleBackColor = true;
            // 
            // allDiffFramesOfRefCheck
            // 
            resources.ApplyResources(allDiffFramesOfRefCheck, "allDiffFramesOfRefCheck");
            allDiffFramesOfRefCheck.Name = "allDiffFramesOfRefCheck";
            // 
            // promptBeforeClearingWorklistCheck
            // 
            resources.ApplyResources(promptBeforeClearingWorklistCheck, "promptBeforeClearingWorklistCheck");
            promptBeforeClearingWorklistCheck.Name = "promptBeforeClearingWorklistCheck";
            // 
            // promptBeforeExitingCheck
            // 
            resources.ApplyResources(promptBeforeExitingCheck, "promptBeforeExitingCheck");
            promptBeforeExitingCheck.Name = "promptBeforeExitingCheck";
            // 
            // promptBeforeSavingCheck
            // 
            resources.ApplyResources(promptBeforeSavingCheck, "promptBeforeSavingCheck");
            promptBeforeSavingCheck.Name = "promptBeforeSavingCheck";
            // 
            // promptBeforeReviewingUnviewedImagesCheck
            // 
            resources.ApplyResources(promptBeforeReviewingUnviewedImagesCheck, "promptBeforeReviewingUnviewedImagesCheck");
            promptBeforeReviewingUnviewedImagesCheck.Name = "promptBeforeReviewingUnviewedImagesCheck";
            // 
            // panelMouseWheellSensitivity
            // 
            panelMouseWheellSensitivity.Controls.Add(wheelSensitivityTrackBar);
            panelMouseWheellSensitivity.Controls.Add(labelMouseWheelSensitivity);
            resources.ApplyResources(panelMouseWheellSensitivity, "panelMouseWheellSensitivity");
            panelMouseWheellSensitivity.Name = "panelMouseWheellSensitivity";
            // 
            // wheelSensitivityTrackBar
            // 
            resources.ApplyResources(wheelSensitivityTrackBar, "wheelSensitivityTrackBar");
            wheelSensitivityTrackBar.LargeChange = 1;
            wheelSensitivityTrackBar.Maximum = 15;
            wheelSensitivityTrackBar.Minimum = 1;
            wheelSensitivityTrackBar.Name = "wheelSensitivityTrackBar";
            wheelSensitivityTrackBar.TickStyle = TickStyle.None;
            wheelSensitivityTrackBar.Value = 1;
            // 
            // labelMouseWheelSensitivity
            // 
            resources.ApplyResources(labelMouseWheelSensitivity, "labelMouseWheelSensitivity");
            labelMouseWheelSensitivity.Name = "labelMouseWheelSensitivity";
            // 
            // panelMinDragDist
            // 
            panelMinDragDist.Controls.Add(minDragDistUpDown);
            panelMinDragDist.Controls.Add(label1);
            resources.ApplyResources(panelMinDragDist, "panelMinDragDist");
            panelMinDragDist.Name = "panelMinDragDist";
            // 
            // minDragDistUpDown
            // 
            resources.ApplyResources(minDragDistUpDown, "minDragDistUpDown");
            minDragDistUpDown.Minimum = new decimal(new int[] {1, 0, 0, 0});
            minDragDistUpDown.Name = "minDragDistUpDown";
            minDragDistUpDown.Value = new decimal(new int[] {9, 0, 0, 0});
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // OptionsPageGeneral
            // 
            Controls.Add(panelRight);
            Controls.Add(panelLeft);
            Name = "OptionsPageGeneral";
            resources.ApplyResources(this, "$this");
            Title = Strings.R_OptionsPageGeneral0001;
            Load += OnLoad;
            panelLeft.MouseMove += PanelLeftOnMouseMove;
            panelLeft.MouseLeave += PanelLeftOnMouseLeave;
            panelLeft.ResumeLayout(false);
            panelLeft.PerformLayout();
            panel6.ResumeLayout(false);
            panel3.ResumeLayout(false);
            panel1.ResumeLayout(false);
            radiusMenuGroupBox.ResumeLayout(false);
            syncHPPanel.ResumeLayout(false);
            autoSyncHPOptionsGB.ResumeLayout(false);
            autoSyncHPOptionsGB.PerformLayout();
            panelMouseScrollSensitivity.ResumeLayout(false);
            panelMouseScrollSensitivity.PerformLayout();
            ((ISupportInitialize) (scrollSensitivityTrackBar)).EndInit();
            panelRight.ResumeLayout(false);
            closePrimaryStudyOptions.ResumeLayout(false);
            closePrimaryStudyOptions.PerformLayout();
            _panelMagnifyWindowSize.ResumeLayout(false);
            _panelMagnifyWindowSize.PerformLayout();
            risInfoTimeoutPanel.ResumeLayout(false);
            ((ISupportInitialize) (risInfoTimeoutUpDown)).EndInit();
            panelMouseWheellSensitivity.ResumeLayout(false);
            ((ISupportInitialize) (wheelSensitivityTrackBar)).EndInit();
            panelMinDragDist.ResumeLayout(false);
            panelMinDragDist.PerformLayout();
            ((ISupportInitialize) (minDragDistUpDown)).EndInit();
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Hides the tooltip that PanelLeftOnMouseMove showed when the pointer leaves the left
        /// panel. It clears the Tag so that the next hover over a disabled control shows the
        /// tooltip again.
        /// </summary>
        private void PanelLeftOnMouseLeave(object sender, EventArgs eventArgs)
        {
            if (_sortPriorityToolTip == null) return;
            // Tag is null when no tooltip is showing, so there is nothing to hide.
            Control previousControl = _sortPriorityToolTip.Tag as Control;
            if (previousControl != null)
            {
                _sortPriorityToolTip.Hide(previousControl);
                _sortPriorityToolTip.Tag = null;
            }
        }

        /// <summary>
        /// Shows the tooltip of a disabled child of the left panel while the pointer is over it. A
        /// disabled control raises no mouse events, so the hit test is done on the parent panel.
        /// Example: with the site override on, sortPriorityCheck is disabled; moving over it shows
        /// the override text, and moving onto an enabled child or empty space hides it.
        /// </summary>
        private void PanelLeftOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            Panel panel = sender as Panel;
            if (panel == null || _sortPriorityToolTip == null) return;
            // The mouse location is in panel coordinates, so GetChildAtPoint finds the direct
            // child under the pointer, or null over empty space.
            Control control = panel.GetChildAtPoint( mouseEventArgs.Location );
            if (control != null && !control.Enabled)
            {
                // A non-null Tag means a tooltip is already up, so it is not shown again on every
                // mouse move, which would make it flicker.
                if (control.Visible && _sortPriorityToolTip.Tag == null)
                {
                    string toolTipText = _sortPriorityToolTip.GetToolTip(control);
                    // Places the tooltip 10 pixels in from the control's left edge and 2 pixels
                    // below its bottom edge, so the text does not cover the control.
                    _sortPriorityToolTip.Show( toolTipText, control, 10, control.Height + 2 );
                    _sortPriorityToolTip.Tag = control;
                }
            }
            else
            {
                // The pointer is over an enabled control or over empty space, so any tooltip shown
                // for a disabled control is removed.
                control = _sortPriorityToolTip.Tag as Control;
                if (control != null)
                {
                    _sortPriorityToolTip.Hide(control);
                    _sortPriorityToolTip.Tag = null;
                }
            }
        }

        /// <summary>
        /// Fills every control from the current preferences. Permission checks only hide or disable
        /// controls; the stored value is still loaded into each one afterwards, so a hidden option
        /// keeps its value through OnSave.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            // Clearing first keeps the list from doubling if the page is loaded again.
            _magnifyWindowSizeCombo.Items.Clear();
            foreach (GeneralPreferences.MagnifyGlassSize t in Enum.GetValues(typeof(GeneralPreferences.MagnifyGlassSize)))
            {
                _magnifyWindowSizeCombo.Items.Add(new EnumComboBoxItem<GeneralPreferences.MagnifyGlassSize>(t));
            }
            // ComboBox finds the item to select by equality, not by reference, because this
            // creates a new wrapper rather than reusing one of the items added above.
            _magnifyWindowSizeCombo.SelectedItem = new EnumComboBoxItem<GeneralPreferences.MagnifyGlassSize>(
                App.Instance.Preferences.General.magnifyGlassSize);
            smartLayoutCheck.Checked = App.Instance.Preferences.General.SmartLayout;
            autoShowCheck.Checked = App.Instance.Preferences.General.AutoHideStudyBrowser;
            autoPositionCheck.Checked = App.Instance.Preferences.General.AutoPositionStudyBrowser;
            checkBoxKeepStudySelectedInBrowser.Checked =
                App.Instance.Preferences.General.MainFormPreferences.StudyBrowserControlPreferences.
                    KeepCurrentSelectionInFilterResults;
            autoSubtractCheck.Checked = App.Instance.Preferences.General.AutoSubtract;
            showOtherUsersAnnotationsCheck.Checked = App.Instance.Preferences.General.ShowOtherUsersAnnotations;
                                
            // Mode 0 maps to the pallet style and 1 to the context style. Any other value, such as
            // the -1 that OnSave writes when disabled, selects Disabled.
            if (App.Instance.Preferences.OrbitalMenuPrefs.Mode == 0)
            {
                _rbRadiusPallet.Checked = true;
            }
            else if (App.Instance.Preferences.OrbitalMenuPrefs.Mode == 1)
            {
                _rbRadiusContext.Checked = true;
            }
            else
            {
                _rbRadiusDisabled.Checked = true;
            }

            // Only the upper bound is clamped. Example: a stored scroll sensitivity of 25 shows as
            // 20, and a stored 7 shows as 7.
            scrollSensitivityTrackBar.Value = Math.Min(scrollSensitivityTrackBar.Maximum, App.Instance.Preferences.General.MouseScrollSensitivity);
            wheelSensitivityTrackBar.Value = Math.Min(wheelSensitivityTrackBar.Maximum, App.Instance.Preferences.General.MouseWheelSensitivity);

            // Each permission check here hides a control only when the user has neither the
            // general read-studies permission nor the specific permission for that feature.
            if (!App.Instance.IsAuthorized(NovaPacsPermission.PacsViewerReadStudies) &&
                !App.Instance.IsAuthorized(NovaPacsPermission.Secondary_Clearing_Wksp__Cleared_FCC))
            {
                // The chained assignment evaluates right to left: Checked becomes false, then
                // Visible and Enabled take that same false.
                showStudyNotesCheck.Enabled = showStudyNotesCheck.Visible = showStudyNotesCheck.Checked = false;
            }
            showStudyNotesCheck.Checked = App.Instance.Preferences.General.ShowCommentsFormAutomatically;

            if (!App.Instance.IsAuthorized(NovaPacsPermission.PacsViewerReadStudies) &&
                !App.Instance.IsAuthorized(NovaPacsPermission.Comparison_ClearinghSuggested_Studies__Display_Related_Studies))
            {
                autoSelectRelatedStudyCheck.Enabled = autoSelectRelatedStudyCheck.Visible = false;
                promptForRelatedStudiesCheck.Enabled = promptForRelatedStudiesCheck.Visible = false;
                panel6.Visible = false;
            }
            // Setting Checked raises CheckedChanged only when the value actually changes, so
            // UpdateRelatedControls may or may not run at this point.
            autoSelectRelatedStudyCheck.Checked = App.Instance.Preferences.General.AutoDisplayOld;
            promptForRelatedStudiesCheck.Checked = App.Instance.Preferences.General.PromptForRelatedStudies;

            if (!App.Instance.IsAuthorized(NovaPacsPermission.PacsViewerReadStudies) &&
                !App.Instance.IsAuthorized(NovaPacsPermission.Checkout_Review_Wksp__Checkout_Studies_When_Launching_Viewer))
            {
                checkBoxAutoCheckoutOnOpen.Enabled = checkBoxAutoCheckoutOnOpen.Visible = false;
                panel1.Visible = false;
                panel3.Visible = false;
                checkBoxAutoReviewOnClose.Enabled = checkBoxAutoReviewOnClose.Visible = false;
                promptBeforeReviewingCheck.Enabled = promptBeforeReviewingCheck.Visible = false;
                promptBeforeReviewingUnviewedImagesCheck.Enabled = promptBeforeReviewingUnviewedImagesCheck.Visible = false;
            }
            checkBoxAutoCheckoutOnOpen.Checked = App.Instance.Preferences.General.AutoCheckoutOnOpen;
            checkBoxAutoReviewOnClose.Checked = App.Instance.Preferences.General.AutoReviewOnClose;
            promptBeforeReviewingCheck.Checked = App.Instance.Preferences.General.PromptBeforeAutoReviewing;
            promptBeforeReviewingUnviewedImagesCheck.Checked = App.Instance.Preferences.General.PromptBeforeReviewingUnviewedImages;
            _statAtTopInPatientHistory.Checked = App.Instance.Preferences.General.MainFormPreferences.StudyBrowserControlPreferences.ShowStatStudiesOnTopInPatientHistory;
            // Reapplies the dependency rules once every related checkbox holds its stored value.
            // Example: with AutoDisplayOld false and PromptForRelatedStudies true, the prompt box
            // is set true at the line above, and this call disables it and clears it.
            UpdateRelatedControls();

            if (!App.Instance.IsAuthorized(NovaPacsPermission.PacsViewerReadStudies) &&
                !App.Instance.IsAuthorized(NovaPacsPermission.Cache_Control__Popup_Patient_History_After_Order_Search))
            {
                checkBoxShowHistoryWhenOpeningWithBarcode.Enabled = checkBoxShowHistoryWhenOpeningWithBarcode.Visible = false;
            }
            checkBoxShowHistoryWhenOpeningWithBarcode.Checked = App.Instance.Preferences.General.ShowHistoryWhenOpeningWithBarcode;

            // Without permission the sync panel is hidden and no radio button is set, so OnSave
            // leaves HPLayoutSyncOption unchanged.
            if (!App.Instance.IsAuthorized(NovaPacsPermission.PacsViewerReadStudies) &&
                !App.Instance.IsAuthorized(NovaPacsPermission.Hanging_Protocols__Synchronize_Hanging_Protocol))
            {
                syncHPPanel.Enabled = syncHPPanel.Visible = false;
            }
            else
            {
                // A value outside the three cases sets no radio button here, and OnSave then keeps
                // the stored option.
                switch (App.Instance.Preferences.General.HPLayoutSyncOption)
                {
                    case GeneralPreferences.HPSyncOptions.AlwaySync:
                        syncHPRadio1.Checked = true;
                        syncHPRadio2.Checked = false;
                        syncHPRadio3.Checked = false;
                        break;

                    case GeneralPreferences.HPSyncOptions.SmartSync:
                        syncHPRadio1.Checked = false;
                        syncHPRadio2.Checked = true;
                        syncHPRadio3.Checked = false;
                        break;

                    case GeneralPreferences.HPSyncOptions.NeverSync:
                        syncHPRadio1.Checked = false;
                        syncHPRadio2.Checked = false;
                        syncHPRadio3.Checked = true;
                        break;

                }
            }

            // A value that matches none of the four cases leaves all radio buttons clear, and
            // OnSave then keeps the stored option.
            switch (App.Instance.Preferences.General.ClosePrimaryOptions)
            {
                case GeneralPreferences.ClosePrimaryStudyOptions.LeaveComparisonsOpen:
                    _rbClosePrimaryDoNothing.Checked = true;
                    _rbClosePrimaryCloseComparisons.Checked = false;
                    _rbClosePrimaryPromptForNew.Checked = false;
                    _rbClosePrimaryAutoPromote.Checked = false;
                    break;
                case GeneralPreferences.ClosePrimaryStudyOptions.AlwaysCloseComparisons:
                    _rbClosePrimaryDoNothing.Checked = false;
                    _rbClosePrimaryCloseComparisons.Checked = true;
                    _rbClosePrimaryPromptForNew.Checked = false;
                    _rbClosePrimaryAutoPromote.Checked = false;
                    break;
                case GeneralPreferences.ClosePrimaryStudyOptions.PromptForComparisonToPrimary:
                    _rbClosePrimaryDoNothing.Checked = false;
                    _rbClosePrimaryCloseComparisons.Checked = false;
                    _rbClosePrimaryPromptForNew.Checked = true;
                    _rbClosePrimaryAutoPromote.Checked = false;
                    break;
                case GeneralPreferences.ClosePrimaryStudyOptions.AutoPromoteToPrimary:
                    _rbClosePrimaryDoNothing.Checked = false;
                    _rbClosePrimaryCloseComparisons.Checked = false;
                    _rbClosePrimaryPromptForNew.Checked = false;
                    _rbClosePrimaryAutoPromote.Checked = true;
                    break;
            }

            // The checkbox shows the inverse of the stored flag: checked means a new workspace is
            // used, which means UseSingleWorkspace is false.
            useNewWorkspaceCheck.Checked = !App.Instance.Preferences.General.UseSingleWorkspace;
            showPatientHistoryCheck.Checked = App.Instance.Preferences.General.AlwaysShowPatientHistory;
            resetFiltersCheck.Checked = App.Instance.Preferences.General.ResetFiltersWhenShowingStudyBrowser;
            _useDataSourceFiltersCheck.Checked = App.Instance.Preferences.General.UseDataSourceFilters;
            addStudySplitCheck.Checked = App.Instance.Preferences.General.AddStudySplitWhenOpeningSecondStudy;
            autoSharpenCheck.Checked = App.Instance.Preferences.General.AutoSharpenXAs;
            _autoLocalContrastEnhanceCRs.Checked = App.Instance.Preferences.General.AutoLocalContrastEnhanceCRs;
            mostRecentStudiesCheck.Checked = App.Instance.Preferences.General.MostRecentStudies;
            // With the site setting on, the checkbox is forced on and locked, and the user
            // preference is not shown. Only in this case does a tooltip exist to explain the lock.
            if (!App.Instance.SiteStatStudiesOnTop) { 
                sortPriorityCheck.Checked = App.Instance.Preferences.General.SortStudiesByPriority;
            }
            else
            {
                sortPriorityCheck.Checked = true;
                sortPriorityCheck.Enabled = false;
                AddSortPriorityTooltip();
            }
            if (!App.Instance.IsAuthorized(NovaPacsPermission.PacsViewerReadStudies) &&
                !App.Instance.IsAuthorized(NovaPacsPermission.Annotations_Bookmarking__Prompt_to_Save_Annoations_On_Exit))
            {
                promptBeforeSavingCheck.Enabled = promptBeforeSavingCheck.Visible = false;
            }
            promptBeforeSavingCheck.Checked = App.Instance.Preferences.General.PromptBeforeSavingAnnotations;
            promptBeforeExitingCheck.Checked = App.Instance.Preferences.General.PromptBeforeClosingApplication;
            promptBeforeClearingWorklistCheck.Checked = App.Instance.Preferences.General.PromptBeforeClearingWorklist;
            allDiffFramesOfRefCheck.Checked = App.Instance.Preferences.General.PromptToAllowDifferentFramesOfReference;
            multipleReportWindowsCheck.Checked = App.Instance.Preferences.General.UseMultipleRISInfoForms;
            // NumericUpDown.Value throws ArgumentOutOfRangeException for a value outside
            // Minimum..Maximum. The designer sets the minimum to 1, so a stored 0 would not be
            // accepted.
            minDragDistUpDown.Value = App.Instance.Preferences.General.MinMouseDragDistance;
            _displaySpineLabelCrossReferencesCheckBox.Checked = App.Instance.Preferences.General.DisplaySpineLabelCrossReferences;
            _autoRefreshStudyBrowserCheck.Checked = App.Instance.Preferences.General.AutoRefreshStudyBrowser;
            showRISInfoCheck.Checked = App.Instance.Preferences.General.ShowRISInfoWhenOpeningStudy;
            showExamReportCheck.Checked = App.Instance.Preferences.General.ShowExamReportWhenOpeningStudy;
            fadeRISInfoCheck.Checked = App.Instance.Preferences.General.FadeAwayRISInfo;
            risInfoTimeoutUpDown.Value = App.Instance.Preferences.General.RISInfoTimeout;
            // Set directly as well, because the CheckedChanged event from the line above does not
            // fire when the value is unchanged.
            risInfoTimeoutPanel.Enabled = showRISInfoCheck.Checked;
            _showKeyImagesDialog.Checked = App.Instance.Preferences.General.ShowKeyImagesDialog;
            _resetCursorWithStudyClose.Checked = App.Instance.Preferences.General.ResetCursorWithStudyClose;
            _drawArrowHeadToTail.Checked = App.Instance.Preferences.General.DrawArrowHeadToTail;
            if (!App.Instance.IsAuthorized(NovaPacsPermission.PacsViewerReadStudies) &&
                !App.Instance.IsAuthorized(NovaPacsPermission.TeachingFiles__Enable_Teaching_File_Functionality))
            {
                _enableTeachingFiles.Enabled = _enableTeachingFiles.Visible = false;
            }
            _enableTeachingFiles.Checked = App.Instance.Preferences.General.EnableTeachingFiles;
            _launchDicomEditorOnExport.Checked = App.Instance.Preferences.General.LaunchDicomEditorOnExportToFile;
        }

        /// <summary>
        /// Creates the tooltip that explains why sortPriorityCheck is locked. The delays are in
        /// milliseconds: it appears after 1 s, stays for 2 s, and reappears after 0.5 s. ShowAlways
        /// lets it appear even when the form is not active.
        /// </summary>
        private void AddSortPriorityTooltip()
        {
            _sortPriorityToolTip = new ToolTip();
            _sortPriorityToolTip.AutoPopDelay = 2000;
            _sortPriorityToolTip.InitialDelay = 1000;
            _sortPriorityToolTip.ReshowDelay = 500;
            _sortPriorityToolTip.ShowAlways = true;
            _sortPriorityToolTip.SetToolTip(sortPriorityCheck, Strings.OptionHasBeenOverriddenBySiteSettingStatStudiesOnTop);
 
        }

        #endregion

        #region Save Changes

        /// <summary>
        /// Writes every control back to the preferences and then calls the base save. The cast of
        /// SelectedItem relies on OnLoad having filled and selected the magnify-size combo.
        /// </summary>
        public override void OnSave(object sender, CancelEventArgs e)
        {
            App.Instance.Preferences.General.magnifyGlassSize =
                ((EnumComboBoxItem<GeneralPreferences.MagnifyGlassSize>) _magnifyWindowSizeCombo.SelectedItem).EnumItem;
            App.Instance.Preferences.General.SmartLayout = smartLayoutCheck.Checked;
            App.Instance.Preferences.General.AutoHideStudyBrowser = autoShowCheck.Checked;
            // Turning auto-hide off also clears the main form's HideEnabled right away. Turning it
            // on does not set HideEnabled here.
            if (!App.Instance.Preferences.General.AutoHideStudyBrowser)
            {
                App.Instance.MainForm.HideEnabled = false;
            }

            App.Instance.Preferences.General.AutoPositionStudyBrowser = autoPositionCheck.Checked;
            App.Instance.Preferences.General.MainFormPreferences.StudyBrowserControlPreferences.
                KeepCurrentSelectionInFilterResults = checkBoxKeepStudySelectedInBrowser.Checked;
            App.Instance.Preferences.General.AutoSubtract = autoSubtractCheck.Checked;
            App.Instance.Preferences.General.ShowKeyImagesDialog = _showKeyImagesDialog.Checked;
            App.Instance.Preferences.General.ResetCursorWithStudyClose = _resetCursorWithStudyClose.Checked;
            App.Instance.Preferences.General.LaunchDicomEditorOnExportToFile = _launchDicomEditorOnExport.Checked;
            App.Instance.Preferences.General.AutoDisplayOld = autoSelectRelatedStudyCheck.Checked;
            App.Instance.Preferences.General.PromptForRelatedStudies = promptForRelatedStudiesCheck.Checked;
            App.Instance.Preferences.General.AutoCheckoutOnOpen = checkBoxAutoCheckoutOnOpen.Checked;
            App.Instance.Preferences.General.AutoReviewOnClose = checkBoxAutoReviewOnClose.Checked;
            App.Instance.Preferences.General.PromptBeforeAutoReviewing = promptBeforeReviewingCheck.Checked;
            App.Instance.Preferences.General.PromptBeforeReviewingUnviewedImages = promptBeforeReviewingUnviewedImagesCheck.Checked;
            App.Instance.Preferences.General.ShowHistoryWhenOpeningWithBarcode =
                checkBoxShowHistoryWhenOpeningWithBarcode.Checked;
            App.Instance.Preferences.General.AlwaysShowPatientHistory = showPatientHistoryCheck.Checked;
            // Stored inverted, matching how OnLoad shows it.
            App.Instance.Preferences.General.UseSingleWorkspace = !useNewWorkspaceCheck.Checked;
            App.Instance.Preferences.General.ResetFiltersWhenShowingStudyBrowser = resetFiltersCheck.Checked;
            App.Instance.Preferences.General.UseDataSourceFilters = _useDataSourceFiltersCheck.Checked;
            App.Instance.Preferences.General.AddStudySplitWhenOpeningSecondStudy = addStudySplitCheck.Checked;
            App.Instance.Preferences.General.AutoSharpenXAs = autoSharpenCheck.Checked;
            App.Instance.Preferences.General.AutoLocalContrastEnhanceCRs = _autoLocalContrastEnhanceCRs.Checked;
            App.Instance.Preferences.General.MostRecentStudies = mostRecentStudiesCheck.Checked;
            // While the site override is active, the checkbox is locked on, so true is always
            // saved here.
            App.Instance.Preferences.General.SortStudiesByPriority = sortPriorityCheck.Checked;
            App.Instance.Preferences.General.PromptBeforeSavingAnnotations = promptBeforeSavingCheck.Checked;
            App.Instance.Preferences.General.PromptBeforeClosingApplication = promptBeforeExitingCheck.Checked;
            App.Instance.Preferences.General.PromptBeforeClearingWorklist = promptBeforeClearingWorklistCheck.Checked;
            App.Instance.Preferences.General.PromptToAllowDifferentFramesOfReference =
                allDiffFramesOfRefCheck.Checked;
            App.Instance.Preferences.General.UseMultipleRISInfoForms = multipleReportWindowsCheck.Checked;
            // Saved even when the control was hidden for lack of permission, so the value loaded
            // in OnLoad is written back.
            App.Instance.Preferences.General.ShowCommentsFormAutomatically = showStudyNotesCheck.Checked;
            // The cast truncates the decimal. The value is also copied into the static drag
            // threshold of DicomImageControl, so it takes effect without a restart.
            App.Instance.Preferences.General.MinMouseDragDistance = (int) minDragDistUpDown.Value;
            DicomImageControl.DragFudgeFactor = App.Instance.Preferences.General.MinMouseDragDistance;
            App.Instance.Preferences.General.DisplaySpineLabelCrossReferences = _displaySpineLabelCrossReferencesCheckBox.Checked;
            App.Instance.Preferences.General.AutoRefreshStudyBrowser = _autoRefreshStudyBrowserCheck.Checked;
            App.Instance.Preferences.General.ShowRISInfoWhenOpeningStudy = showRISInfoCheck.Checked;
            App.Instance.Preferences.General.ShowExamReportWhenOpeningStudy = showExamReportCheck.Checked;
            App.Instance.Preferences.General.FadeAwayRISInfo = fadeRISInfoCheck.Checked;
            // The timeout is stored as at least 2. Example: 0 or 1 in the spinner saves 2, and 5
            // saves 5.
            App.Instance.Preferences.General.RISInfoTimeout = Math.Max((int)risInfoTimeoutUpDown.Value, 2);
            App.Instance.Preferences.General.DrawArrowHeadToTail = _drawArrowHeadToTail.Checked;
            App.Instance.Preferences.General.EnableTeachingFiles = _enableTeachingFiles.Checked;
            App.Instance.Preferences.General.MainFormPreferences.StudyBrowserControlPreferences.ShowStatStudiesOnTopInPatientHistory =_statAtTopInPatientHistory.Checked;

            // If no sync radio is checked, as when the panel was hidden, the existing
            // HPLayoutSyncOption is kept.
            if (syncHPRadio1.Checked)
            {
                App.Instance.Preferences.General.HPLayoutSyncOption = GeneralPreferences.HPSyncOptions.AlwaySync;
            }
            else if (syncHPRadio2.Checked)
            {
                App.Instance.Preferences.General.HPLayoutSyncOption = GeneralPreferences.HPSyncOptions.SmartSync;
            }
            else if (syncHPRadio3.Checked)
            {
                App.Instance.Preferences.General.HPLayoutSyncOption = GeneralPreferences.HPSyncOptions.NeverSync;
            }

            // If no close-primary radio is checked, the existing ClosePrimaryOptions value is
            // kept.
            if (_rbClosePrimaryDoNothing.Checked)
            {
                App.Instance.Preferences.General.ClosePrimaryOptions = GeneralPreferences.ClosePrimaryStudyOptions.LeaveComparisonsOpen;
            }
            else if (_rbClosePrimaryCloseComparisons.Checked)
            {
                App.Instance.Preferences.General.ClosePrimaryOptions = GeneralPreferences.ClosePrimaryStudyOptions.AlwaysCloseComparisons;
            }
            else if (_rbClosePrimaryPromptForNew.Checked)
            {
                App.Instance.Preferences.General.ClosePrimaryOptions = GeneralPreferences.ClosePrimaryStudyOptions.PromptForComparisonToPrimary;
            }
            else if (_rbClosePrimaryAutoPromote.Checked)
            {
                App.Instance.Preferences.General.ClosePrimaryOptions = GeneralPreferences.ClosePrimaryStudyOptions.AutoPromoteToPrimary;
            }

            App.Instance.Preferences.General.MouseScrollSensitivity = scrollSensitivityTrackBar.Value;
            App.Instance.Preferences.General.MouseWheelSensitivity = wheelSensitivityTrackBar.Value;
            // Open studies are re-filtered only when the annotation setting actually changed. Each
            // study updates its filter, and then the active workspace is redrawn to show the
            // result.
            if (App.Instance.Preferences.General.ShowOtherUsersAnnotations != showOtherUsersAnnotationsCheck.Checked)
            {
                App.Instance.Preferences.General.ShowOtherUsersAnnotations = showOtherUsersAnnotationsCheck.Checked; 
                foreach (StudyDocumentViewModel study in App.Instance.MainForm.DicomViewer.Studies)
                    study.UpdateAnnotationFilter();
                App.Instance.MainForm.DicomViewer.ActiveWorkspace.Refresh();
            }
            // This reads the old Mode, before it is overwritten below. The interop call runs only
            // when the menu goes from disabled (-1) to pallet or context.
            if (App.Instance.Preferences.OrbitalMenuPrefs.Mode == -1 && !_rbRadiusDisabled.Checked)
                ElementHost.EnableModelessKeyboardInterop(App.Instance.OrbitalMenu);

            // Reverse of the mapping in OnLoad: pallet saves 0, context saves 1, anything else
            // saves -1 with OrbitalMenuEnabled false.
            if (_rbRadiusPallet.Checked)
            {
                App.Instance.Preferences.General.OrbitalMenuEnabled = true;
                App.Instance.Preferences.OrbitalMenuPrefs.Mode = 0;
            }
            else if (_rbRadiusContext.Checked)
            {
                App.Instance.Preferences.General.OrbitalMenuEnabled = true;
                App.Instance.Preferences.OrbitalMenuPrefs.Mode = 1;
            }
            else
            {
                // Makes sure the Disabled radio is checked, so the page matches the saved -1 even
                // if none of the three was checked.
                _rbRadiusDisabled.Checked = true;
                App.Instance.Preferences.General.OrbitalMenuEnabled = false;
                App.Instance.Preferences.OrbitalMenuPrefs.Mode = -1;
            }

            // Called last so the base class sees all preference changes made above.
            base.OnSave(sender, e);
        }

        /// <summary>
        /// Shared CheckedChanged handler for the auto-checkout, auto-review, auto-select-related
        /// and show-RIS-info checkboxes.
        /// </summary>
        private void OnRelatedControlChanged(object sender, EventArgs e)
        {
            UpdateRelatedControls();
        }

        /// <summary>
        /// Enforces the dependencies between options. Auto-review needs auto-checkout, the review
        /// prompt needs auto-review, the related-studies prompt needs auto-select, and the RIS
        /// timeout panel needs show-RIS-info. A dependent option whose parent is off is unchecked
        /// as well as disabled.
        /// </summary>
        private void UpdateRelatedControls()
        {
            // The checkout and review chain is updated only when the user has read-studies or the
            // assign-checked-out permission. Otherwise those controls keep whatever state they
            // had.
            if (App.Instance.IsAuthorized(NovaPacsPermission.PacsViewerReadStudies) || App.Instance.IsAuthorized(NovaPacsPermission.Checkout_Review_Wksp__Assign_Checked_Out_By))
            {

                // Example: unchecking auto-checkout disables and unchecks auto-review. That change
                // raises CheckedChanged and runs this method again, which then disables and
                // unchecks the review prompt.
                checkBoxAutoReviewOnClose.Enabled = checkBoxAutoCheckoutOnOpen.Checked;
                // Keeps the current choice only while the control is enabled, so a box cannot
                // remain checked while it is greyed out.
                checkBoxAutoReviewOnClose.Checked = checkBoxAutoReviewOnClose.Enabled &&
                                                    checkBoxAutoReviewOnClose.Checked;
                promptBeforeReviewingCheck.Enabled = checkBoxAutoReviewOnClose.Checked;
                promptBeforeReviewingCheck.Checked = promptBeforeReviewingCheck.Enabled && promptBeforeReviewingCheck.Checked;
            }
            // The prompt is only meaningful while related studies are auto-selected, so it is
            // disabled and cleared when they are not.
            promptForRelatedStudiesCheck.Enabled = autoSelectRelatedStudyCheck.Checked;
            if (!autoSelectRelatedStudyCheck.Checked)
            {
                promptForRelatedStudiesCheck.Checked = false;
            }
            risInfoTimeoutPanel.Enabled = showRISInfoCheck.Checked;
        }

        #endregion

        #region Sort Priority Tool Tip

        /// <summary>
        /// Shows the override explanation centered on sortPriorityCheck. It needs
        /// _sortPriorityToolTip to have been created by AddSortPriorityTooltip.
        /// </summary>
        private void SortPriorityCheckOnMouseEnter(object sender, EventArgs eventArgs)
        {
            String toolTipText = _sortPriorityToolTip.GetToolTip(sortPriorityCheck);
            _sortPriorityToolTip.ShowAlways = true;
            // The offset of half the width and half the height places the tooltip's corner at the
            // middle of the checkbox.
            _sortPriorityToolTip.Show(toolTipText, sortPriorityCheck, sortPriorityCheck.Width/2, sortPriorityCheck.Height/2);
        }

        /// <summary>
        /// Hides the tooltip that the mouse-enter handler showed on sortPriorityCheck. Like that
        /// handler, it needs the tooltip to exist.
        /// </summary>
        private void SortPriorityCheckOnMouseLeave(object sender, EventArgs eventArgs)
        {
            _sortPriorityToolTip.Hide(sortPriorityCheck);
        }

        #endregion
    }
}
