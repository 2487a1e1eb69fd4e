/*
 * Base form for windows that remember their size and position in DialogPreferences, taken from a
 * provider. It restores them on load, saves them on every move, resize and close while the window
 * is in the Normal state, and repositions itself when the parent form resizes. Both are saved only
 * when SaveSize and SaveLocation are set. Positions are worked out by the preferences relative to
 * the parent form.
 */
using System;
using System.Windows.Forms;

using Meltavex.Applications.PacsViewer.AppCore.Options;

namespace Meltavex.Applications.PacsViewer
{
  /// <summary>
  /// Base class for windows that need to be notified when the
  ///  parent window's properties change.
  /// </summary>
  public class ViewerChildWindow : Form
  {
    private DialogPreferences _preferences;
    private Form _parent;
    private System.ComponentModel.IContainer components;

    public ViewerChildWindow(Form parent, IDialogPreferenceProvider prefProvider)
    {
      if (DesignMode) return;

      this.InitializeComponent();

      this.SaveSize = true;
      this.SaveLocation = true;

      // A provider is required, since every save and restore goes through the preferences it
      // returns.
      if (prefProvider == null)
        throw new ArgumentException(Strings.R_ViewerChildWindow0001);

      _preferences = prefProvider.GetPreferences(this);

      // Repositions this window whenever the parent form is resized.
      if ((_parent = parent) != null)
      {
        _parent.SizeChanged += this.OnParentSizeChanged;
      }
    }

    /// <summary>
    /// SaveSize and SaveLocation stay false here, so the handlers below never touch _preferences,
    /// which remains null.
    /// </summary>
    public ViewerChildWindow()
    {
      this.InitializeComponent();
    }

    public DialogPreferences Preferences
    {
      get { return _preferences; }
    }

    public bool SaveSize { get; set; }
    public bool SaveLocation { get; set; }

    private void OnParentSizeChanged(object sender, EventArgs e)
    {
      if (_preferences != null)
      {
        this.Location = _preferences.GetLocation(this.Size, _parent);
      }
    }

    /// <summary>
    /// When the form closes, store the current size for later use when possible.
    /// </summary>
    /// <param name="e">Event args</param>
    protected override void OnClosed(EventArgs e)
    {
      // Only a Normal-state window is saved, so a maximised or minimised size and position are not
      // stored.
      if (this.WindowState == FormWindowState.Normal && !DesignMode)
      {
        if (this.SaveLocation)
        {
          _preferences.SetLocation(this.Location, _parent);
        }

        if (this.SaveSize)
        {
          _preferences.Size = this.Size;
        }
      }

      base.OnClosed(e);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // The Visible check keeps size changes made before the window is shown, such as the restore
      // in OnLoad, from being saved as preferences.
      if (this.SaveSize && this.Visible && this.WindowState == FormWindowState.Normal && !DesignMode)
      {
        _preferences.Size = this.Size;
      }
    }

    protected override void OnMove(EventArgs e)
    {
      base.OnMove(e);
      if (this.SaveLocation && this.Visible && this.WindowState == FormWindowState.Normal && !DesignMode)
      {
        _preferences.SetLocation(this.Location, _parent);
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // Size is restored before location because GetLocation takes the window size.
      if (this.SaveSize && !DesignMode)
        this.Size = _preferences.Size;

      if (this.SaveLocation && !DesignMode)
        this.Location = _preferences.GetLocation(this.Size, _parent);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewerChildWindow));
      this.SuspendLayout();
      // 
      // ViewerChildWindow
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "ViewerChildWindow";
      this.ResumeLayout(false);
    }
  }
}
