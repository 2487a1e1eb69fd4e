/*
 * Options page for choosing the dictation, CD burning and rendering providers and for opening the
 * plugin settings editor. OnLoad fills each combo from its provider class's Aliases and the
 * current application setting through InitProviderCombo. OnSave writes each selected contextValue
 * back to the settings and re-initializes that provider. InitializeComponent wires OnLoad to Load
 * and PluginSettingsButtonClicked to the settings button.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.ThirdPartyIntegration;

namespace Meltavex.Applications.PacsViewer
{

	public partial class OptionsPagePlugins : OptionsPage
    {
        /// <summary>
        /// Upper-casing with a fixed en-US culture keeps keys such as "DIRECTX" matching whatever
        /// the user's culture is; useUserOverride false ignores local culture overrides.
        /// </summary>
        private readonly CultureInfo _forceEnUsCultureInfo = new CultureInfo("en-US", false);
		public OptionsPagePlugins()
		{
            InitializeComponent();
		}
        
        private void OnLoad(object sender, EventArgs e)
        {
            // Without the dictation permission the panel is hidden and disabled; a disabled parent
            // also makes its combo report Enabled as false, so OnSave skips dictation.
            _dictationProviderPanel.Enabled = _dictationProviderPanel.Visible = App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.Functionality_Dictation);
            InitProviderCombo(this._dictationProviderCombo, DictationProviders.Aliases, App.Instance.AppSettings.DictationProvider);

            _burningProviderPanel.Enabled = true;
            InitProviderCombo(this._burningProviderCombo, CDBurningProviders.Aliases, App.Instance.AppSettings.CDBurningProvider);
            
            _renderProviderPanel.Enabled = true;
            string renderProvider = App.Instance.AppSettings.RenderProvider.ToUpper(_forceEnUsCultureInfo).Trim();
            // We no longer support NovaGraphics
            if (!App.Instance.IsBetaEnabled && renderProvider == "NOVAGRAPHICS")
            {
                renderProvider = "DIRECTX";
            }
            InitProviderCombo(this._renderProviderCombo, RenderingProviders.Aliases, renderProvider);
        }
        
        public override void OnSave(object sender, CancelEventArgs e)
        {
            try 
            {
                if (_dictationProviderCombo.Enabled && _dictationProviderCombo.SelectedItem != null)
                {
                    // Each setting is stored before its provider is re-initialized; if Initialize
                    // throws, the new value stays in the settings while the catch marks the save
                    // as cancelled.
                    App.Instance.AppSettings.DictationProvider = (string)((ControlItem)_dictationProviderCombo.SelectedItem).contextValue;
                    DictationProviders.Initialize();
                }
                
                if (_burningProviderCombo.Enabled && _burningProviderCombo.SelectedItem != null)
                {
                    App.Instance.AppSettings.CDBurningProvider = (string)((ControlItem)_burningProviderCombo.SelectedItem).contextValue;
                    CDBurningProviders.Initialize();
                }
                
                if (_renderProviderPanel.Enabled && _renderProviderCombo.SelectedItem != null)
                {
                    App.Instance.AppSettings.RenderProvider = (string)((ControlItem)_renderProviderCombo.SelectedItem).contextValue;
                    RenderingProviders.Initialize(App.Instance.AppSettings.RenderProvider.ToUpper(_forceEnUsCultureInfo).Trim());
                }
            } 
            catch (Exception ex) 
            {
                ErrorBox.Show(Strings.R_OptionsPagePlugins0001, ex, this.Title);
                // Setting Cancel reports the failed save back to the caller of OnSave.
                e.Cancel = true;
            }   
		}
		
        private void InitProviderCombo(ComboBox combo, System.Collections.Generic.Dictionary<string, ControlItem> keyedValues, string current)
        {
            current = current.ToUpper(_forceEnUsCultureInfo);
            ControlItem[] items = new ControlItem[keyedValues.Count];
			keyedValues.Values.CopyTo(items, 0);
			
            combo.Items.Clear();
            combo.Items.AddRange(items);

			if (keyedValues.ContainsKey(current))
			{
				combo.SelectedItem = keyedValues[current];
			}
            else
            {
                // A value not among the aliases, such as a full type name, is appended as an item
                // built from the upper-cased setting; Items.Add returns its index, which is then
                // selected so saving keeps that value.
                combo.SelectedIndex = combo.Items.Add(new ControlItem(current, current));
            }
        }

        private void PluginSettingsButtonClicked(object sender, EventArgs e)
        {
            PluginSettingsEditor pluginSettingsEditor = new PluginSettingsEditor();
            var helper = new System.Windows.Interop.WindowInteropHelper(pluginSettingsEditor);
            // WindowInteropHelper makes this WinForms page the owner of the WPF editor window, so
            // the modal dialog stays above it.
            helper.Owner = this.Handle;
            var dialogResult = pluginSettingsEditor.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value == true)
            {
                // Reload the plugins...
                PluginManager.Instance.UnloadPlugins(true);
                PluginManager.Instance.LoadPlugins();
            }
        }
	}
}
