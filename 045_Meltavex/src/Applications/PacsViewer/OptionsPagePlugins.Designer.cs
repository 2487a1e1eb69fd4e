namespace Meltavex.Applications.PacsViewer
{
    partial class OptionsPagePlugins
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPagePlugins));
            this._burningProviderPanel = new System.Windows.Forms.Panel();
            this._burningProviderCombo = new System.Windows.Forms.ComboBox();
            this._burningProviderLabel = new System.Windows.Forms.Label();
            this._dictationProviderPanel = new System.Windows.Forms.Panel();
            this._dictationProviderCombo = new System.Windows.Forms.ComboBox();
            this._dictationProviderLabel = new System.Windows.Forms.Label();
            this._renderProviderPanel = new System.Windows.Forms.Panel();
            this._renderProviderCombo = new System.Windows.Forms.ComboBox();
            this._renderProviderLabel = new System.Windows.Forms.Label();
            this._pluginSettingsButton = new System.Windows.Forms.Button();
            this._burningProviderPanel.SuspendLayout();
            this._dictationProviderPanel.SuspendLayout();
            this._renderProviderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _burningProviderPanel
            // 
            this._burningProviderPanel.Controls.Add(this._burningProviderCombo);
            this._burningProviderPanel.Controls.Add(this._burningProviderLabel);
            resources.ApplyResources(this._burningProviderPanel, "_burningProviderPanel");
            this._burningProviderPanel.Name = "_burningProviderPanel";
            // 
            // _burningProviderCombo
            // 
            this._burningProviderCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._burningProviderCombo.FormattingEnabled = true;
            resources.ApplyResources(this._burningProviderCombo, "_burningProviderCombo");
            this._burningProviderCombo.Name = "_burningProviderCombo";
            // 
            // _burningProviderLabel
            // 
            resources.ApplyResources(this._burningProviderLabel, "_burningProviderLabel");
            this._burningProviderLabel.Name = "_burningProviderLabel";
            // 
            // _dictationProviderPanel
            // 
            this._dictationProviderPanel.Controls.Add(this._dictationProviderCombo);
            this._dictationProviderPanel.Controls.Add(this._dictationProviderLabel);
            resources.ApplyResources(this._dictationProviderPanel, "_dictationProviderPanel");
            this._dictationProviderPanel.Name = "_dictationProviderPanel";
            // 
            // _dictationProviderCombo
            // 
            this._dictationProviderCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._dictationProviderCombo.FormattingEnabled = true;
            resources.ApplyResources(this._dictationProviderCombo, "_dictationProviderCombo");
            this._dictationProviderCombo.Name = "_dictationProviderCombo";
            // 
            // _dictationProviderLabel
            // 
            resources.ApplyResources(this._dictationProviderLabel, "_dictationProviderLabel");
            this._dictationProviderLabel.Name = "_dictationProviderLabel";
            // 
            // _renderProviderPanel
            // 
            this._renderProviderPanel.Controls.Add(this._renderProviderCombo);
            this._renderProviderPanel.Controls.Add(this._renderProviderLabel);
            resources.ApplyResources(this._renderProviderPanel, "_renderProviderPanel");
            this._renderProviderPanel.Name = "_renderProviderPanel";
            // 
            // _renderProviderCombo
            // 
            this._renderProviderCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._renderProviderCombo.FormattingEnabled = true;
            resources.ApplyResources(this._renderProviderCombo, "_renderProviderCombo");
            this._renderProviderCombo.Name = "_renderProviderCombo";
            // 
            // _renderProviderLabel
            // 
            resources.ApplyResources(this._renderProviderLabel, "_renderProviderLabel");
            this._renderProviderLabel.Name = "_renderProviderLabel";
            // 
            // _pluginSettingsButton
            // 
            resources.ApplyResources(this._pluginSettingsButton, "_pluginSettingsButton");
            this._pluginSettingsButton.Name = "_pluginSettingsButton";
            this._pluginSettingsButton.UseVisualStyleBackColor = true;
            this._pluginSettingsButton.Click += new System.EventHandler(this.PluginSettingsButtonClicked);
            // 
            // OptionsPagePlugins
            // 
            this.Controls.Add(this._pluginSettingsButton);
            this.Controls.Add(this._burningProviderPanel);
            this.Controls.Add(this._dictationProviderPanel);
            this.Controls.Add(this._renderProviderPanel);
            this.Name = "OptionsPagePlugins";
            resources.ApplyResources(this, "$this");
            this.Title = global::Meltavex.Applications.PacsViewer.Strings.OptionsPagePlugins_Title;
            this.Load += new System.EventHandler(this.OnLoad);
            this._burningProviderPanel.ResumeLayout(false);
            this._burningProviderPanel.PerformLayout();
            this._dictationProviderPanel.ResumeLayout(false);
            this._dictationProviderPanel.PerformLayout();
            this._renderProviderPanel.ResumeLayout(false);
            this._renderProviderPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel _burningProviderPanel;
        private System.Windows.Forms.ComboBox _burningProviderCombo;
        private System.Windows.Forms.Label _burningProviderLabel;
        private System.Windows.Forms.Panel _dictationProviderPanel;
        private System.Windows.Forms.ComboBox _dictationProviderCombo;
        private System.Windows.Forms.Label _dictationProviderLabel;
        private System.Windows.Forms.Panel _renderProviderPanel;
        private System.Windows.Forms.ComboBox _renderProviderCombo;
        private System.Windows.Forms.Label _renderProviderLabel;
        private System.Windows.Forms.Button _pluginSettingsButton;
    }
}
