namespace ScreenshotCaptureWithMouse.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("ScreenshotCaptureWithMouse.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Bitmap win_window_preview
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("win_window_preview", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap icon_for_alt_tab
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_for_alt_tab", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap pause
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("pause", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap start
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("start", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap stop
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("stop", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap stop_hover
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("stop_hover", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap fold
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("fold", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap fold_down
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("fold_down", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Triangle
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Triangle", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Animated_dot_grey_bg_lower_resolution_20px
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Animated_dot_grey_bg_lower_resolution_20px", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Animated_dot_rgb_20_20_20__bg_lower_resolution_20px
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Animated_dot_rgb_20_20_20__bg_lower_resolution_20px", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Icon presenterIcon
        {
            get
            {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("presenterIcon", resourceCulture)));
            }
        }

        internal static string SelectApp
        {
            get
            {
                return ResourceManager.GetString("SelectApp", resourceCulture);
            }
        }
    }
}
