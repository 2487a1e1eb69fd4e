/*
 * Hosts the tool window for a vessel finder: the window mirrors the finder's splines in a list,
 * maps five mode checkboxes onto the finder's FinderMode, and sends undo/redo, sensitivity, sculpt
 * and label choices back to it. Control flows both ways: user events change the finder, and the
 * finder's ChangeSignal rebuilds the list and calls UpdateUI, which also makes the checkboxes
 * match the current mode. The VesselFinder setter must run before any handler that touches
 * _finder; most handlers dereference it without a null check.
 */
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Properties;
using System.Collections.Generic;
namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing
{
  using Meltavex.PACS.Graphics;
  using System;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Forms;

  public partial class VesselTools : ToolWindow
  {
    VesselFinder       _finder;
    SettingsDialog     _settingsDlg;
    /// <summary>
    /// Remembers the last label item picked, so that when the menu is opened again its chain of
    /// submenus can be reopened.
    /// </summary>
    ToolStripItem      _lastClicked;
    /// <summary>
    /// Holds each camera's ToParentTransform as it was when draw-to-extend mode was entered, so
    /// leaving the mode can put the views back.
    /// </summary>
    Dictionary<CameraModel, Matrix> _savedTransforms;

    public VesselTools()
    {
      InitializeComponent();

      buttonGear.Visible = Licensing.IsBeta;
      WireupLabelingMenu(contextMenuStripLabels.Items);

      // Tags tie each checkbox to its mode; UpdateFinderModeButton and the shared CheckedChanged
      // handler only act on checkboxes that carry a tag.
      checkBoxClickToFind.Tag = FinderMode.ClickToFind;
      checkBoxDrawToExtend.Tag = FinderMode.DrawToExtend;
      checkBoxEndpoints.Tag = FinderMode.Endpoints;
      checkBoxErase.Tag = FinderMode.Erase;
      checkBoxJoin.Tag = FinderMode.Join;
    }

    public VesselFinder VesselFinder { set {
        _finder = value;
        if (_finder == null)
          return;

        _finder.ChangeSignal.Fired += ChangeSignal_Fired;

        // Pushes the trackbar's starting value (7 from the designer) so the finder and the slider
        // agree before any scroll.
        _finder.SetSensitivity( trackBarTolerance.Value );
        ChangeSignal_Fired(null, null);
        UpdateUI();
    } }

    void WireupLabelingMenu( ToolStripItemCollection menu )
    {
      foreach( ToolStripItem li in menu ) 
        if (li is ToolStripDropDownItem) {
          var item = li as ToolStripDropDownItem;
          if (item.DropDownItems.Count > 0)
            WireupLabelingMenu(item.DropDownItems);

          // Leaf items and SplitItems get a handler; plain parents such as coronary only open
          // submenus, while a SplitItem such as vertebral can be picked as a label and also has
          // children.
          if (item.DropDownItems.Count == 0 || li is SplitItem ) {
            li.Click += (sender, args) =>
            {
              var citem = sender as ToolStripItem;
              if( citem.Visible )
                return;
              _lastClicked = citem;

              if (listBoxVessels.SelectedItems.Count > 0)
              {
                var idx = listBoxVessels.SelectedIndices[0];
                // apply this label to the vessel
                if (_finder.UndoRedoSplines.Value != null && _finder.UndoRedoSplines.Value.Count > idx)
                {
                  // The label is the menu item's Text, applied to the spline at the list's
                  // selected index; the count check guards against the list and the spline
                  // collection being out of step.
                  _finder.UndoRedoSplines.Value[idx].Label = citem.Text;
                  ChangeSignal_Fired(null, null);
                }
              }
            };
          }
        }
    }

    protected void UpdateFinderModeButton( CheckBox checkbox )
    {
      if (checkbox.Tag != null)
      {
        FinderMode checkboxMode = (FinderMode)checkbox.Tag;
        bool triggered = (_finder.FinderMode == checkboxMode);
        // Assigning only on a real change limits how often CheckedChanged is raised; when it is,
        // unchecking does not clear the new mode, because the handler resets only a mode equal to
        // its own tag.
        if (checkbox.Checked != triggered)
          checkbox.Checked = triggered;
      }
    }

    protected void UpdateUI()
    {
      if (_finder == null)
        return;

      var joinRegions = _finder.UndoRedoRegions.Value;

      // if the regions get removed, kick us out
      if (_finder.FinderMode == FinderMode.Endpoints && joinRegions == null
          || _finder.FinderMode == FinderMode.Erase && joinRegions == null
          || _finder.FinderMode == FinderMode.Join && joinRegions == null
          || _finder.FinderMode == FinderMode.Join && joinRegions.Count < 2)
        _finder.FinderMode = FinderMode.None;

      // Set the checkboxes
      UpdateFinderModeButton( checkBoxClickToFind );
      UpdateFinderModeButton( checkBoxDrawToExtend );
      UpdateFinderModeButton( checkBoxJoin      );
      UpdateFinderModeButton( checkBoxErase     );
      UpdateFinderModeButton( checkBoxEndpoints );

      checkBoxEndpoints.Enabled = _finder.UndoRedoRegions.Value != null;
      checkBoxErase.Enabled     = _finder.UndoRedoRegions.Value != null;
      checkBoxJoin.Enabled      = ( _finder.UndoRedoRegions.Value != null 
                                    && _finder.UndoRedoRegions.Value.Count > 1);

      // Set the undo/redo buttons
      buttonUndo.Enabled    = _finder.UndoRedo.CanUndo;
      buttonRedo.Enabled    = _finder.UndoRedo.CanRedo;

      checkBoxSculpt.Checked = _finder.FinderSettings.SculptVessel;

      // Disable labeling and saving if there are no vessels
      buttonHeart.Enabled  = listBoxVessels.Items.Count > 0; 
      buttonSave.Enabled   = listBoxVessels.Items.Count > 0;

      var scene = _finder.TopModel as SceneModel;
      if (scene != null)
      {
        // The thickness annotations get in the way while we're painting or editing
        bool showAnno = !(_finder.FinderMode == FinderMode.ClickToFind ||
                          _finder.FinderMode == FinderMode.DrawToExtend);
        // The scene is signalled only when the flag actually flips, so repeated UpdateUI calls do
        // not cause redraws.
        if (scene.AnnotationSettings.ShowThickness != showAnno)
        {
          scene.AnnotationSettings.ShowThickness = showAnno;
          scene.ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image, null);
        }
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      UpdateUI();
    }
    protected override void OnClosing(CancelEventArgs e)
    {
      // Resetting the mode here also runs before buttonSave_Click calls CreateVesselMetrics, since
      // Close raises Closing first.
      if (_finder != null)
      {
        _finder.FinderMode = FinderMode.None;
        UpdateUI();
      }
      base.OnClosing(e);
    }

    protected void closeSettingsDlg()
    {
      if (_settingsDlg != null)
      {
        _settingsDlg.Close();
        _settingsDlg.Dispose();
        _settingsDlg = null;
      }
    }

    void ChangeSignal_Fired(object sender, ChangeSignalArgs e)
    {
      var s = _finder.UndoRedoSplines.Value;
      // When the counts match, items are only retitled in place, which keeps the current list
      // selection; any change in count clears and rebuilds the list.
      if (s != null && s.Count == listBoxVessels.Items.Count)
      {
        for( int i = 0; i < s.Count; ++i )
          listBoxVessels.Items[i].Text = s[i].Label;
      }
      else
      {
        listBoxVessels.Items.Clear();
        if (s != null)
        {
          foreach (var v in s)
            listBoxVessels.Items.Add(v.Label);
          if (_finder.CurrentSplineIndex >= 0)
            listBoxVessels.Items[_finder.CurrentSplineIndex].Selected = true;
        }
      }
      UpdateUI();
    }

    void checkBox_FinderMode_CheckedChanged(object sender, EventArgs e)
    {
      var checkbox = (CheckBox)sender;
      if (checkbox != null && checkbox.Tag != null)
      {
        FinderMode checkboxMode = (FinderMode)checkbox.Tag;
        if (checkbox.Checked)
          _finder.FinderMode = checkboxMode;
        else if (_finder.FinderMode == checkboxMode)
          _finder.FinderMode = FinderMode.None;
      }

      UpdateUI();
    }

    void checkBoxDrawToExtend_CheckedChanged(object sender, EventArgs e)
    {
      if(checkBoxDrawToExtend.Checked) {
        // Entering the mode snapshots every camera under the scene, keyed by the camera object.
        _savedTransforms = new Dictionary<CameraModel, Matrix>();
        ( _finder.TopModel as SceneModel ).GetAllDecendantsOfType<CameraModel>().ForEach(c => _savedTransforms.Add(c, c.ToParentTransform));
      }
      else if ( _finder.FinderMode == FinderMode.DrawToExtend && _savedTransforms != null )
        (_finder.TopModel as SceneModel).GetAllDecendantsOfType<CameraModel>().ForEach(c =>
        {
          // Cameras added since the snapshot are skipped.
          if( _savedTransforms.ContainsKey( c ) )
            c.ToParentTransform = _savedTransforms[c];
        });

      // Restoring runs before the shared handler, so the mode test above still sees DrawToExtend
      // when the user unchecks this box; if another mode's box took over, the mode has already
      // changed and the views are left as they are.
      checkBox_FinderMode_CheckedChanged(sender, e);
    }

    private void trackBar1_Scroll(object sender, EventArgs e)
    {
      _finder.SetSensitivity(trackBarTolerance.Value);
      // Moving the slider also switches the finder back to click-to-find, and an open settings
      // dialog is refreshed to show the new values.
      _finder.FinderMode = FinderMode.ClickToFind;
      if (_settingsDlg != null)
        _settingsDlg.UpdateSettingValues( _finder.FinderSettings );
      UpdateUI();
    }

    private void buttonUndo_Click(object sender, EventArgs e)
    {
      _finder.UndoRedo.Undo();
      UpdateUI();
    }

    private void buttonRedo_Click(object sender, EventArgs e)
    {
      _finder.UndoRedo.Redo();
      UpdateUI();
    }

    private void buttonSave_Click(object sender, EventArgs e)
    {
      Close();
      _finder.CreateVesselMetrics( null );
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      // TopModel is read before the finder is detached and disposed, so the scene can still be
      // told to redraw afterwards.
      var topModel = _finder.TopModel;
      _finder.RemoveFromParent();
      _finder.Dispose();
      
      topModel.ChangeSignal.Fire( null, false );

      Close();
    }

    private void buttonGear_Click(object sender, EventArgs e)
    {
      // Only one settings dialog is kept; any earlier one is closed and disposed first.
      closeSettingsDlg();
      _settingsDlg = new SettingsDialog(_finder.FinderSettings);
      _settingsDlg.Owner = this;      
      _settingsDlg.ShowInTaskbar = false;
      _settingsDlg.DialogChanged += (s, a) =>
                              {
                                // Settings edits request a redraw of the tool stage only.
                                _finder.ChangeSignal.Fire( null, false, DrawStage.Stage3_PostImage, DrawType.Tool, null );
                              };
      _settingsDlg.Show();      
    }

    private void listBoxVessels_SelectedIndexChanged(object sender, EventArgs e)
    {
      var splines = listBoxVessels.SelectedIndices;
      // Clearing the selection leaves CurrentSplineIndex unchanged.
      if (splines.Count > 0)
        _finder.CurrentSplineIndex = splines[0];
    }

    private void checkBox1_CheckedChanged(object sender, EventArgs e)
    {
      _finder.FinderSettings.SculptVessel = checkBoxSculpt.Checked;
      UpdateUI();
    }

    private void buttonHeart_Click(object sender, EventArgs e)
    {
      contextMenuStripLabels.Show(MousePosition);
    }

    private void contextMenuStripLabels_Opened(object sender, EventArgs e)
    {
      if (listBoxVessels.SelectedIndices.Count == 0)
        return;
      if (_lastClicked != null)
      {
        var owners = new System.Collections.Generic.Stack<ToolStripDropDownItem>();
        var owner = _lastClicked.Owner;
        // Walks up from the item's menu, pushing each parent item, and stops at the context menu
        // itself, which has no OwnerItem. For posterior inferior cerebellar this pushes vertebral
        // then cranial, and the pops open cranial first, then vertebral.
        while (owner is ToolStripDropDownMenu)
        {
          var ownerMenu = (owner as ToolStripDropDownMenu).OwnerItem as ToolStripDropDownItem;
          if (ownerMenu != null)
            owners.Push(ownerMenu);
          owner = ownerMenu != null ? ownerMenu.Owner : null;
        }
        while (owners.Count > 0)
          owners.Pop().ShowDropDown();
      }
    }

    private void listBoxVessels_AfterLabelEdit(object sender, LabelEditEventArgs e)
    {
      // Blank or whitespace names are ignored, so the list keeps the spline's current label after
      // the refresh.
      if (_finder.UndoRedoSplines.Value != null && !String.IsNullOrWhiteSpace(e.Label))
      {
        _finder.UndoRedoSplines.Value[_finder.CurrentSplineIndex].Label = e.Label;
        ChangeSignal_Fired(null, null);
      }
    }
  }
}
