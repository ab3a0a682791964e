namespace digiCentralAuthenticate.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("digiCentralAuthenticate.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string digiCentralConnected {
            get {
                return ResourceManager.GetString("digiCentralConnected", resourceCulture);
            }
        }

        internal static string digiCentralDisconnected {
            get {
                return ResourceManager.GetString("digiCentralDisconnected", resourceCulture);
            }
        }

        internal static string InactivityTimeoutReached {
            get {
                return ResourceManager.GetString("InactivityTimeoutReached", resourceCulture);
            }
        }

        internal static string InsertedCardNotCompanyCard {
            get {
                return ResourceManager.GetString("InsertedCardNotCompanyCard", resourceCulture);
            }
        }

        internal static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }

        internal static string LanguageDisplay {
            get {
                return ResourceManager.GetString("LanguageDisplay", resourceCulture);
            }
        }

        internal static string LogError {
            get {
                return ResourceManager.GetString("LogError", resourceCulture);
            }
        }

        internal static string ReaderDataReceived {
            get {
                return ResourceManager.GetString("ReaderDataReceived", resourceCulture);
            }
        }

        internal static string ReaderDataSent {
            get {
                return ResourceManager.GetString("ReaderDataSent", resourceCulture);
            }
        }

        internal static string ServiceStopped {
            get {
                return ResourceManager.GetString("ServiceStopped", resourceCulture);
            }
        }

        internal static string SettingsNotFound {
            get {
                return ResourceManager.GetString("SettingsNotFound", resourceCulture);
            }
        }

        internal static string SocketDataReceived {
            get {
                return ResourceManager.GetString("SocketDataReceived", resourceCulture);
            }
        }

        internal static string SocketDataSent {
            get {
                return ResourceManager.GetString("SocketDataSent", resourceCulture);
            }
        }

        internal static string VersionDisplay {
            get {
                return ResourceManager.GetString("VersionDisplay", resourceCulture);
            }
        }
    }
}
