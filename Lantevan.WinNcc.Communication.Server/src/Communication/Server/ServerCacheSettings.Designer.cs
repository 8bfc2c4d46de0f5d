namespace Lantevan.WinNcc.Communication.Server {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class ServerCacheSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static ServerCacheSettings defaultInstance = ((ServerCacheSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ServerCacheSettings())));
        
        public static ServerCacheSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int SlidingTime {
            get {
                return ((int)(this["SlidingTime"]));
            }
            set {
                this["SlidingTime"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int MaxAmountOfElementsInContext {
            get {
                return ((int)(this["MaxAmountOfElementsInContext"]));
            }
            set {
                this["MaxAmountOfElementsInContext"] = value;
            }
        }
    }
}
