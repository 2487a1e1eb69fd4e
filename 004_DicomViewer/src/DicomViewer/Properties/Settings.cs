/*
 * Gives typed, per-user access to the application's stored WindowPreferences through one shared
 * Default instance, which MainForm reads on load and writes on closing.
 */
namespace DicomViewer.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so its property access is thread-safe; every caller
        /// shares it through Default.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User-scoped, so each user keeps their own value. The getter casts whatever is stored to
        /// WindowPreferences.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public WindowPreferences WindowPreferences {
            get {
                return ((WindowPreferences)(this["WindowPreferences"]));
            }
            set {
                this["WindowPreferences"] = value;
            }
        }
    }
}
