using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
  /// <summary>
  /// The <see cref="ButtonsControl"/> class provides a simple panel with a number of buttons which may be oriented either horizontally or 
  /// vertically. 
  /// </summary>
  public partial class ButtonsControl : UserControl
  {
    /// <summary>
    /// Describes a button to be drawn as part of a series
    /// </summary>
    public class ButtonDefinition
    {
      /// <summary>
      /// The text displayed for the button
      /// </summary>
      public string Label;
      
      /// <summary>
      /// The tool-tip for the button
      /// </summary>
      public string ToolTip;
      
      /// <summary>
      /// The action to use when the button is selected
      /// </summary>
      public EventHandler Action;
      
      /// <summary>
      /// Application defined tag
      /// </summary>
      public object Tag;
      
      /// <summary>
      /// If the button is a radio button, whether the button is checked by default
      /// </summary>
      public bool Checked;
    }
    
    /// <summary>
    /// True only while a tool-tip shown by OnTimerTick is up.
    /// </summary>
    private bool _toolTipDisplayed;
    private Control _toolTipTriggerCtrl;
    private Dictionary<string, ButtonBase> _buttonControls;

    /// <summary>
    /// Gets/sets the collection of buttons displayed by this control.
    /// </summary>
    public Dictionary<string, ButtonBase> ButtonControls
    {
      get { return _buttonControls; }
      set { _buttonControls = value; }
    }

    #region Private Members

    /// <summary>
    /// A timer used to fire button tool-tips
    /// </summary>
    private Timer _toolTipTimer = new Timer();
    
    #endregion

    /// <summary>
    /// Initializes the control
    /// </summary>
    public ButtonsControl(FlowDirection flowDirection)
    {
      InitializeComponent();
      _layoutPanel.FlowDirection = flowDirection;
      // The delayed show reuses the tool-tip's own InitialDelay as the timer interval.
      _toolTipTimer.Interval = _toolTip.InitialDelay;
      _toolTipTimer.Tick += OnTimerTick;

      _buttonControls = new Dictionary<string, ButtonBase>();
    }

    /// <summary>
    /// Add a number of buttons to the button control.
    /// </summary>
    /// <param name="buttonDefs">The definitions of the buttons to include</param>
    /// <param name="radioButtons">If true, the buttons will draw as radio buttons otherwise they will draw as normal buttons</param>
    public void AddButtons(IEnumerable<ButtonDefinition> buttonDefs, bool radioButtons)
    {
      foreach (ButtonDefinition buttonDef in buttonDefs)
      {
        ButtonBase btn;
        if (radioButtons)
        {
          var radioButton = new RadioButton();
          btn = radioButton;
          radioButton.Appearance = Appearance.Button;
          // Checked is set before the handler is attached, so the default state does not invoke
          // Action.
          radioButton.Checked = buttonDef.Checked;
          // Action runs on CheckedChanged, so it fires both when a button is checked and when it
          // is unchecked. All radio buttons share _layoutPanel, so they form one group across
          // calls.
          radioButton.CheckedChanged += buttonDef.Action;
        }
        else
        {
          btn = new Button();
          btn.Click += buttonDef.Action;
        }
        btn.Margin = new Padding(0);
        // Label is both the control name and the dictionary key.
        btn.Name = buttonDef.Label;
        btn.Size = new Size(36, 24);
        btn.TabIndex = 0;
        btn.TabStop = true;
        btn.Text = buttonDef.Label;
        btn.TextAlign = ContentAlignment.MiddleCenter;
        btn.UseVisualStyleBackColor = true;
        btn.Tag = buttonDef.Tag;
        btn.MouseEnter += OnMouseEnterButton;
        btn.MouseLeave += OnMouseLeaveButton;
        btn.MouseMove += OnMouseMoveButton;
        _layoutPanel.Controls.Add(btn);
        // A duplicate Label throws here, after the button has already been added to the panel.
        _buttonControls.Add(btn.Name, btn);

        // set the tooltip
        _toolTip.SetToolTip(btn, buttonDef.ToolTip);
      }
    }

    #region Events

    /// <summary>
    /// Invoked when the mouse leaves a button
    /// </summary>
    private void OnMouseLeaveButton(object sender, EventArgs e)
    {
      if (_toolTipDisplayed)
      {
        _toolTipTimer.Stop();
        _toolTip.Hide(this);
        _toolTipDisplayed = false;
      }
      _toolTipTriggerCtrl = null;
    }

    /// <summary>
    /// Invoked when the mouse enters a button
    /// </summary>
    private void OnMouseEnterButton(object sender, EventArgs e)
    {
      if (sender is Control)
      {
        _toolTipTriggerCtrl = sender as Control;
      }
    }

    /// <summary>
    /// Invoked when the mouse moves within a button
    /// </summary>
    private void OnMouseMoveButton(object sender, MouseEventArgs e)
    {
      // Each move restarts the delay, so the tip shows only after the mouse rests for
      // InitialDelay. Once it is shown, further moves do not restart it.
      _toolTipTimer.Stop();
      if (!_toolTipDisplayed)
      {
        _toolTipTimer.Start();
      }
    }

    /// <summary>
    /// Invoked when the tool-tip timer is ticking
    /// </summary>
    private void OnTimerTick(object sender, EventArgs e)
    {
      try
      {
        // The timer is stopped first so the tip is shown once per rest.
        _toolTipTimer.Stop();
        var toolTip = _toolTip.GetToolTip(_toolTipTriggerCtrl);
        var mousePos = PointToClient(MousePosition);

        // Placed one cursor height below the pointer, in this control's coordinates, and hidden
        // after AutoPopDelay. If anything here throws, _toolTipDisplayed stays false.
        _toolTip.Show(toolTip, this,
          new Point(mousePos.X, mousePos.Y + Cursor.Current.Size.Height),
          _toolTip.AutoPopDelay);
        _toolTipDisplayed = true;
      }
      catch (Exception)
      {
      }
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion
  }
}
