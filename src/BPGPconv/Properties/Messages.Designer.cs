namespace BPGPconv.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class Messages {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        internal static global::System.Resources.ResourceManager GetResourceManager() {
            if (object.ReferenceEquals(resourceMan, null)) {
                resourceMan = new global::System.Resources.ResourceManager(global::App.ResourceLoader.LookupString(26800), typeof(Messages).Assembly);
            }
            return resourceMan;
        }
        internal static string LocalizedMessage01() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27479), resourceCulture);
        }
        internal static string LocalizedMessage02() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27458), resourceCulture);
        }
        internal static string LocalizedMessage03() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27511), resourceCulture);
        }
        internal static string LocalizedMessage04() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27493), resourceCulture);
        }
        internal static string LocalizedMessage05() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27497), resourceCulture);
        }
        internal static string LocalizedMessage06() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27410), resourceCulture);
        }
        internal static string LocalizedMessage07() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27392), resourceCulture);
        }
        internal static string LocalizedMessage08() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27444), resourceCulture);
        }
        internal static string LocalizedMessage09() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27424), resourceCulture);
        }
        internal static string LocalizedMessage10() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27607), resourceCulture);
        }
        internal static string LocalizedMessage11() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27589), resourceCulture);
        }
        internal static string LocalizedMessage12() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27593), resourceCulture);
        }
        internal static string LocalizedMessage13() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27635), resourceCulture);
        }
        internal static string LocalizedMessage14() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27622), resourceCulture);
        }
        internal static string LocalizedMessage15() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27540), resourceCulture);
        }
        internal static string LocalizedMessage16() {
            return GetResourceManager().GetString(global::App.ResourceLoader.LookupString(27524), resourceCulture);
        }
        internal static string HEVCFILENAME {
            get {
                return GetResourceManager().GetString("HEVCFILENAME", resourceCulture);
            }
        }
        internal static string info_nometadata {
            get {
                return GetResourceManager().GetString("info_nometadata", resourceCulture);
            }
        }
        internal static string jctvc_description {
            get {
                return GetResourceManager().GetString("jctvc_description", resourceCulture);
            }
        }
        internal static string openhevc_description {
            get {
                return GetResourceManager().GetString("openhevc_description", resourceCulture);
            }
        }
        internal static string OutPathError {
            get {
                return GetResourceManager().GetString("OutPathError", resourceCulture);
            }
        }
        internal static string config_locking {
            get {
                return GetResourceManager().GetString("config_locking", resourceCulture);
            }
        }
    }
}
