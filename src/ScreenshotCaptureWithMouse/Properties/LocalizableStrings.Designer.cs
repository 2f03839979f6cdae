namespace ScreenshotCaptureWithMouse.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizableStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("ScreenshotCaptureWithMouse.Properties.LocalizableStrings", typeof(LocalizableStrings).Assembly);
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

        internal static string WaitMessage
        {
            get
            {
                return ResourceManager.GetString("WaitMessage", resourceCulture);
            }
        }

        internal static string UnKnown
        {
            get
            {
                return ResourceManager.GetString("UnKnown", resourceCulture);
            }
        }

        internal static string ClosePresenter
        {
            get
            {
                return ResourceManager.GetString("ClosePresenter", resourceCulture);
            }
        }

        internal static string UCBErrorMessage100
        {
            get
            {
                return ResourceManager.GetString("UCBErrorMessage100", resourceCulture);
            }
        }

        internal static string UCBErrorMessage200
        {
            get
            {
                return ResourceManager.GetString("UCBErrorMessage200", resourceCulture);
            }
        }

        internal static string UCBErrorMessage300
        {
            get
            {
                return ResourceManager.GetString("UCBErrorMessage300", resourceCulture);
            }
        }

        internal static string UCBErrorMessage400
        {
            get
            {
                return ResourceManager.GetString("UCBErrorMessage400", resourceCulture);
            }
        }

        internal static string UCBErrorMessage500
        {
            get
            {
                return ResourceManager.GetString("UCBErrorMessage500", resourceCulture);
            }
        }

        internal static string UCBErrorMessage600
        {
            get
            {
                return ResourceManager.GetString("UCBErrorMessage600", resourceCulture);
            }
        }

        internal static string UCBErrorMessage700
        {
            get
            {
                return ResourceManager.GetString("UCBErrorMessage700", resourceCulture);
            }
        }

        internal static string UCBErrorMessage800
        {
            get
            {
                return ResourceManager.GetString("UCBErrorMessage800", resourceCulture);
            }
        }

        internal static string UCBErrorMessage900
        {
            get
            {
                return ResourceManager.GetString("UCBErrorMessage900", resourceCulture);
            }
        }

        internal static string ConferenceEndedMessage
        {
            get
            {
                return ResourceManager.GetString("ConferenceEndedMessage", resourceCulture);
            }
        }

        internal static string PresenterStoppedSharing
        {
            get
            {
                return ResourceManager.GetString("PresenterStoppedSharing", resourceCulture);
            }
        }

        internal static string StartSharing
        {
            get
            {
                return ResourceManager.GetString("StartSharing", resourceCulture);
            }
        }

        internal static string PresenterUpdate
        {
            get
            {
                return ResourceManager.GetString("PresenterUpdate", resourceCulture);
            }
        }

        internal static string ButtonSkip
        {
            get
            {
                return ResourceManager.GetString("ButtonSkip", resourceCulture);
            }
        }

        internal static string ButtonUpgrade
        {
            get
            {
                return ResourceManager.GetString("ButtonUpgrade", resourceCulture);
            }
        }

        internal static string ButtonExit
        {
            get
            {
                return ResourceManager.GetString("ButtonExit", resourceCulture);
            }
        }

        internal static string UpdateOptionalMessage
        {
            get
            {
                return ResourceManager.GetString("UpdateOptionalMessage", resourceCulture);
            }
        }

        internal static string UpdateRequiredMessage
        {
            get
            {
                return ResourceManager.GetString("UpdateRequiredMessage", resourceCulture);
            }
        }

        internal static string ActiveSharing
        {
            get
            {
                return ResourceManager.GetString("ActiveSharing", resourceCulture);
            }
        }

        internal static string PausedSharing
        {
            get
            {
                return ResourceManager.GetString("PausedSharing", resourceCulture);
            }
        }

        internal static string SharingText
        {
            get
            {
                return ResourceManager.GetString("SharingText", resourceCulture);
            }
        }

        internal static string PausedText
        {
            get
            {
                return ResourceManager.GetString("PausedText", resourceCulture);
            }
        }

        internal static string PauseTooltip
        {
            get
            {
                return ResourceManager.GetString("PauseTooltip", resourceCulture);
            }
        }

        internal static string ResumeTooltip
        {
            get
            {
                return ResourceManager.GetString("ResumeTooltip", resourceCulture);
            }
        }

        internal static string EndTooltip
        {
            get
            {
                return ResourceManager.GetString("EndTooltip", resourceCulture);
            }
        }

        internal static string CloseMessage
        {
            get
            {
                return ResourceManager.GetString("CloseMessage", resourceCulture);
            }
        }
    }
}
