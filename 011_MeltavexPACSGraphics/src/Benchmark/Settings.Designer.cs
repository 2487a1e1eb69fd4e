namespace Meltavex.PACS.Graphics.Benchmark {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
        }

		void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {}
		void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {}

		public static Settings Default {
			get {
				return defaultInstance;
			}
		}

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int BenchmarkVersion {
            get {
                return ((int)(this["BenchmarkVersion"]));
            }
            set {
                this["BenchmarkVersion"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.DateTime BenchmarkRan {
            get {
                return ((global::System.DateTime)(this["BenchmarkRan"]));
            }
            set {
                this["BenchmarkRan"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string GraphicsDrivers {
            get {
                return ((string)(this["GraphicsDrivers"]));
            }
            set {
                this["GraphicsDrivers"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string GraphicsCards {
            get {
                return ((string)(this["GraphicsCards"]));
            }
            set {
                this["GraphicsCards"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RendererName {
            get {
                return ((string)(this["RendererName"]));
            }
            set {
                this["RendererName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RendererIsSoftware {
            get {
                return ((bool)(this["RendererIsSoftware"]));
            }
            set {
                this["RendererIsSoftware"] = value;
            }
        }
    }
}
