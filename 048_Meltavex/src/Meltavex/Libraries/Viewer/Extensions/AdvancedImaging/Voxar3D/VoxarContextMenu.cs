/*
 * Builds a right-click menu of viewer tools, view actions, slab display options and a Properties
 * entry, and keeps each entry's enabled and checked state in step with an attached VoxarControl.
 * The constructor creates the items once and gives each findable item a Name equal to its display
 * string. Later refreshes find those items again by Name with a recursive search of the menu tree.
 * Assigning VoxarControl triggers UpdateMenuItemState, which asks the control which dispatches are
 * available and reads its tool mode, cine flag and slab rendering method. Clickable leaves route
 * their Click through one shared handler that raises MenuItemSelected with the clicked item, so
 * the subscriber decides what the click does.
 */
using System;
using System.Windows.Forms;

using Meltavex.Libraries.Viewer.Extensions.Resources;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    /// <summary>
    /// VoxarContextMenu is a special type of context menu used for specifying specific
    /// overrides to the Voxar Plugin PAX Viewer
    /// </summary>
    class VoxarContextMenu : ContextMenuStrip
    {

        #region Public Delegates

        //-----------------------------------------------------------------------------------------
        public delegate void MenuItemSelectedHandler(ToolStripMenuItem menuItem);

        #endregion Public Delegates

        #region Private Members

        /// <summary>
        /// The control whose state drives every Enabled and Checked flag in this menu. It stays
        /// null until the property is set, and the update methods dereference it without a check,
        /// so a refresh needs a control assigned first.
        /// </summary>
        private VoxarControl _voxarControl; 

        #endregion Private Members

        #region Public Properties

        //-----------------------------------------------------------------------------------------
        public VoxarControl VoxarControl
        {
            get { return _voxarControl; }
            // Refreshes right after storing the new control, so the menu shows that control's
            // state as soon as it is attached. Because the refresh reads the control straight
            // away, assigning null would fail at the first dispatch query in UpdateTools.
            set
            {
                _voxarControl = value;
                UpdateMenuItemState();
            }
        }
        #endregion Public Properties

        #region Public Methods
        //-----------------------------------------------------------------------------------------
        public VoxarContextMenu()
        {
            // Only builds the items. No state query runs here, so until VoxarControl is assigned
            // every item keeps the defaults it was created with: enabled and unchecked.
            InitializeInstance();
        }
        //-----------------------------------------------------------------------------------------
        public void UpdateMenuItemState()
        {
            // Each call queries the control again and overwrites the flags it manages, so it can
            // be repeated whenever the control's state changes. The sections are independent of
            // one another, and each looks its items up by Name rather than holding references to
            // them.
            UpdateModes();
            UpdateTools();
            UpdateActions();
            UpdateSlabOptions();
        }
        #endregion Public Methods

        #region Public Events
        //-----------------------------------------------------------------------------------------
        public event MenuItemSelectedHandler MenuItemSelected;
        /// <summary>
        /// This is the single Click handler for every clickable item. It turns the untyped
        /// EventHandler signature into the typed delegate. Because of the as-cast, a sender that is
        /// not a ToolStripMenuItem arrives as null. With no subscribers, a click does nothing.
        /// </summary>
        protected virtual void OnMenuItemSelected(object sender, EventArgs e)
        {
            if (MenuItemSelected != null)
            {
                // Subscribers receive the item itself. Since each item's Name is its resource
                // string, they can compare that Name against the same Strings values to tell which
                // entry was chosen.
                MenuItemSelected(sender as ToolStripMenuItem);
            }
        }
        #endregion Public Events

        #region Private Methods
        //-----------------------------------------------------------------------------------------
        private bool InitializeInstance()
        {
            // Each Initialize method appends directly to Items, so the call order fixes the
            // top-level layout. The result is the Tools submenu, then the view actions, then the
            // slab options, then Properties, with a separator between each group.
            InitializeTools();
            // Separators are not ToolStripMenuItem instances, so FindMenuItem passes over them
            // during lookups.
            Items.Add(new ToolStripSeparator());

            InitializeActions();    
            Items.Add(new ToolStripSeparator());

            InitializeSlabOptions();
            Items.Add(new ToolStripSeparator());

            ToolStripMenuItem properties = new ToolStripMenuItem();
            // Name and Text use the same resource string. Name is the key that GetMenuItem
            // searches for and that subscribers can compare against.
            properties.Name = Strings.MenuItem_Properties;
            properties.Text = Strings.MenuItem_Properties;
            // No update method looks this item up, so it is never disabled or checked by the
            // refresh logic.
            properties.Click += new EventHandler(OnMenuItemSelected);
            Items.Add(properties);

            return(true);
        }
        //-----------------------------------------------------------------------------------------
        private void InitializeModes()
        {
            ToolStripMenuItem mode = new ToolStripMenuItem(Strings.MenuItem_Mode);

            ToolStripMenuItem mode2DCompare = new ToolStripMenuItem();
            mode2DCompare.Name = Strings.MenuItem_Mode2DCompare;
            mode2DCompare.Text = Strings.MenuItem_Mode2DCompare;
            mode2DCompare.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(mode2DCompare);

            ToolStripMenuItem mode2DReview = new ToolStripMenuItem();
            mode2DReview.Name = Strings.MenuItem_Mode2DReview;
            mode2DReview.Text = Strings.MenuItem_Mode2DReview;
            mode2DReview.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(mode2DReview);

            mode.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem mode3DReview = new ToolStripMenuItem();
            mode3DReview.Name = Strings.MenuItem_Mode3DReview;
            mode3DReview.Text = Strings.MenuItem_Mode3DReview;
            mode3DReview.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(mode3DReview);

            ToolStripMenuItem mode3DSegmentation = new ToolStripMenuItem();
            mode3DSegmentation.Name = Strings.MenuItem_Mode3DSegmentation;
            mode3DSegmentation.Text = Strings.MenuItem_Mode3DSegmentation;
            mode3DSegmentation.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(mode3DSegmentation);

            ToolStripMenuItem mode3DTargeted = new ToolStripMenuItem();
            mode3DTargeted.Name = Strings.MenuItem_Mode3DTargeted;
            mode3DTargeted.Text = Strings.MenuItem_Mode3DTargeted;
            mode3DTargeted.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(mode3DTargeted);

            mode.DropDownItems.Add(new ToolStripSeparator());
        
            ToolStripMenuItem modeMPRCrossCurve = new ToolStripMenuItem();
            modeMPRCrossCurve.Name = Strings.MenuItem_ModeMprCrossCurve;
            modeMPRCrossCurve.Text = Strings.MenuItem_ModeMprCrossCurve;
            modeMPRCrossCurve.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(modeMPRCrossCurve);

            ToolStripMenuItem modeMPRCurved = new ToolStripMenuItem();
            modeMPRCurved.Name = Strings.MenuItem_ModeMprCurved;
            modeMPRCurved.Text =Strings.MenuItem_ModeMprCurved;
            modeMPRCurved.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(modeMPRCurved);

            ToolStripMenuItem modeMPREndoscopic = new ToolStripMenuItem();
            modeMPREndoscopic.Name = Strings.MenuItem_ModeMprEndoscopic;
            modeMPREndoscopic.Text = Strings.MenuItem_ModeMprEndoscopic;
            modeMPREndoscopic.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(modeMPREndoscopic);

            ToolStripMenuItem modeMPROblique = new ToolStripMenuItem();
            modeMPROblique.Name = Strings.MenuItem_ModeMprOblique;
            modeMPROblique.Text = Strings.MenuItem_ModeMprOblique;
            modeMPROblique.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(modeMPROblique);

            ToolStripMenuItem modeMPRStandard = new ToolStripMenuItem();
            modeMPRStandard.Name = Strings.MenuItem_ModeMprStandard;
            modeMPRStandard.Text =Strings.MenuItem_ModeMprStandard;
            modeMPRStandard.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(modeMPRStandard);

            ToolStripMenuItem modeMPRVessel = new ToolStripMenuItem();
            modeMPRVessel.Name = Strings.MenuItem_ModeMprVessel;
            modeMPRVessel.Text = Strings.MenuItem_ModeMprVessel;
            modeMPRVessel.Click += new EventHandler(OnMenuItemSelected);
            mode.DropDownItems.Add(modeMPRVessel);

            mode.DropDownItems.Add(new ToolStripSeparator());

            Items.Add(mode);
        }
        //-----------------------------------------------------------------------------------------
        private void UpdateModes()
        {
        }
        //-----------------------------------------------------------------------------------------
        private void InitializeTools()
        {
            // Only Text is set on this parent, not Name. That is fine because UpdateTools looks up
            // only the children. The parent gets no Click handler; selections come from its
            // drop-down items.
            ToolStripMenuItem tools = new ToolStripMenuItem(Strings.MenuItem_Tools);

            ToolStripMenuItem toolsPan = new ToolStripMenuItem();
            // This Name must equal the string UpdateTools passes to GetMenuItem. If they differ,
            // the lookup returns null and the refresh dereferences it.
            toolsPan.Name        =   Strings.MenuItem_ToolsPan;
            toolsPan.Text        =   Strings.MenuItem_ToolsPan;
            toolsPan.Click      +=   new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsPan);

            ToolStripMenuItem toolsZoom = new ToolStripMenuItem();
            toolsZoom.Name       =   Strings.MenuItem_ToolsZoom;
            toolsZoom.Text       =   Strings.MenuItem_ToolsZoom;
            toolsZoom.Click     +=   new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsZoom);

            // Separators only group related tools visually; they have no effect on the lookups or
            // on the state logic.
            tools.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem toolsWL = new ToolStripMenuItem();
            toolsWL.Name         =   Strings.MenuItem_ToolsWindowLevel;
            toolsWL.Text         =   Strings.MenuItem_ToolsWindowLevel;
            toolsWL.Click       +=   new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsWL);

            tools.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem toolsRapidScroll = new ToolStripMenuItem();
            toolsRapidScroll.Name       =   Strings.MenuItem_ToolsRapidscroll;
            toolsRapidScroll.Text       =   Strings.MenuItem_ToolsRapidscroll;
            toolsRapidScroll.Click     +=   new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsRapidScroll);

            tools.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem toolsCine = new ToolStripMenuItem();
            toolsCine.Name       =   Strings.MenuItem_ToolsCine;
            toolsCine.Text       =   Strings.MenuItem_ToolsCine;
            toolsCine.Click     +=   new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsCine);

            tools.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem toolsAlignOrthos = new ToolStripMenuItem();
            toolsAlignOrthos.Name = Strings.MenuItem_ToolsAlignOrthos;
            toolsAlignOrthos.Text = Strings.MenuItem_ToolsAlignOrthos;
            toolsAlignOrthos.Click +=new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsAlignOrthos);

            tools.DropDownItems.Add(new ToolStripSeparator());

            
            // The three measure tools sit together without separators between them. Each is
            // checked independently by UpdateTools according to the control's current MprMode.
            ToolStripMenuItem toolsMeasureLine = new ToolStripMenuItem();
            toolsMeasureLine.Name       =   Strings.MenuItem_ToolsMeasureLine;
            toolsMeasureLine.Text       =   Strings.MenuItem_ToolsMeasureLine;
            toolsMeasureLine.Click     +=   new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsMeasureLine);


            ToolStripMenuItem toolsMeasureAngle = new ToolStripMenuItem();
            toolsMeasureAngle.Name       =   Strings.MenuItem_ToolsMeasureAngle;
            toolsMeasureAngle.Text       =   Strings.MenuItem_ToolsMeasureAngle;
            toolsMeasureAngle.Click     +=   new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsMeasureAngle);

            ToolStripMenuItem toolsMeasureEllipse = new ToolStripMenuItem();
            toolsMeasureEllipse.Name    =   Strings.MenuItem_ToolsMeasureEllipse;
            toolsMeasureEllipse.Text    =   Strings.MenuItem_ToolsMeasureEllipse;
            toolsMeasureEllipse.Click  +=   new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsMeasureEllipse);

            tools.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem toolsArrowAnnotation = new ToolStripMenuItem();
            toolsArrowAnnotation.Name = Strings.MenuItem_ToolsArrowAnnotation;
            toolsArrowAnnotation.Text = Strings.MenuItem_ToolsArrowAnnotation;
            toolsArrowAnnotation.Click += new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsArrowAnnotation);

            tools.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem toolsCapture = new ToolStripMenuItem();
            toolsCapture.Name = Strings.MenuItem_ToolsCapture;
            toolsCapture.Text = Strings.MenuItem_ToolsCapture;
            toolsCapture.Click += new EventHandler(OnMenuItemSelected);
            tools.DropDownItems.Add(toolsCapture);

            Items.Add(tools);
        }
        //-----------------------------------------------------------------------------------------
        private void UpdateTools()
        {
            // Each lookup walks the whole menu tree from the root. GetMenuItem returns null for a
            // name it cannot find, and the assignments below use every result directly, so each
            // name here must have been added by InitializeTools.
            ToolStripMenuItem toolsAlignOrthos = GetMenuItem(Strings.MenuItem_ToolsAlignOrthos);
            ToolStripMenuItem toolsArrowAnnotation = GetMenuItem(Strings.MenuItem_ToolsArrowAnnotation);
            ToolStripMenuItem toolsCapture = GetMenuItem(Strings.MenuItem_ToolsCapture);
            ToolStripMenuItem toolsRapidScroll = GetMenuItem(Strings.MenuItem_ToolsRapidscroll);
            ToolStripMenuItem toolsCine = GetMenuItem(Strings.MenuItem_ToolsCine);
            ToolStripMenuItem toolsMeasureAngle = GetMenuItem(Strings.MenuItem_ToolsMeasureAngle);
            ToolStripMenuItem toolsMeasureEllipse = GetMenuItem(Strings.MenuItem_ToolsMeasureEllipse);
            ToolStripMenuItem toolsMeasureLine = GetMenuItem(Strings.MenuItem_ToolsMeasureLine);
            ToolStripMenuItem toolsPan = GetMenuItem(Strings.MenuItem_ToolsPan);
            ToolStripMenuItem toolsWindowLevel = GetMenuItem(Strings.MenuItem_ToolsWindowLevel);
            ToolStripMenuItem toolsZoom = GetMenuItem(Strings.MenuItem_ToolsZoom);

            // Availability comes entirely from the control's dispatch table. An item is enabled
            // only when the control reports that its dispatch can run.
            toolsAlignOrthos.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolAlignOrthos);
            toolsArrowAnnotation.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolArrowAnnotation);
            toolsCapture.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolCapture);
            toolsRapidScroll.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolCine);
            toolsCine.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolCine);
            toolsMeasureAngle.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolMeasureAngle);
            toolsMeasureEllipse.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolMeasureEllipse);
            toolsMeasureLine.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolMeasureLine);
            toolsPan.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolPan);
            toolsWindowLevel.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolWindowLevel);
            toolsZoom.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprToolZoom);

            // Each tool follows the same rule. It is checked only if it is enabled and the
            // control's MprMode equals that tool's mode; a disabled item is always cleared. For
            // example, with MprMode == Zoom and the zoom dispatch enabled, Zoom is checked and the
            // other mode tools are unchecked. If zoom were disabled, nothing would be checked even
            // in Zoom mode.
            if (toolsAlignOrthos.Enabled)
            {
                toolsAlignOrthos.Checked = (_voxarControl.MprMode == MprMode.AlignOrthos) ? true : false;
            }
            else
            {
                toolsAlignOrthos.Checked = false;
            }

            if (toolsArrowAnnotation.Enabled)
            {
                toolsArrowAnnotation.Checked = (_voxarControl.MprMode == MprMode.ArrowAnnotation) ? true : false;
            }
            else
            {
                toolsArrowAnnotation.Checked = false;
            }

            if (toolsCapture.Enabled)
            {
                toolsCapture.Checked = (_voxarControl.MprMode == MprMode.Capture) ? true : false;
            }
            else
            {
                toolsCapture.Checked = false;
            }

            if (toolsRapidScroll.Enabled)
            {
                toolsRapidScroll.Checked = (_voxarControl.MprMode == MprMode.RapidScroll) ? true : false;
            }
            else
            {
                toolsRapidScroll.Checked = false;
            }

            if (toolsCine.Enabled)
            {
                // Cine reads the separate CineEnabled flag instead of MprMode. It can therefore be
                // checked at the same time as a mode tool; for example, Pan mode with cine running
                // shows both Pan and Cine checked.
                toolsCine.Checked = (_voxarControl.CineEnabled) ? true : false;
            }
            else
            {
                toolsCine.Checked = false;
            }

            if (toolsMeasureAngle.Enabled)
            {
                toolsMeasureAngle.Checked = (_voxarControl.MprMode == MprMode.MeasureAngle) ? true : false;
            }
            else
            {
                toolsMeasureAngle.Checked = false;
            }

            if (toolsMeasureEllipse.Enabled)
            {
                toolsMeasureEllipse.Checked = (_voxarControl.MprMode == MprMode.MeasureEllipse) ? true : false;
            }
            else
            {
                toolsMeasureEllipse.Checked = false;
            }

            if (toolsMeasureLine.Enabled)
            {
                toolsMeasureLine.Checked = (_voxarControl.MprMode == MprMode.MeasureLine) ? true : false;
            }
            else
            {
                toolsMeasureLine.Checked = false;
            }

            if (toolsPan.Enabled)
            {
                toolsPan.Checked = (_voxarControl.MprMode == MprMode.Pan) ? true : false;
            }
            else
            {
                toolsPan.Checked = false;
            }
            // Window level follows the same enabled-then-compare pattern as the tools above,
            // matching MprMode.WindowLevel.
            if (toolsWindowLevel.Enabled)
            {
                toolsWindowLevel.Checked = (_voxarControl.MprMode == MprMode.WindowLevel) ? true : false;
            }
            else
            {
                toolsWindowLevel.Checked = false;
            }

            if (toolsZoom.Enabled)
            {
                toolsZoom.Checked = (_voxarControl.MprMode == MprMode.Zoom) ? true : false;
            }
            else
            {
                toolsZoom.Checked = false;
            }
        }
        //-----------------------------------------------------------------------------------------
        private void InitializeActions()
        {
            // This parent only opens a submenu and has no Click handler. Its Name is set, but
            // UpdateActions never looks it up, so it stays enabled while its two children are
            // enabled or disabled individually.
            ToolStripMenuItem actionAlignOrthos = new ToolStripMenuItem();
            actionAlignOrthos.Name = Strings.MenuItem_AlignOrthos;
            actionAlignOrthos.Text = Strings.MenuItem_AlignOrthos;

            ToolStripMenuItem actionAlignOrthosWithAcquiredSlices = new ToolStripMenuItem();
            actionAlignOrthosWithAcquiredSlices.Name = Strings.MenuItem_AlignOrthosWithAcquiredSlices;
            actionAlignOrthosWithAcquiredSlices.Text = Strings.MenuItem_AlignOrthosWithAcquiredSlices;
            actionAlignOrthosWithAcquiredSlices.Click += new EventHandler(OnMenuItemSelected);
            actionAlignOrthos.DropDownItems.Add(actionAlignOrthosWithAcquiredSlices);

            ToolStripMenuItem actionAlignOrthosWithPatientLabels = new ToolStripMenuItem();
            actionAlignOrthosWithPatientLabels.Name = Strings.MenuItem_AlignOrthosWithPatientLabels;
            actionAlignOrthosWithPatientLabels.Text = Strings.MenuItem_AlignOrthosWithPatientLabels;
            actionAlignOrthosWithPatientLabels.Click += new EventHandler(OnMenuItemSelected);
            actionAlignOrthos.DropDownItems.Add(actionAlignOrthosWithPatientLabels);

            // Unlike the tools, the actions go straight onto the top level of the menu instead of
            // into a submenu.
            Items.Add(actionAlignOrthos);

            // Pan to crosshairs, default rotation, reset all, undo and redo are plain top-level
            // commands, each wired to the shared click handler.
            ToolStripMenuItem actionPanToCrosshairs = new ToolStripMenuItem();
            actionPanToCrosshairs.Name = Strings.MenuItem_ActionPanToCrosshairs;
            actionPanToCrosshairs.Text = Strings.MenuItem_ActionPanToCrosshairs;
            actionPanToCrosshairs.Click += new EventHandler(OnMenuItemSelected);
            Items.Add(actionPanToCrosshairs);

            ToolStripMenuItem actionSetDefaultRotation = new ToolStripMenuItem();
            actionSetDefaultRotation.Name = Strings.MenuItem_DefaultRotation;
            actionSetDefaultRotation.Text = Strings.MenuItem_DefaultRotation;
            actionSetDefaultRotation.Click += new EventHandler(OnMenuItemSelected);
            Items.Add(actionSetDefaultRotation);



            // This separator and the one below split the actions into three visual groups:
            // alignment and orientation, reset, and undo/redo.
            Items.Add(new ToolStripSeparator());

            ToolStripMenuItem actionResetAll = new ToolStripMenuItem();
            actionResetAll.Name = Strings.MenuItem_ActionResetAll;
            actionResetAll.Text = Strings.MenuItem_ActionResetAll;
            actionResetAll.Click += new EventHandler(OnMenuItemSelected);
            Items.Add(actionResetAll);

            Items.Add(new ToolStripSeparator());

            ToolStripMenuItem actionUndo = new ToolStripMenuItem();
            actionUndo.Name = Strings.MenuItem_Undo;
            actionUndo.Text = Strings.MenuItem_Undo;
            actionUndo.Click += new EventHandler(OnMenuItemSelected);
            Items.Add(actionUndo);

            ToolStripMenuItem actionRedo = new ToolStripMenuItem();
            actionRedo.Name = Strings.MenuItem_Redo;
            actionRedo.Text = Strings.MenuItem_Redo;
            actionRedo.Click += new EventHandler(OnMenuItemSelected);
            Items.Add(actionRedo);
        }
        //-----------------------------------------------------------------------------------------
        private void UpdateActions()
        {
            // The two align-orthos entries live inside the Align Orthos submenu. They are still
            // found by name because FindMenuItem recurses into each item's drop-down.
            ToolStripMenuItem refAlignOrthosWithAcquiredSlices = GetMenuItem(Strings.MenuItem_AlignOrthosWithAcquiredSlices);
            ToolStripMenuItem refAlignOrthosWithPatientLabels = GetMenuItem(Strings.MenuItem_AlignOrthosWithPatientLabels);
            ToolStripMenuItem refActionPanToCrosshairs = GetMenuItem(Strings.MenuItem_ActionPanToCrosshairs);
            ToolStripMenuItem refActionResetAll = GetMenuItem(Strings.MenuItem_ActionResetAll);
            ToolStripMenuItem refActionSetDefaultRotation = GetMenuItem(Strings.MenuItem_DefaultRotation);
            ToolStripMenuItem refActionUndo = GetMenuItem(Strings.MenuItem_Undo);
            ToolStripMenuItem refActionRedo = GetMenuItem(Strings.MenuItem_Redo);

            // Only Enabled is managed for the actions; none of them is ever checked.
            refAlignOrthosWithAcquiredSlices.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprAlignOrthosWithAcquiredSlices);
            refAlignOrthosWithPatientLabels.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprAlignOrthosWithPatientLables);
            refActionPanToCrosshairs.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprModalPanToCrosshairs);
            refActionResetAll.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprResetAll);
            refActionSetDefaultRotation.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprSpecializedOrientationDefault);
            refActionUndo.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.ModalUndo);
            refActionRedo.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.ModalRedo);
        }
        //-----------------------------------------------------------------------------------------
        private void InitializeSlabOptions()
        {
            // Slab Thickness
            ToolStripMenuItem displayOptionsSlabThickness = new ToolStripMenuItem();
            // Slab thickness is a single clickable top-level entry with no submenu. Its enabled
            // state is refreshed in UpdateSlabOptions.
            displayOptionsSlabThickness.Name = Strings.MenuItem_DisplayOptionsSlabThickness;
            displayOptionsSlabThickness.Text = Strings.MenuItem_DisplayOptionsSlabThickness;
            displayOptionsSlabThickness.Click += new EventHandler(OnMenuItemSelected);
            Items.Add(displayOptionsSlabThickness);

            // The text constructor sets only Text, so Name is assigned explicitly on the next
            // line. UpdateSlabOptions needs to find this parent by name in order to enable or
            // disable it.
            ToolStripMenuItem displayOptionsSlabRenderingMethod = new ToolStripMenuItem(Strings.MenuItem_DisplayOptionsSlabRenderingMethod);
            displayOptionsSlabRenderingMethod.Name = Strings.MenuItem_DisplayOptionsSlabRenderingMethod;

            // The four rendering-method children are both clickable and checkable.
            // UpdateSlabOptions marks the one matching the control's SlabRenderingMethod.
            ToolStripMenuItem displayOptionsSlabRenderingMethodMIP = new ToolStripMenuItem();
            displayOptionsSlabRenderingMethodMIP.Name = Strings.MenuItem_DisplayOptionsSlabRenderingMethodMIP;
            displayOptionsSlabRenderingMethodMIP.Text = Strings.MenuItem_DisplayOptionsSlabRenderingMethodMIP;
            displayOptionsSlabRenderingMethodMIP.Click += new EventHandler(OnMenuItemSelected);
            displayOptionsSlabRenderingMethod.DropDownItems.Add(displayOptionsSlabRenderingMethodMIP);

            ToolStripMenuItem displayOptionsSlabRenderingMethodMinIP = new ToolStripMenuItem();
            displayOptionsSlabRenderingMethodMinIP.Name = Strings.MenuItem_DisplayOptionsSlabRenderingMethodsMinIP;
            displayOptionsSlabRenderingMethodMinIP.Text = Strings.MenuItem_DisplayOptionsSlabRenderingMethodsMinIP;
            displayOptionsSlabRenderingMethodMinIP.Click += new EventHandler(OnMenuItemSelected);
            displayOptionsSlabRenderingMethod.DropDownItems.Add(displayOptionsSlabRenderingMethodMinIP);

            ToolStripMenuItem displayOptionsSlabRenderingMethodAvIP = new ToolStripMenuItem();
            displayOptionsSlabRenderingMethodAvIP.Name = Strings.MenuItem_DisplayOptionsSlabRenderingMethodAvIP;
            displayOptionsSlabRenderingMethodAvIP.Text = Strings.MenuItem_DisplayOptionsSlabRenderingMethodAvIP;
            displayOptionsSlabRenderingMethodAvIP.Click += new EventHandler(OnMenuItemSelected);
            displayOptionsSlabRenderingMethod.DropDownItems.Add(displayOptionsSlabRenderingMethodAvIP);

            ToolStripMenuItem displayOptionsSlabRenderingMethodVR = new ToolStripMenuItem();
            displayOptionsSlabRenderingMethodVR.Name = Strings.MenuItem_DisplayOptionsSlabRenderingMethodVR;
            displayOptionsSlabRenderingMethodVR.Text = Strings.MenuItem_DisplayOptionsSlabRenderingMethodVR;
            displayOptionsSlabRenderingMethodVR.Click += new EventHandler(OnMenuItemSelected);
            displayOptionsSlabRenderingMethod.DropDownItems.Add(displayOptionsSlabRenderingMethodVR);

            Items.Add(displayOptionsSlabRenderingMethod);
        }

        //-----------------------------------------------------------------------------------------
        private void UpdateSlabOptions()
        {
            // Both lookups must succeed because the results are used directly. That depends on
            // InitializeSlabOptions having given each item the matching Name.
            ToolStripMenuItem displayOptionsSlabThickness = GetMenuItem(Strings.MenuItem_DisplayOptionsSlabThickness);
            ToolStripMenuItem displayOptionsSlabRenderingMethod = GetMenuItem(Strings.MenuItem_DisplayOptionsSlabRenderingMethod);
        
            displayOptionsSlabThickness.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprSlabThickness);
            displayOptionsSlabRenderingMethod.Enabled = _voxarControl.IsDispatchEnabled(VoxarDispatchID.MprSlabRenderingMethod);

            // The check marks are refreshed only when the submenu is enabled. Unlike the tools, a
            // disabled submenu keeps whatever check marks it last had.
            if (displayOptionsSlabRenderingMethod.Enabled)
            {
                // Each child compares against one enum value, and the value can equal only one of
                // them, so at most one of the four is checked. For example, with
                // SlabRenderingMethod == MinIP, only the MinIP entry is checked.
                GetMenuItem(Strings.MenuItem_DisplayOptionsSlabRenderingMethodMIP).Checked = _voxarControl.SlabRenderingMethod == SlabRenderingMethod.MIP;
                GetMenuItem(Strings.MenuItem_DisplayOptionsSlabRenderingMethodsMinIP).Checked = _voxarControl.SlabRenderingMethod == SlabRenderingMethod.MinIP;
                GetMenuItem(Strings.MenuItem_DisplayOptionsSlabRenderingMethodAvIP).Checked = _voxarControl.SlabRenderingMethod == SlabRenderingMethod.AvIP;
                GetMenuItem(Strings.MenuItem_DisplayOptionsSlabRenderingMethodVR).Checked = _voxarControl.SlabRenderingMethod == SlabRenderingMethod.VR;
            }
        }
        //-----------------------------------------------------------------------------------------
        private ToolStripMenuItem FindMenuItem(ToolStripDropDown menu, string name)
        {
            // The result stays null when no item at this level or below has the name. Callers
            // receive that null unchanged.
            ToolStripMenuItem result = null;
            foreach (ToolStripItem itemRef in menu.Items)
            {
                // The as-cast skips separators and any other non-menu item, which have no
                // drop-down to search.
                ToolStripMenuItem menuItemRef = itemRef as ToolStripMenuItem;

                if (menuItemRef != null)
                {
                    // The comparison is an exact, case-sensitive string equality. The search is
                    // depth-first in menu order, so if two items share a name, the one reached
                    // first wins.
                    if (menuItemRef.Name == name)
                    {
                        result = menuItemRef;
                        break;
                    }
                    else if (menuItemRef.DropDown != null)
                    {
                        // The search descends into the submenu before moving on to the next
                        // sibling. A null result means the name is not below this item, so the
                        // loop keeps scanning.
                        result = FindMenuItem(menuItemRef.DropDown, name);
                        if (result != null)
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }
        //-----------------------------------------------------------------------------------------
        private ToolStripMenuItem GetMenuItem(string menuName)
        {
            // The context menu itself is passed as the root; this works because ContextMenuStrip
            // is a ToolStripDropDown, so the search covers every level of the menu.
            return (FindMenuItem(this, menuName));
        }
        #endregion Private Methods
    }
}
