namespace TouchAppsServerInstaller.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TouchAppsServerInstaller.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CloudAdminInstall {
            get {
                return ResourceManager.GetString("CloudAdminInstall", resourceCulture);
            }
        }
        
        internal static string CloudAdminUpgrade {
            get {
                return ResourceManager.GetString("CloudAdminUpgrade", resourceCulture);
            }
        }
        
        internal static string DELETE_UPLOAD {
            get {
                return ResourceManager.GetString("DELETE_UPLOAD", resourceCulture);
            }
        }
        
        internal static string ERROR_APP_POOL_NOT_STOPPED {
            get {
                return ResourceManager.GetString("ERROR_APP_POOL_NOT_STOPPED", resourceCulture);
            }
        }
        
        internal static string ERROR_ASPNET_REGIIS_NOT_FOUND {
            get {
                return ResourceManager.GetString("ERROR_ASPNET_REGIIS_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string ERROR_NOT_ELEVATED {
            get {
                return ResourceManager.GetString("ERROR_NOT_ELEVATED", resourceCulture);
            }
        }
        
        internal static string InsertServiceInstance {
            get {
                return ResourceManager.GetString("InsertServiceInstance", resourceCulture);
            }
        }
        
        internal static string InsertServiceOrder {
            get {
                return ResourceManager.GetString("InsertServiceOrder", resourceCulture);
            }
        }
        
        internal static string InsertTransactionOrder {
            get {
                return ResourceManager.GetString("InsertTransactionOrder", resourceCulture);
            }
        }
        
        internal static string InsertUpload {
            get {
                return ResourceManager.GetString("InsertUpload", resourceCulture);
            }
        }
        
        internal static string INSTALLATION_ABORTED {
            get {
                return ResourceManager.GetString("INSTALLATION_ABORTED", resourceCulture);
            }
        }
        
        internal static string INSTALLATION_COMPLETED {
            get {
                return ResourceManager.GetString("INSTALLATION_COMPLETED", resourceCulture);
            }
        }
        
        internal static string INSTALLATION_SERVER {
            get {
                return ResourceManager.GetString("INSTALLATION_SERVER", resourceCulture);
            }
        }
        
        internal static string INSTALLATION_STARTING {
            get {
                return ResourceManager.GetString("INSTALLATION_STARTING", resourceCulture);
            }
        }
        
        internal static string INSTALLATION_USER {
            get {
                return ResourceManager.GetString("INSTALLATION_USER", resourceCulture);
            }
        }
        
        internal static string INSTALLING_DATABASE {
            get {
                return ResourceManager.GetString("INSTALLING_DATABASE", resourceCulture);
            }
        }
        
        internal static string INSTALLING_WEB_APPLICATION {
            get {
                return ResourceManager.GetString("INSTALLING_WEB_APPLICATION", resourceCulture);
            }
        }
        
        internal static string LOG_DIVIDER {
            get {
                return ResourceManager.GetString("LOG_DIVIDER", resourceCulture);
            }
        }
        
        internal static string SELECT_SERVICE_INSTANCES {
            get {
                return ResourceManager.GetString("SELECT_SERVICE_INSTANCES", resourceCulture);
            }
        }
        
        internal static string SELECT_SERVICE_ORDERS {
            get {
                return ResourceManager.GetString("SELECT_SERVICE_ORDERS", resourceCulture);
            }
        }
        
        internal static string SELECT_TRANSACTION_ORDERS {
            get {
                return ResourceManager.GetString("SELECT_TRANSACTION_ORDERS", resourceCulture);
            }
        }
        
        internal static string SELECT_UPLOAD {
            get {
                return ResourceManager.GetString("SELECT_UPLOAD", resourceCulture);
            }
        }
        
        internal static string TASRoleGrants {
            get {
                return ResourceManager.GetString("TASRoleGrants", resourceCulture);
            }
        }
        
        internal static string TITLE {
            get {
                return ResourceManager.GetString("TITLE", resourceCulture);
            }
        }
        
        internal static string UpdateServiceInstance {
            get {
                return ResourceManager.GetString("UpdateServiceInstance", resourceCulture);
            }
        }
        
        internal static string UpdateServiceOrder {
            get {
                return ResourceManager.GetString("UpdateServiceOrder", resourceCulture);
            }
        }
        
        internal static string XML_HEADER {
            get {
                return ResourceManager.GetString("XML_HEADER", resourceCulture);
            }
        }
    }
}
