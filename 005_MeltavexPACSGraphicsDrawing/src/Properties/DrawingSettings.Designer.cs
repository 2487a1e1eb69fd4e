using System.Xml.Serialization;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics.Drawing.Properties {
    public class DrawingSettings : global::System.Configuration.ApplicationSettingsBase {
        
        public DrawingSettings() {
            this.SettingChanging += this.Settings_SettingChanging;
            this.PropertyChanged += this.Settings_PropertyChanged;
            this.SettingsLoaded += this.Settings_SettingsLoaded;
            this.SettingsSaving += this.Settings_SettingsSaving;
            if (UpgradeRequired)
            {
                DrawingSettingsProvider.TraceLine("Settings.Upgrade()");
                Upgrade();
                UpgradeRequired = false;
                Save();
            }

        }
        
        private void Settings_SettingChanging(object sender, System.Configuration.SettingChangingEventArgs e) {
            DrawingSettingsProvider.TraceLine("Settings.SettingChanging: {0}", e.SettingName);
        }
        
        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            DrawingSettingsProvider.TraceLine("Settings.PropertyChanged: {0}", e.PropertyName);
        }
        
        private void Settings_SettingsLoaded(object sender, System.Configuration.SettingsLoadedEventArgs e) {
            DrawingSettingsProvider.TraceLine("Settings.SettingsLoaded");
        }

        private void Settings_SettingsSaving(object sender, System.ComponentModel.CancelEventArgs e) {
            DrawingSettingsProvider.TraceLine("Settings.SettingsSaving");
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired {
            get {
                return ((bool)(this["UpgradeRequired"]));
            }
            set {
                this["UpgradeRequired"] = value;
            }
        }
    }
}
