namespace Weltador.TouchApps.OnPremise.ServerRole.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Weltador.TouchApps.OnPremise.ServerRole.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string APP_CONFIG_TITLE {
            get {
                return ResourceManager.GetString("APP_CONFIG_TITLE", resourceCulture);
            }
        }

        internal static string CLOUD_CONNECTION_ERROR_TITLE {
            get {
                return ResourceManager.GetString("CLOUD_CONNECTION_ERROR_TITLE", resourceCulture);
            }
        }
        
        internal static string CLOUD_CONNECTION_TITLE {
            get {
                return ResourceManager.GetString("CLOUD_CONNECTION_TITLE", resourceCulture);
            }
        }
        
        internal static string CLOUD_CONNECTION_UNREGISTERED {
            get {
                return ResourceManager.GetString("CLOUD_CONNECTION_UNREGISTERED", resourceCulture);
            }
        }
        
        internal static string CLOUD_CUSTOMER_DOES_NOT_EXIST {
            get {
                return ResourceManager.GetString("CLOUD_CUSTOMER_DOES_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string CLOUD_REGISTRATION_PENDING {
            get {
                return ResourceManager.GetString("CLOUD_REGISTRATION_PENDING", resourceCulture);
            }
        }
        
        internal static string CLOUD_SYSTEM_STATUS_UNKNOWN {
            get {
                return ResourceManager.GetString("CLOUD_SYSTEM_STATUS_UNKNOWN", resourceCulture);
            }
        }
        
        internal static string DOWNGRADE_MINOR_VERSION {
            get {
                return ResourceManager.GetString("DOWNGRADE_MINOR_VERSION", resourceCulture);
            }
        }
        
        internal static string ERROR_AUTHENTICATOR_TOKEN_INVALID {
            get {
                return ResourceManager.GetString("ERROR_AUTHENTICATOR_TOKEN_INVALID", resourceCulture);
            }
        }
        
        internal static string ERROR_AUTHENTICATOR_TOKEN_TIMEOUT {
            get {
                return ResourceManager.GetString("ERROR_AUTHENTICATOR_TOKEN_TIMEOUT", resourceCulture);
            }
        }
        
        internal static string ERROR_RESOURCE_DOWNLOAD_LOCATION {
            get {
                return ResourceManager.GetString("ERROR_RESOURCE_DOWNLOAD_LOCATION", resourceCulture);
            }
        }
        
        internal static string ERROR_RESOURCE_LOCATION {
            get {
                return ResourceManager.GetString("ERROR_RESOURCE_LOCATION", resourceCulture);
            }
        }
        
        internal static string ERROR_SESSION_TIMEOUT {
            get {
                return ResourceManager.GetString("ERROR_SESSION_TIMEOUT", resourceCulture);
            }
        }
        
        internal static string ERROR_SYSTEM_DOES_NOT_EXIST {
            get {
                return ResourceManager.GetString("ERROR_SYSTEM_DOES_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string ERROR_SYSTEM_ID_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("ERROR_SYSTEM_ID_ALREADY_EXISTS", resourceCulture);
            }
        }

        internal static string ERROR_SYSTEM_LOCKED {
            get {
                return ResourceManager.GetString("ERROR_SYSTEM_LOCKED", resourceCulture);
            }
        }

        internal static string ERROR_TITLE {
            get {
                return ResourceManager.GetString("ERROR_TITLE", resourceCulture);
            }
        }

        internal static string NO_SYSTEM_REGISTERED {
            get {
                return ResourceManager.GetString("NO_SYSTEM_REGISTERED", resourceCulture);
            }
        }
        
        internal static string PLIST_TEMPLATE {
            get {
                return ResourceManager.GetString("PLIST_TEMPLATE", resourceCulture);
            }
        }
        
        internal static string RESOURCE_DOWNLOAD_ERROR_TITLE {
            get {
                return ResourceManager.GetString("RESOURCE_DOWNLOAD_ERROR_TITLE", resourceCulture);
            }
        }
        
        internal static string UNHANDLED_ERROR_TITLE {
            get {
                return ResourceManager.GetString("UNHANDLED_ERROR_TITLE", resourceCulture);
            }
        }
        
        internal static string UNREGISTER_SYSTEM {
            get {
                return ResourceManager.GetString("UNREGISTER_SYSTEM", resourceCulture);
            }
        }

        internal static string UPGRADE_MINOR_VERSION {
            get {
                return ResourceManager.GetString("UPGRADE_MINOR_VERSION", resourceCulture);
            }
        }
    }
}
