namespace Meltavex.PACS.Graphics.Drawing
{
    partial class LutEditor
    {
        private System.Windows.Forms.TableLayoutPanel window_tableLayoutPanel;
        private Controls.CheckerboardPanel colorMap_checkerboardPanel;
        private Controls.CheckerboardPanel currentColor_checkerboardPanel;
        private Controls.Gradient3DPanel colorMap_gradient3DPanel;
        private Controls.Gradient3DPanel currentColor_gradient3DPanel;
        private Controls.LutPlotBase lutPlot;

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel lutEditor_tableLayoutPanel;
        private System.Windows.Forms.Button export_button;
        private System.Windows.Forms.Panel buttonPanel_panel;
        private System.Windows.Forms.Button import_button;
        private System.Windows.Forms.Button cancel_button;
        private System.Windows.Forms.Button ok_button;
        private System.Windows.Forms.TextBox name_textBox;
        private System.Windows.Forms.Label name_label;
        private Controls.CheckerboardPanel fullGradient_checkerboardPanel;
        private Controls.Gradient3DPanel fullGradient_gradient3DPanel;
        private System.Windows.Forms.CheckBox update_checkBox;
        #region Windows Form Designer generated code
        /// <summary>
        /// This method is the core of the designer.
        /// Do not edit the contents of this method using the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.window_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lutEditor_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.colorMap_checkerboardPanel = new Meltavex.PACS.Graphics.Drawing.Controls.CheckerboardPanel();
            this.colorMap_gradient3DPanel = new Meltavex.PACS.Graphics.Drawing.Controls.Gradient3DPanel();
            this.lutPlot = new Meltavex.PACS.Graphics.Drawing.Controls.LutRGBAPlot();
            this.currentColor_checkerboardPanel = new Meltavex.PACS.Graphics.Drawing.Controls.CheckerboardPanel();
            this.currentColor_gradient3DPanel = new Meltavex.PACS.Graphics.Drawing.Controls.Gradient3DPanel();
            this.fullGradient_checkerboardPanel = new Meltavex.PACS.Graphics.Drawing.Controls.CheckerboardPanel();
            this.fullGradient_gradient3DPanel = new Meltavex.PACS.Graphics.Drawing.Controls.Gradient3DPanel();
            this.buttonPanel_panel = new System.Windows.Forms.Panel();
            this.name_textBox = new System.Windows.Forms.TextBox();
            this.name_label = new System.Windows.Forms.Label();
            this.ok_button = new System.Windows.Forms.Button();
            this.cancel_button = new System.Windows.Forms.Button();
            this.import_button = new System.Windows.Forms.Button();
            this.export_button = new System.Windows.Forms.Button();
            this.update_checkBox = new System.Windows.Forms.CheckBox();
            this.window_tableLayoutPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.lutEditor_tableLayoutPanel.SuspendLayout();
            this.colorMap_checkerboardPanel.SuspendLayout();
            this.currentColor_checkerboardPanel.SuspendLayout();
            this.fullGradient_checkerboardPanel.SuspendLayout();
            this.buttonPanel_panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // window_tableLayoutPanel
            // 
            this.window_tableLayoutPanel.ColumnCount = 1;
            this.window_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 1.737757F));
            this.window_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 98.26225F));
            this.window_tableLayoutPanel.Controls.Add(this.panel1, 1, 0);
            this.window_tableLayoutPanel.Controls.Add(this.buttonPanel_panel, 1, 1);
            this.window_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.window_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.window_tableLayoutPanel.Name = "window_tableLayoutPanel";
            this.window_tableLayoutPanel.RowCount = 2;
            this.window_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 94.47514F));
            this.window_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5.524862F));
            this.window_tableLayoutPanel.Size = new System.Drawing.Size(633, 543);
            this.window_tableLayoutPanel.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lutEditor_tableLayoutPanel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(627, 506);
            this.panel1.TabIndex = 3;
            // 
            // lutEditor_tableLayoutPanel
            // 
            this.lutEditor_tableLayoutPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.InsetDouble;
            this.lutEditor_tableLayoutPanel.ColumnCount = 2;
            this.lutEditor_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 6.856187F));
            this.lutEditor_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 93.14381F));
            this.lutEditor_tableLayoutPanel.Controls.Add(this.colorMap_checkerboardPanel, 1, 1);
            this.lutEditor_tableLayoutPanel.Controls.Add(this.lutPlot, 1, 0);
            this.lutEditor_tableLayoutPanel.Controls.Add(this.currentColor_checkerboardPanel, 0, 1);
            this.lutEditor_tableLayoutPanel.Controls.Add(this.fullGradient_checkerboardPanel, 0, 0);
            this.lutEditor_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lutEditor_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.lutEditor_tableLayoutPanel.Name = "lutEditor_tableLayoutPanel";
            this.lutEditor_tableLayoutPanel.RowCount = 2;
            this.lutEditor_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 90.56225F));
            this.lutEditor_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 9.437751F));
            this.lutEditor_tableLayoutPanel.Size = new System.Drawing.Size(627, 506);
            this.lutEditor_tableLayoutPanel.TabIndex = 0;
            // 
            // colorMap_checkerboardPanel
            // 
            this.colorMap_checkerboardPanel.BackColor = System.Drawing.Color.Black;
            this.colorMap_checkerboardPanel.Controls.Add(this.colorMap_gradient3DPanel);
            this.colorMap_checkerboardPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.colorMap_checkerboardPanel.DoSurfaceCaching = false;
            this.colorMap_checkerboardPanel.GraphicsProvider = null;
            this.colorMap_checkerboardPanel.HiQualitySurface = false;
            this.colorMap_checkerboardPanel.Location = new System.Drawing.Point(51, 459);
            this.colorMap_checkerboardPanel.Name = "colorMap_checkerboardPanel";
            this.colorMap_checkerboardPanel.Size = new System.Drawing.Size(570, 41);
            this.colorMap_checkerboardPanel.SurfaceChanged = true;
            this.colorMap_checkerboardPanel.TabIndex = 0;
            // 
            // colorMap_gradient3DPanel
            // 
            this.colorMap_gradient3DPanel.AlphaMultiplier = 2F;
            this.colorMap_gradient3DPanel.BackColor = System.Drawing.Color.Black;
            this.colorMap_gradient3DPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.colorMap_gradient3DPanel.DrawingContainer = null;
            this.colorMap_gradient3DPanel.Location = new System.Drawing.Point(0, 0);
            this.colorMap_gradient3DPanel.Name = "colorMap_gradient3DPanel";
            this.colorMap_gradient3DPanel.RangeEnd = 1F;
            this.colorMap_gradient3DPanel.RangeStart = 0F;
            this.colorMap_gradient3DPanel.ShowWindow = false;
            this.colorMap_gradient3DPanel.Size = new System.Drawing.Size(570, 41);
            this.colorMap_gradient3DPanel.TabIndex = 0;
            // 
            // colorMap_gradient3DPanel.VolumeSettings
            // 
            this.colorMap_gradient3DPanel.VolumeSettings = new VolumeSettings() { ColorMap = null, FusionColorMap = null, FusionInverted = false, Inverted = false, PreferredWLSource = WindowLevelSource.Manual};
            // 
            // lutPlot
            // 
            this.lutPlot.BackColor = System.Drawing.Color.Gray;
            this.lutPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lutPlot.DoSurfaceCaching = false;
            this.lutPlot.GraphicsProvider = null;
            this.lutPlot.HiQualitySurface = false;
            this.lutPlot.Location = new System.Drawing.Point(51, 6);
            this.lutPlot.Name = "lutPlot";
            this.lutPlot.Size = new System.Drawing.Size(570, 444);
            this.lutPlot.SurfaceChanged = true;
            this.lutPlot.TabIndex = 1;
            // 
            // currentColor_checkerboardPanel
            // 
            this.currentColor_checkerboardPanel.BackColor = System.Drawing.Color.Black;
            this.currentColor_checkerboardPanel.Controls.Add(this.currentColor_gradient3DPanel);
            this.currentColor_checkerboardPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.currentColor_checkerboardPanel.DoSurfaceCaching = false;
            this.currentColor_checkerboardPanel.GraphicsProvider = null;
            this.currentColor_checkerboardPanel.HiQualitySurface = false;
            this.currentColor_checkerboardPanel.Location = new System.Drawing.Point(6, 459);
            this.currentColor_checkerboardPanel.Name = "currentColor_checkerboardPanel";
            this.currentColor_checkerboardPanel.Size = new System.Drawing.Size(36, 41);
            this.currentColor_checkerboardPanel.SurfaceChanged = true;
            this.currentColor_checkerboardPanel.TabIndex = 2;
            // 
            // currentColor_gradient3DPanel
            // 
            this.currentColor_gradient3DPanel.AlphaMultiplier = 2F;
            this.currentColor_gradient3DPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.currentColor_gradient3DPanel.DrawingContainer = null;
            this.currentColor_gradient3DPanel.Location = new System.Drawing.Point(0, 0);
            this.currentColor_gradient3DPanel.Name = "currentColor_gradient3DPanel";
            this.currentColor_gradient3DPanel.RangeEnd = 1F;
            this.currentColor_gradient3DPanel.RangeStart = 0F;
            this.currentColor_gradient3DPanel.ShowWindow = false;
            this.currentColor_gradient3DPanel.Size = new System.Drawing.Size(36, 41);
            this.currentColor_gradient3DPanel.TabIndex = 0;
            // 
            // currentColor_gradient3DPanel.VolumeSettings
            // 
            this.currentColor_gradient3DPanel.VolumeSettings = new VolumeSettings() { ColorMap = null, FusionColorMap = null, FusionInverted = false, Inverted = false, PreferredWLSource = WindowLevelSource.Manual };
            // 
            // fullGradient_checkerboardPanel
            // 
            this.fullGradient_checkerboardPanel.BackColor = System.Drawing.Color.Black;
            this.fullGradient_checkerboardPanel.Controls.Add(this.fullGradient_gradient3DPanel);
            this.fullGradient_checkerboardPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fullGradient_checkerboardPanel.DoSurfaceCaching = false;
            this.fullGradient_checkerboardPanel.GraphicsProvider = null;
            this.fullGradient_checkerboardPanel.HiQualitySurface = false;
            this.fullGradient_checkerboardPanel.Location = new System.Drawing.Point(6, 6);
            this.fullGradient_checkerboardPanel.Name = "fullGradient_checkerboardPanel";
            this.fullGradient_checkerboardPanel.Size = new System.Drawing.Size(36, 444);
            this.fullGradient_checkerboardPanel.SurfaceChanged = true;
            this.fullGradient_checkerboardPanel.TabIndex = 3;
            // 
            // fullGradient_gradient3DPanel
            // 
            this.fullGradient_gradient3DPanel.AlphaMultiplier = 2F;
            this.fullGradient_gradient3DPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fullGradient_gradient3DPanel.DrawingContainer = null;
            this.fullGradient_gradient3DPanel.Location = new System.Drawing.Point(0, 0);
            this.fullGradient_gradient3DPanel.Name = "fullGradient_gradient3DPanel";
            this.fullGradient_gradient3DPanel.OrientHorizontal = false;
            this.fullGradient_gradient3DPanel.RangeEnd = 1F;
            this.fullGradient_gradient3DPanel.RangeStart = 0F;
            this.fullGradient_gradient3DPanel.ShowWindow = false;
            this.fullGradient_gradient3DPanel.Size = new System.Drawing.Size(36, 444);
            this.fullGradient_gradient3DPanel.TabIndex = 0;
            // 
            // fullGradient_gradient3DPanel.VolumeSettings
            // 
            this.fullGradient_gradient3DPanel.VolumeSettings = new VolumeSettings() { ColorMap = null, FusionColorMap = null, FusionInverted = false, Inverted = false, PreferredWLSource = WindowLevelSource.Manual };
            // 
            // buttonPanel_panel
            // 
            this.buttonPanel_panel.Controls.Add(this.update_checkBox);
            this.buttonPanel_panel.Controls.Add(this.name_textBox);
            this.buttonPanel_panel.Controls.Add(this.name_label);
            this.buttonPanel_panel.Controls.Add(this.ok_button);
            this.buttonPanel_panel.Controls.Add(this.cancel_button);
            this.buttonPanel_panel.Controls.Add(this.import_button);
            this.buttonPanel_panel.Controls.Add(this.export_button);
            this.buttonPanel_panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonPanel_panel.Location = new System.Drawing.Point(3, 515);
            this.buttonPanel_panel.Name = "buttonPanel_panel";
            this.buttonPanel_panel.Size = new System.Drawing.Size(627, 25);
            this.buttonPanel_panel.TabIndex = 5;
            // 
            // name_textBox
            // 
            this.name_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.name_textBox.Location = new System.Drawing.Point(291, 2);
            this.name_textBox.Name = "name_textBox";
            this.name_textBox.Size = new System.Drawing.Size(209, 20);
            this.name_textBox.TabIndex = 11;
            // 
            // name_label
            // 
            this.name_label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.name_label.AutoSize = true;
            this.name_label.Location = new System.Drawing.Point(249, 3);
            this.name_label.Name = "name_label";
            this.name_label.Size = new System.Drawing.Size(35, 13);
            this.name_label.TabIndex = 10;
            this.name_label.Text = Meltavex.PACS.Graphics.Drawing.Strings.Name;
            // 
            // ok_button
            // 
            this.ok_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ok_button.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ok_button.Location = new System.Drawing.Point(506, 0);
            this.ok_button.Name = "ok_button";
            this.ok_button.Size = new System.Drawing.Size(53, 25);
            this.ok_button.TabIndex = 9;
            this.ok_button.Text = Meltavex.PACS.Graphics.Drawing.Strings.OK;
            this.ok_button.UseVisualStyleBackColor = true;
            this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
            // 
            // cancel_button
            // 
            this.cancel_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cancel_button.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel_button.Location = new System.Drawing.Point(565, 0);
            this.cancel_button.Name = "cancel_button";
            this.cancel_button.Size = new System.Drawing.Size(53, 25);
            this.cancel_button.TabIndex = 8;
            this.cancel_button.Text = Meltavex.PACS.Graphics.Drawing.Strings.Cancel;
            this.cancel_button.UseVisualStyleBackColor = true;
            this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
            // 
            // import_button
            // 
            this.import_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.import_button.Cursor = System.Windows.Forms.Cursors.Hand;
            this.import_button.Location = new System.Drawing.Point(3, 0);
            this.import_button.Name = "import_button";
            this.import_button.Size = new System.Drawing.Size(53, 25);
            this.import_button.TabIndex = 7;
            this.import_button.Text = Meltavex.PACS.Graphics.Drawing.Strings.Import;
            this.import_button.UseVisualStyleBackColor = true;
            this.import_button.Click += new System.EventHandler(this.import_button_Click);
            // 
            // export_button
            // 
            this.export_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.export_button.Cursor = System.Windows.Forms.Cursors.Hand;
            this.export_button.Location = new System.Drawing.Point(59, 0);
            this.export_button.Name = "export_button";
            this.export_button.Size = new System.Drawing.Size(53, 25);
            this.export_button.TabIndex = 4;
            this.export_button.Text = Meltavex.PACS.Graphics.Drawing.Strings.Export;
            this.export_button.UseVisualStyleBackColor = true;
            this.export_button.Click += new System.EventHandler(this.export_button_Click);
            // 
            // update_checkBox
            // 
            this.update_checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.update_checkBox.AutoSize = true;
            this.update_checkBox.Checked = true;
            this.update_checkBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.update_checkBox.Location = new System.Drawing.Point(118, 4);
            this.update_checkBox.Name = "update_checkBox";
            this.update_checkBox.Size = new System.Drawing.Size(61, 17);
            this.update_checkBox.TabIndex = 12;
            this.update_checkBox.Text = Meltavex.PACS.Graphics.Drawing.Strings.Update;
            this.update_checkBox.UseVisualStyleBackColor = true;
            this.update_checkBox.CheckedChanged += new System.EventHandler(this.update_checkBox_CheckedChanged);
            // 
            // LutEditor
            // 
            this.AcceptButton = this.ok_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.CancelButton = this.cancel_button;
            this.ClientSize = new System.Drawing.Size(633, 543);
            this.Controls.Add(this.window_tableLayoutPanel);
            this.Name = "LutEditor";
            this.ShowIcon = false;
            this.window_tableLayoutPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.lutEditor_tableLayoutPanel.ResumeLayout(false);
            this.colorMap_checkerboardPanel.ResumeLayout(false);
            this.currentColor_checkerboardPanel.ResumeLayout(false);
            this.fullGradient_checkerboardPanel.ResumeLayout(false);
            this.buttonPanel_panel.ResumeLayout(false);
            this.buttonPanel_panel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
