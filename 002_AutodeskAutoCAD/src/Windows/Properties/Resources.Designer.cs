namespace Autodesk.AutoCAD.Windows.Properties {
    
    
    /// <summary>
    /// The assembly's bitmaps, looked up by name in Autodesk.AutoCAD.Windows.Properties.Resources.
    /// Each is kept as the bytes of its image file and read into a new Bitmap on every call.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Autodesk.AutoCAD.Windows.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        private static global::System.Drawing.Bitmap GetBitmap(string name) {
            byte[] bytes = (byte[])(ResourceManager.GetObject(name, resourceCulture));
            return new global::System.Drawing.Bitmap(new global::System.IO.MemoryStream(bytes));
        }
        
        internal static global::System.Drawing.Bitmap LayoutThumbImage {
            get {
                return GetBitmap("LayoutThumbImage");
            }
        }
        
        internal static global::System.Drawing.Bitmap ModelThumbImage {
            get {
                return GetBitmap("ModelThumbImage");
            }
        }
        
        internal static global::System.Drawing.Bitmap PlayMaskImage {
            get {
                return GetBitmap("PlayMaskImage");
            }
        }
        
        internal static global::System.Drawing.Bitmap X_symbolImage {
            get {
                return GetBitmap("X_symbolImage");
            }
        }
    }
}
