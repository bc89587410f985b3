namespace BPGPconv.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager GetResourceManager() {
            if (object.ReferenceEquals(resourceMan, null)) {
                resourceMan = new global::System.Resources.ResourceManager(global::App.ResourceLoader.LookupString(27534), typeof(Resources).Assembly);
            }
            return resourceMan;
        }
        internal static System.Drawing.Bitmap GetImage01() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27564), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage02() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27216), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage03() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27207), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage04() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27253), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage05() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27257), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage06() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27234), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage07() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27153), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage08() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27143), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage09() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27191), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage10() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27173), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage11() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27177), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage12() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27347), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage13() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27335), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage14() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27342), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage15() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27389), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        internal static System.Drawing.Bitmap GetImage16() {
            object obj = GetResourceManager().GetObject(global::App.ResourceLoader.LookupString(27362), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
}
