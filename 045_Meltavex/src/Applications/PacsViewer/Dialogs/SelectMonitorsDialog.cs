/*
 * Lets the user choose which displays to use and whether new studies go on the left. Assigning
 * Monitors builds one clickable MonitorPanel per display, scaled from each display's bounds.
 * Without the PacsViewerReadStudies permission only one panel may be selected at a time. On OK the
 * choices are written back as Enabled flags into the same DisplayMonitors object the caller
 * assigned.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer.Dialogs
{
    internal class SelectMonitorsDialog : Form
    {
        private DisplayMonitors _monitors;

        private Panel controlPanel;
        private Panel borderPanel;
        private Label instructions;
        private GroupBox oldStudiesGB;
        private RadioButton newOnLeftRB;
        private RadioButton oldOnLeftRB;
        private Button okButton;
        private Button cancelButton;
        private MonitorsPanel _monitorPanel;

        public SelectMonitorsDialog()
        {
            InitializeComponent();
        }

        public DisplayMonitors Monitors
        {
            get { return _monitors; }
            // Monitors must be set before OK is clicked, because OnOKClicked iterates the panels
            // this call creates.
            set
            {
                _monitors = value;
                _monitorPanel.InitializeMonitors(_monitors);
            }
        }

        public bool NewStudiesOnLeft
        {
            get { return newOnLeftRB.Checked; }
            set { newOnLeftRB.Checked = value; oldOnLeftRB.Checked = !value; }
        }


        private void OnOKClicked(object sender, EventArgs e)
        {
            // Copies each panel's selection into the monitor at the same index, relying on the
            // panels having been built from this same Monitors collection.
            for (int i = 0; i < _monitorPanel.MonitorPanels.Length; i++)
            {
                Monitors[i].Enabled = _monitorPanel.MonitorPanels[i].Selected;
            }
            // If every monitor was deselected, the first is re-enabled so at least one display
            // stays in use.
            if (Monitors.EnabledCount == 0)
            {
                Monitors[0].Enabled = true;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectMonitorsDialog));
            this.controlPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.oldStudiesGB = new System.Windows.Forms.GroupBox();
            this.oldOnLeftRB = new System.Windows.Forms.RadioButton();
            this.newOnLeftRB = new System.Windows.Forms.RadioButton();
            this.borderPanel = new System.Windows.Forms.Panel();
            this.instructions = new System.Windows.Forms.Label();
            this._monitorPanel = new Meltavex.Applications.PacsViewer.Dialogs.MonitorsPanel();
            this.controlPanel.SuspendLayout();
            this.oldStudiesGB.SuspendLayout();
            this.borderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // controlPanel
            // 
            this.controlPanel.Controls.Add(this.cancelButton);
            this.controlPanel.Controls.Add(this.okButton);
            this.controlPanel.Controls.Add(this.oldStudiesGB);
            resources.ApplyResources(this.controlPanel, "controlPanel");
            this.controlPanel.Name = "controlPanel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.OnOKClicked);
            // 
            // oldStudiesGB
            // 
            resources.ApplyResources(this.oldStudiesGB, "oldStudiesGB");
            this.oldStudiesGB.Controls.Add(this.oldOnLeftRB);
            this.oldStudiesGB.Controls.Add(this.newOnLeftRB);
            this.oldStudiesGB.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.oldStudiesGB.Name = "oldStudiesGB";
            this.oldStudiesGB.TabStop = false;
            // 
            // oldOnLeftRB
            // 
            resources.ApplyResources(this.oldOnLeftRB, "oldOnLeftRB");
            this.oldOnLeftRB.Name = "oldOnLeftRB";
            // 
            // newOnLeftRB
            // 
            this.newOnLeftRB.Checked = true;
            resources.ApplyResources(this.newOnLeftRB, "newOnLeftRB");
            this.newOnLeftRB.Name = "newOnLeftRB";
            this.newOnLeftRB.TabStop = true;
            // 
            // borderPanel
            // 
            this.borderPanel.BackColor = System.Drawing.SystemColors.Control;
            this.borderPanel.Controls.Add(this.instructions);
            this.borderPanel.Controls.Add(this._monitorPanel);
            resources.ApplyResources(this.borderPanel, "borderPanel");
            this.borderPanel.Name = "borderPanel";
            // 
            // instructions
            // 
            resources.ApplyResources(this.instructions, "instructions");
            this.instructions.Name = "instructions";
            // 
            // _monitorPanel
            // 
            this._monitorPanel.BackColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(this._monitorPanel, "_monitorPanel");
            this._monitorPanel.Name = "_monitorPanel";
            // 
            // ConfigureMonitorsDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.borderPanel);
            this.Controls.Add(this.controlPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureMonitorsDialog";
            this.ShowInTaskbar = false;
            this.controlPanel.ResumeLayout(false);
            this.oldStudiesGB.ResumeLayout(false);
            this.borderPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }

    internal class MonitorsPanel : Panel
    {
        private float _scale;
        private MonitorPanel[] _monitors;

        public MonitorPanel[] MonitorPanels
        {
            get { return _monitors; }
        }

        public void InitializeMonitors(DisplayMonitors monitors)
        {
            _monitors = new MonitorPanel[monitors.Count];
            // Tracks whether a panel has been selected yet; the first enabled monitor is always
            // selected. Example without the permission and Enabled flags [false, true, true]:
            // panel 1 mirrors false, panel 2 is selected and panel 3 is forced off. With the
            // permission, later panels mirror their Enabled flag.
            bool selected = false;
            for (int i = 0; i < _monitors.Length; i++)
            {
                _monitors[i] = new MonitorPanel(i + 1);
                if (selected && !Pacs.PacsViewer.App.Instance.IsAuthorized<PACS.Services.NovaPacsPermission>(PACS.Services.NovaPacsPermission.PacsViewerReadStudies))
                {
                    _monitors[i].Selected = false;
                }
                else if (!selected && monitors[i].Enabled)
                {
                    _monitors[i].Selected = true;
                    selected = true;
                }
                else
                {
                    _monitors[i].Selected = monitors[i].Enabled;
                }
                // Subscribed only after the initial Selected value is set, so initialization does
                // not trigger the single-selection rule.
                _monitors[i].SelectionChanged += OnMonitorSelectionChanged;
                Controls.Add(_monitors[i]);
            }

            LayoutMonitorPanels(monitors);
        }

        private void OnMonitorSelectionChanged(object sender, EventArgs e)
        {
            MonitorPanel selectedPanel = (MonitorPanel)sender;
            for (int i = 0; i < _monitors.Length; i++)
            {
                // When a panel becomes selected and the permission is missing, every other panel
                // is cleared. Clearing raises their own SelectionChanged, but those senders are
                // now unselected, so the handler does nothing more.
                if (_monitors[i] != sender && selectedPanel.Selected
                    && !Pacs.PacsViewer.App.Instance.IsAuthorized<PACS.Services.NovaPacsPermission>(PACS.Services.NovaPacsPermission.PacsViewerReadStudies))
                {
                    _monitors[i].Selected = false;
                }
            }
        }

        private void LayoutMonitorPanels(DisplayMonitors monitors)
        {
            // Get the outside bounds of the monitors:
            int left = monitors[0].Bounds.X;
            int right = monitors[0].Bounds.Right;
            int top = monitors[0].Bounds.Y;
            int bottom = monitors[0].Bounds.Bottom;
            for (int i = 1; i < monitors.Count; i++)
            {
                Rectangle r = monitors[i].Bounds;
                if (r.X < left) left = r.X;
                if (r.Right > right) right = r.Right;
                if (r.Y < top) top = r.Y;
                if (r.Bottom > bottom) bottom = r.Bottom;
            }
            // Scales by whichever axis needs more shrinking, so the combined bounds fit the client
            // area less a 20-pixel margin on each side. Example: 3840x1080 of monitors in a
            // 440x300 panel gives ratios 9.6 and about 4.15, so the scale is 400/3840, about
            // 0.104.
            if (((float)(right - left) / (float)(ClientRectangle.Width - 40)) >
                ((float)(bottom - top) / (float)(ClientRectangle.Height - 40)))
            {
                _scale = (float)(ClientRectangle.Width - 40) / (float)(right - left);
            }
            else
            {
                _scale = (float)(ClientRectangle.Height - 40) / (float)(bottom - top);
            }
            // Moving the origin back by 20/scale desktop units puts the leftmost and topmost edges
            // 20 pixels in: in the example offsetX is -192, and (0+192)*0.104 = 20.
            int offsetX = (int)(left - 20f / _scale);
            int offsetY = (int)(top - 20f / _scale);

            SuspendLayout();
            for (int i = 0; i < _monitors.Length; i++)
            {
                Rectangle r = monitors[i].Bounds;
                _monitors[i].Location = new Point((int)((r.X - offsetX) * _scale), (int)((r.Y - offsetY) * _scale));
                _monitors[i].Size = new Size((int)(r.Width * _scale), (int)(r.Height * _scale));
            }
            ResumeLayout(true);
        }
    }

    internal class MonitorPanel : Panel
    {
        private bool _selected;
        private Label _idLabel = new Label();
        /// <summary>
        /// These pens are static and shared by every panel: white outlines an unselected monitor
        /// and red a selected one.
        /// </summary>
        static Pen _borderPen = new Pen(System.Drawing.Color.White, 1.0f);
        static Pen _selectedPen = new Pen(System.Drawing.Color.Red, 1.0f);

        public MonitorPanel(int id)
        {
            this.BackColor = SystemColors.Desktop;
            _idLabel.ForeColor = System.Drawing.Color.White;
            _idLabel.BackColor = System.Drawing.Color.Transparent;
            _idLabel.Font = new Font(this.Font.FontFamily, this.Font.Size * 4.0f);
            _idLabel.Text = id.ToString();
            _idLabel.TextAlign = ContentAlignment.MiddleCenter;
            // The label fills the panel and receives the clicks, so the toggle is wired to the
            // label rather than to the panel.
            _idLabel.Dock = DockStyle.Fill;
            _idLabel.Click += OnLabelClicked;
            this.Controls.Add(_idLabel);
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (value != _selected)
                {
                    _selected = value;
                    if (SelectionChanged != null)
                    {
                        SelectionChanged(this, EventArgs.Empty);
                    }
                    this.Invalidate();
                }
            }
        }

        public event EventHandler SelectionChanged;

        private void OnLabelClicked(object sender, EventArgs e)
        {
            Selected = !Selected;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // One pixel is subtracted so the right and bottom edges of the outline fall inside the
            // client area.
            e.Graphics.DrawRectangle(_selected ? _selectedPen : _borderPen,
                new Rectangle(0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1));
        }

    }

}
