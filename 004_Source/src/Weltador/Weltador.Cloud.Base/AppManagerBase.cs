/*
 * Loads app assemblies from a folder and keeps a registry of resource types, loaded apps and
 * per-system app configurations, then picks the app version that fits a client and creates
 * resources from it. Loading uses reflection: an assembly's AppVersionAttribute makes it an App,
 * its Resource subclasses go into the resource type dictionary, and an AppConfigurationBase
 * subclass becomes the app's configuration template. Configurations are stored under an
 * "appName^version^systemId" key, so an app must be loaded before AddOrUpdateConfiguration can
 * find its template. InstantiateResource resolves an app by protocol or client version, checks its
 * configuration and two-factor rules, and injects the configuration into properties marked
 * ResourceConfigurationAttribute. One shared instance comes from a registered factory or the
 * Instance setter, and an assembly-resolve handler serves only assemblies already loaded in the
 * domain.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Resources;

namespace Weltador.Cloud.Base
{
	public abstract class AppManagerBase
	{
		/// <summary>
		/// Guards the one-time factory call in Instance; RegisterFactory swaps in a new lock object
		/// when a factory is registered.
		/// </summary>
		private static object g_lock = new object();
		private static AppManagerBase g_instance;
		private static Func<AppManagerBase> g_factory;

		private const int AgentCleanupTimer = 600000;

		/// <summary>
		/// The app secret that the admin portal sends to the app activation and meta data resources: the setting
		/// FNDSvrAppSecret, null when it is not set (then every call is refused).
		/// </summary>
		public static string FNDSvrAppSecret
		{
			get { return ConfigurationManager.AppSettings["FNDSvrAppSecret"]; }
		}
		/// <summary>
		/// Concrete resource types registered by AddResource and looked up by name in
		/// InstantiateResource(string); ClearAppCache empties it.
		/// </summary>
		protected ResourceTypeDictionary mResourceTypes;
        /// <summary>
        /// Per-system configurations keyed by FormatConfigurationKey. A stored value may be null,
        /// and ResolveApp and InstantiateResource still treat the key's presence as "configured".
        /// </summary>
        protected Dictionary<string, AppConfigurationBase> appConfigurations;
        /// <summary>
        /// Loaded apps, re-sorted with App.AppComparer after each add; ResolveApp and GetApp scan
        /// it in that sorted order.
        /// </summary>
        protected List<App> apps;
        private bool mAppUpdateUnderway;
        /// <summary>
        /// Negative cache of assembly resolve keys that could not be served. It is static, shared
        /// by every instance, and no member here removes entries.
        /// </summary>
        private static HashSet<string> missingAssemblies = new HashSet<string>();

		protected abstract void LoadAppAssemblies();

        public abstract ISystemLogger SystemLogger { get; }

	    /// <summary>
	    /// Allows at most one factory; a second call throws even after Instance has already used
	    /// and cleared the first one.
	    /// </summary>
	    protected static void RegisterFactory(Func<AppManagerBase> factory)
	    {
	        if (factory == null) throw new ArgumentNullException("factory");

            if (g_factory != null) throw new InvalidOperationException("Factory already registered");

	        g_factory = factory;
	        g_lock = new object();
	    }

        /// <summary>
        /// On the first get after RegisterFactory, the factory runs under the lock. The null check
        /// is repeated inside the lock so that concurrent callers run it only once. The factory is
        /// cleared before the null result is checked, so if it returns null this call throws and
        /// later calls just return null.
        /// </summary>
        public static AppManagerBase Instance
        {
            get
            {
                if (g_factory != null)
                {
                    lock (g_lock)
                    {
                        if (g_factory != null)
                        {
                            g_instance = g_factory();
                            g_factory = null;

                            if (g_instance == null) throw new InvalidOperationException("Factory returned null");
                        }
                    }
                }

                return g_instance;
            }
            // Direct assignment is allowed only when no factory is pending and no instance exists
            // yet, so the instance can be set once through either path, not both.
            protected set
            {
            	if (value == null)
                    throw new ArgumentNullException("value");

                if (g_factory != null)
                    throw new InvalidOperationException("Factory set");

                if (g_instance != null)
                    throw new InvalidOperationException("Instance already set");

            	g_instance = value;
            }
        }

		protected AppManagerBase()
		{
			mResourceTypes = new ResourceTypeDictionary();
			apps = new List<App>();
			appConfigurations = new Dictionary<string, AppConfigurationBase>();
		}

		public List<App> Apps
		{
			get
			{
				return apps;
			}
		}

        protected bool AppUpdateUnderway
	    {
	        get { return mAppUpdateUnderway; }
	    }

        /// <summary>
        /// Sets a plain flag that GetApp and InstantiateResource check before they read the app
        /// lists; EndAppUpdate clears it.
        /// </summary>
        protected void BeginAppUpdate()
	    {
	        mAppUpdateUnderway = true;
	    }

        protected void EndAppUpdate()
	    {
            mAppUpdateUnderway = false;
	    }

        /// <summary>
        /// Takes and releases the monitor on the current apps list. It blocks only while another
        /// thread holds that same lock, and it does not check the flag again.
        /// </summary>
        protected void WaitForAppUpdateToComplete()
	    {
	        lock (apps)
	        {

            }
	    }
		/// <summary>
		/// Walks the base-type chain up to object. It returns true for Resource itself or any class
		/// derived from it, and false for null; interfaces are not considered.
		/// </summary>
		protected bool IsResource(Type toCheck)
		{
			Type baseResource = typeof(Resource);

			while(toCheck != typeof(object) && toCheck != null)
			{
				if (toCheck == baseResource)
				{
					return true;
				}
				toCheck = toCheck.BaseType;
			}
			return false;
		}

		/// <summary>
		/// Same base-chain walk as IsResource, but for AppConfigurationBase.
		/// </summary>
		protected bool IsAppConfiguration(Type toCheck)
		{
			Type appConfiguration = typeof(AppConfigurationBase);

			while (toCheck != typeof(object) && toCheck != null)
			{
				if (toCheck == appConfiguration)
				{
					return true;
				}
				toCheck = toCheck.BaseType;
			}
			return false;
		}

		/// <summary>
		/// Matches on the simple type Name only, so a type with that name in any namespace of the
		/// assembly counts as present.
		/// </summary>
		private bool TypeExists(Assembly assembly, string typeName)
		{
			Type[] types = assembly.GetTypes();

			foreach(Type type in types)
			{
				if (type.Name == typeName) return true;
			}
			return false;
		}


		/// <summary>
		/// Builds the configuration key, for example ("Sales", "2.1", "SYS01") gives
		/// "Sales^2.1^sys01". Only the system id is lower-cased, so system ids match
		/// case-insensitively while app name and version must match exactly.
		/// </summary>
		private static string FormatConfigurationKey(string appName, string version, string systemId)
		{
			return string.Format(
				"{0}^{1}^{2}",
				appName,
				version,
				systemId.ToLower());
		}

		private void AddResource(Type type)
		{
			// Abstract resource types are skipped, so the registry holds only types that
			// Activator.CreateInstance can build.
			if (type.IsAbstract)
			{
				// Abstract classes cannot be instantiated, so don't try to add them to the
				// list of concrete types that can be created.. Quite why you would
				// want to create a class level attribute to an abstract class, but
				// anyway..

				return;
			}
			mResourceTypes.Put(type);
		}

        /// <summary>
        /// Exact match on name and version. The first match in sorted order is returned, or null
        /// when there is none.
        /// </summary>
        public App GetApp(string appName, string version)
		{
            if (AppUpdateUnderway)
                WaitForAppUpdateToComplete();

            var apps = from app in this.apps where app.Name == appName && app.Version == version select app;

            return apps.Count() > 0 ? apps.First() : null;
		}

		/// <summary>
		/// Upsert that stores the given object as-is, including null, under the app/version/system
		/// key.
		/// </summary>
		protected void AddOrUpdateConfiguration(string appName, string version, string systemId, AppConfigurationBase acb)
		{
			String key = FormatConfigurationKey(appName, version, systemId);
			if (appConfigurations.ContainsKey(key))
			{
				appConfigurations[key] = acb;
			}
			else
			{
				appConfigurations.Add(key, acb);
			}
		}

        /// <summary>
        /// Starts from the app's configuration template. When text is given, it replaces temp with
        /// the result of the template's Deserialize and stamps LastModified and the two-factor flag
        /// on it. With empty text, the template object itself is stored and its stamps are left
        /// unchanged. A null template is stored as a null entry. A deserialize failure is logged
        /// and returns without touching any existing entry, and an unknown app returns without
        /// storing anything.
        /// </summary>
        protected void AddOrUpdateConfiguration(string appName, string version, string systemId, string configuration, DateTime lastModified, bool mandatoryTwoFactorAuthentication)
		{
            App app = GetApp(appName, version);

			if (app == null)
			{
				Trace.TraceError(string.Format("AddOrUpdateConfiguration: Couldn't find App with Name: '{0}' and Version: '{1}' for System ID: '{2}'.", appName, version, systemId));
				return;
			}

			AppConfigurationBase temp = app.AppConfiguration;

			if (!string.IsNullOrEmpty(configuration))
			{
				if (temp != null)
				{
					try
					{
						temp = temp.Deserialize(configuration);
						temp.LastModified = lastModified;
					    temp.MandatoryTwoFactorAuthentication = mandatoryTwoFactorAuthentication;
				    }
					catch (Exception ex)
					{
						// Failed to deserialize:
						// We could have got an exception in AddOrUpdateConfiguration because it failed to deserialize.
						// Means that the service was started with bad configuration in DB.
						// Still want the service to continue, but perhaps with another configuration.
						Trace.TraceError("AddOrUpdateConfiguration:" + ex.Message);
						return;
					}
				}
			}

			Trace.TraceInformation(string.Format("AddOrUpdateConfiguration: App Name: '{0}', Version: '{1}', System ID: '{2}', Congfiguration set: '{3}'.", appName, version, systemId, temp != null));

			String key = FormatConfigurationKey(appName, version, systemId);
			appConfigurations[key] = temp;
		}

		/// <summary>
		/// Returns null both when the key is missing and when a null configuration was stored under
		/// it.
		/// </summary>
		public AppConfigurationBase GetConfiguration(string appName, string version, string systemId)
		{
			string key = FormatConfigurationKey(appName, version, systemId);
			if (appConfigurations.ContainsKey(key))
			{
				return appConfigurations[key];
			}

			return null;
		}

		protected void RemoveConfiguration(string appName, string version, string systemId)
		{
			string key = FormatConfigurationKey(appName, version, systemId);
			if (appConfigurations.ContainsKey(key))
			{
				appConfigurations.Remove(key);
			}
		}

		/// <summary>
		/// Returns the app's template configuration, not a per-system one.
		/// </summary>
		protected AppConfigurationBase GetDefaultConfiguration(string appName, string version)
		{
			App app = GetApp(appName, version);
			if (app == null)
			{
				return null;
			}

			return app.AppConfiguration;
		}

		/// <summary>
		/// Two attributes count as duplicates when both Name and Mandatory match.
		/// </summary>
		private bool SecurityObjectExists(List<SecurityObjectAttribute> list, SecurityObjectAttribute item)
		{
			foreach (SecurityObjectAttribute _item in list)
			{
				if (_item.Name == item.Name && _item.Mandatory == item.Mandatory) return true;
			}
			return false;
		}

		/// <summary>
		/// Only the first AppVersionAttribute is used. If that name and version are already loaded,
		/// the whole assembly is skipped, resources included. Without the attribute, resource types
		/// are still registered but no App is created and security attributes and configurations
		/// are dropped.
		/// </summary>
		protected void LoadTypesFromAssembly(Assembly assembly, string vendor = "weltador")
		{
            Trace.TraceInformation(string.Format("AppManagerBase.LoadTypesFromAssembly: {0}", assembly.GetName().Name));

			App app = null;

		    AppVersionAttribute[] av = (AppVersionAttribute[])assembly.GetCustomAttributes(typeof(AppVersionAttribute), false);
			if (av.Length > 0)
			{

				AppVersionAttribute attr = av[0];

				App anApp = GetApp(attr.Name, attr.Version);

				if (anApp != null)
				{
					Trace.TraceError(string.Format(
						"App: \"{0}\", with version: {1}, already loaded from: {2}",
						anApp.Name, anApp.Version, anApp.Assembly.GetName().Name));
					return;
				}

			    app = new App
			    {
					Name = attr.Name,
					Major = attr.Major,
					Minor = attr.Minor,
					Revision = attr.Revision,
                    minAndroidClientVersion = attr.minAndroidClientVersion,
                    minIOSClientVersion = attr.minIOSClientVersion,
                    minWinPhoneClientVersion = attr.minWinPhoneClientVersion,
					Assembly = assembly,
                    Vendor = vendor
				};

                Trace.TraceInformation(string.Format("Adding App: '{0}' with version: '{1}'", app.Name, app.Version));
			}

			// A single pass over all types collects security object attributes, resource types and
			// the configuration template together.
			Type[] types = assembly.GetTypes();
			foreach (Type type in types)
			{
                SecurityObjectAttribute[] soas = (SecurityObjectAttribute[])type.GetCustomAttributes(typeof(SecurityObjectAttribute), false);

				foreach (SecurityObjectAttribute soa in soas)
				{
					if (app != null && !SecurityObjectExists(app.SecurityObjectAttributes, soa))
					{
						app.SecurityObjectAttributes.Add(soa);
					}
				}

				if (IsResource(type))
				{
					AddResource(type);
				}
				else if (IsAppConfiguration(type))
				{
                    // The configuration type is instantiated even when the assembly produced no
                    // App, in which case the instance is discarded.
                    AppConfigurationBase aco = (AppConfigurationBase)Activator.CreateInstance(type);

					// Only add one configuration template per App.
					if (app != null)
					{
                        // The first configuration type found becomes the template. A later one
                        // replaces it only if it carries MainConfigurationAttribute, so a marked
                        // type wins whatever its position.
                        if (app.AppConfiguration == null || type.GetCustomAttributes(typeof(MainConfigurationAttribute), false).Count() > 0)
						{
							app.AppConfiguration = aco;
						}
					}
				}
			}

			// Sorting after each add keeps ResolveApp's scan order stable as apps are added.
			if (app != null)
			{
				apps.Add(app);
                apps.Sort(new App.AppComparer());
			}
		}

		/// <summary>
		/// Protocol version must be "major.minor". Major must equal the app's Major, and minor may
		/// not exceed the app's Minor. For example "02.05" fits an app 2.7 but not 2.4, and "2" or
		/// "2.x" fails.
		/// </summary>
		private bool VersionOk(string protocolVersion, int majorAppVersion, int minorAppVersion)
		{
			// versions consist of major and minor two digit integers, delimited by a dot.. e.g. 09.09  
			String[] toks = protocolVersion.Split('.');
			int major;
			int minor;
			if (toks.Length != 2) return false;
			if (!int.TryParse(toks[0], out major)) return false;
			if (!int.TryParse(toks[1], out minor)) return false;
			if (major != majorAppVersion) return false;
			if (minor > minorAppVersion) return false;

			return true;
		}

        private bool VersionOk(string clientVersion, string serverVersion)
        {
            string[] clientToks = clientVersion.Split('.');
            string[] serverToks = serverVersion.Split('.');

            for (int i = 0; i < clientToks.Length; i++)
            {
                if (serverToks.Length <= i)
                    return false;

                // versions consist of Major, Minor, Rev, and Build - most significants digit first
                int clientVal = 0;
                int serverVal = 0;
                int.TryParse(clientToks[i], out clientVal);
                int.TryParse(serverToks[i], out serverVal);

                if (clientVal < serverVal)
                    return false;
                else if (clientVal > serverVal)
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Looks up the registered type by name and creates it with no app, client or configuration
        /// attached. An unknown name logs and throws an InternalServer CloudAppException.
        /// </summary>
        public virtual Resource InstantiateResource(string resourceName)
        {
            if (AppUpdateUnderway)
                WaitForAppUpdateToComplete();
            
            Type resourceType = mResourceTypes.Get(resourceName);
			if (resourceType == null)
			{
				string message = string.Format("The type: {0} wasn't found.", resourceName);
				Trace.TraceError(message);
				throw new CloudAppException(CloudAppException.ErrorType.InternalServer, message);
			}
            return (Resource)Activator.CreateInstance(resourceType);
        }

        /// <summary>
        /// Injects the app's template configuration, not a per-system one, into every public
        /// instance property marked ResourceConfigurationAttribute. Any value set on those
        /// properties by the constructor is overwritten.
        /// </summary>
        public virtual Resource InstantiateResource(Type resourceType, App app, string systemId)
        {
            if (AppUpdateUnderway)
                WaitForAppUpdateToComplete();

            if (resourceType == null)
            {
                string message = string.Format("The type: {0} wasn't found.", resourceType);
                Trace.TraceError(message);
                throw new CloudAppException(CloudAppException.ErrorType.InternalServer, message);
            }
            var resource = (Resource)Activator.CreateInstance(resourceType);

            // Set configuration
            if (app.AppConfiguration != null)
            {
                PropertyInfo[] pis = resourceType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
                foreach (PropertyInfo pi in pis)
                {
                    if (pi.GetCustomAttributes(typeof(ResourceConfigurationAttribute), false).Length > 0)
                    {
                        Trace.TraceInformation("Setting configuration.");
                        pi.SetValue(resource, app.AppConfiguration, null);
                    }
                }
            }

            return resource;
        }

        /// <summary>
        /// Names with these namespace prefixes bypass app resolution and use the shared resource
        /// type dictionary.
        /// </summary>
        private bool IsSystemResource(string resource)
        {
            return resource.StartsWith("Weltador.Cloud.BaseResources") || resource.StartsWith("Weltador.CloudWeb.Resources");
        }

        /// <summary>
        /// Same as the overload below, with the resolved app discarded.
        /// </summary>
        public virtual Resource InstantiateResource(string resourceName, ClientInfo clientInfo, string systemId, int factors)
        {
            App app;
            return InstantiateResource(resourceName, clientInfo, systemId, factors, out app);
        }

        /// <summary>
        /// System resources get only ClientInfo set and leave resourceApp null. Otherwise the app
        /// is resolved, the type is found in that app's assembly by full name, and the per-system
        /// configuration is checked for two-factor rules and then injected. resourceApp is set only
        /// when a resource is returned.
        /// </summary>
        public virtual Resource InstantiateResource(string resourceName, ClientInfo clientInfo, string systemId, int factors, out App resourceApp)
		{
            if (AppUpdateUnderway)
                WaitForAppUpdateToComplete();

            Trace.TraceInformation(string.Format("AppManagerBase.InstantiateResource: {0}", resourceName));

            resourceApp = null;
            if (IsSystemResource(resourceName))
            {
                Trace.TraceInformation("AppManagerBase.InstantiateResource: Using Old InstantiateResource");
                Resource systemResource = InstantiateResource(resourceName);
                systemResource.ClientInfo = clientInfo;

                return systemResource;
            }

            // The simple name after the last dot is what TypeExists compares against. A name with
            // no dot gives index -1, so the whole name is used.
            int index = resourceName.LastIndexOf('.');
            string requestedResourceType = resourceName.Substring(index + 1);

		    App foundApp;
            App topConfiguredApp;
            App topNonConfiguredApp;
            App selectedApp = ResolveApp(clientInfo, systemId, out foundApp, out topNonConfiguredApp, out topConfiguredApp);

            if (selectedApp == null)
            {
                if (foundApp != null)
                {
                    // A same-named app is configured for this system, but no version fits the
                    // client, so the client is reported as too old. The message is chosen by
                    // protocol version first, then OS. An unrecognised OS falls through to the
                    // app-not-found error.
                    if (topConfiguredApp != null) // If there is an existing app configuration, but app not 2 factor authentication compatible
                    {
                        if (!string.IsNullOrEmpty(clientInfo.ProtocolVersion))
                        {
                            string message = string.Format(Properties.Resources.ERROR_PROTOCOL_VERSION, foundApp.Major + "." + foundApp.Minor, clientInfo.ProtocolVersion);
                            Trace.TraceError(message);
                            throw new CloudAppException(CloudAppException.ErrorType.ClientToOld, message);
                        }

                        if (clientInfo.OS == "Android")
                        {
                            string message = string.Format(Properties.Resources.ERROR_APP_VERSION, foundApp.minAndroidClientVersion, clientInfo.AppVersion);
                            Trace.TraceError(message);
                            throw new CloudAppException(CloudAppException.ErrorType.ClientToOld, message);
                        }

                        if (clientInfo.OS == "iOS")
                        {
                            string message = string.Format(Properties.Resources.ERROR_APP_VERSION, foundApp.minIOSClientVersion, clientInfo.AppVersion);
                            Trace.TraceError(message);
                            throw new CloudAppException(CloudAppException.ErrorType.ClientToOld, message);
                        }

                        if (clientInfo.OS == "WinCE")
                        {
                            string message = string.Format(Properties.Resources.ERROR_APP_VERSION, foundApp.minWinPhoneClientVersion, clientInfo.AppVersion);
                            Trace.TraceError(message);
                            throw new CloudAppException(CloudAppException.ErrorType.ClientToOld, message);
                        }
                    }
                    else if (topNonConfiguredApp != null) // If there is an app, but no app configuration
                    {
                        string message = string.Format(Properties.Resources.ERROR_APP_CONFIG_NOT_FOUND, foundApp.Name, systemId);
                        Trace.TraceError(message);
                        throw new CloudAppException(CloudAppException.ErrorType.SystemIdNotFound, message);
                    }
                }              
                
                var message2 = string.Format(Properties.Resources.ERROR_APP_NOT_FOUND, clientInfo.AppName);
                Trace.TraceError(message2);
                throw new CloudAppException(CloudAppException.ErrorType.AppNotFound, message2);
            }

            if (!TypeExists(selectedApp.Assembly, requestedResourceType))
            {
                string message = string.Format(Properties.Resources.ERROR_APP_RESOURCE_NOT_FOUND, resourceName, selectedApp.Name);
                Trace.TraceError(message);
                throw new CloudAppException(CloudAppException.ErrorType.InternalServer, message);
            }

            Trace.TraceInformation(string.Format("Selected App: '{0}' with version: '{1}'", selectedApp.Name, selectedApp.Version));
            // The full name is needed here because the earlier existence check compared simple
            // names only.
            Type resourceType = selectedApp.Assembly.GetType(resourceName);
            if (resourceType == null)
            {
                string message = string.Format("The type: {0} wasn't found.", resourceName);
                Trace.TraceError(message);
                throw new CloudAppException(CloudAppException.ErrorType.InternalServer, message);
            }
            var resource = (Resource)Activator.CreateInstance(resourceType);
            resource.ClientInfo = clientInfo;
            resource.App = selectedApp;

			String key = FormatConfigurationKey(selectedApp.Name, selectedApp.Version, systemId);
			if (!appConfigurations.ContainsKey(key))
			{
                string message = string.Format(Properties.Resources.ERROR_APP_CONFIG_NOT_FOUND, selectedApp.Name, systemId);
                Trace.TraceError(message);
                throw new CloudAppException(CloudAppException.ErrorType.SystemIdNotFound, message);
            }

            // A stored null configuration skips both the two-factor check and the injection, and
            // the resource is returned without configuration.
            AppConfigurationBase acb = GetConfiguration(selectedApp.Name, selectedApp.Version, systemId);
			if (acb != null)
			{
                // Fewer than two authentication factors are refused only when the app supports
                // mandatory two-factor and this system's configuration requires it.
                if (factors < 2 && selectedApp.SupportsMandatoryTwoFactorAuthentication && acb.MandatoryTwoFactorAuthentication)
			    {
					string message = string.Format(Properties.Resources.ERROR_TWO_FACTOR_AUTHENTICATION_REQUIRED, selectedApp.Name);
				    Trace.TraceError(message);
				    throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.TwoFactorAuthenticationRequired, message);
			    }

                PropertyInfo[] pis = resourceType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
                foreach (PropertyInfo pi in pis)
                {
                    if (pi.GetCustomAttributes(typeof(ResourceConfigurationAttribute), false).Length > 0 && acb != null)
                    {
                        Trace.TraceInformation("Setting configuration.");
                        pi.SetValue(resource, acb, null);
                    }
                }
			}

            resourceApp = selectedApp;
            return resource;
		}

        /// <summary>
        /// Scans same-named apps in sorted order. A client with a protocol version is matched on
        /// that; otherwise the client is matched on the app version for its OS, and an unknown OS
        /// never matches. The first match that has a configuration for this system is returned. A
        /// match without one is logged and skipped, and the scan continues. On return, foundApp is
        /// the last same-named app visited, topNonConfiguredApp is the first matching app, and
        /// topConfiguredApp is the first non-matching app that has a configuration.
        /// </summary>
        private App ResolveApp(ClientInfo clientInfo, string systemId, out App foundApp, out App topNonConfiguredApp, out App topConfiguredApp)
        {
            App selectedApp = null;
            foundApp = null;
            topConfiguredApp = null;
            topNonConfiguredApp = null;

            foreach (App anApp in apps)
            {
                if (anApp.Name == clientInfo.AppName)
                {
                    foundApp = anApp;
                    Trace.TraceInformation(string.Format("Found App: '{0}' with version: '{1}'", foundApp.Name, foundApp.Version));


                    if (!string.IsNullOrEmpty(clientInfo.ProtocolVersion)) // To be able to keep that for now
                    {
                        if (VersionOk(clientInfo.ProtocolVersion, anApp.Major, anApp.Minor))
                        {
                            selectedApp = anApp;
                            topNonConfiguredApp = topNonConfiguredApp ?? anApp;    
                        }
                    }
                    else if (clientInfo.OS == "Android")
                    {
                        if (VersionOk(clientInfo.AppVersion, anApp.minAndroidClientVersion))
                        {
                            selectedApp = anApp;
                            topNonConfiguredApp = topNonConfiguredApp ?? anApp;
                        }
                    }
                    else if (clientInfo.OS == "iOS")
                    {
                        if (VersionOk(clientInfo.AppVersion, anApp.minIOSClientVersion))
                        {
                            selectedApp = anApp;
                            topNonConfiguredApp = topNonConfiguredApp ?? anApp;
                        }
                    }
                    else if (clientInfo.OS == "WinCE")
                    {
                        if (VersionOk(clientInfo.AppVersion, anApp.minWinPhoneClientVersion))
                        {
                            selectedApp = anApp;
                            topNonConfiguredApp = topNonConfiguredApp ?? anApp;
                        }
                    }

                    if (selectedApp != null)
                    {
                        String key = FormatConfigurationKey(selectedApp.Name, selectedApp.Version, systemId);
                        if (appConfigurations.ContainsKey(key)) // If there is a configuration for the selected app
                        {
                            break;
                        }
                        else // If there is no configuration for the selected app
                        {
                            Trace.TraceWarning(string.Format(Properties.Resources.ERROR_APP_CONFIG_NOT_FOUND, selectedApp.Name, systemId));
                            selectedApp = null;
                        }

                    }
                    else
                    {
                        if (appConfigurations.ContainsKey(FormatConfigurationKey(foundApp.Name, foundApp.Version, systemId))) // If there is a configuration for the app (disregarding that the app may not fit the client.
                        {
                            topConfiguredApp = topConfiguredApp ?? foundApp;
                        }
                    }
                }
            }
            return selectedApp;
        }

        /// <summary>
        /// Public form that validates arguments and drops the diagnostic outputs; an empty systemId
        /// is reported as ArgumentNullException.
        /// </summary>
        public App ResolveApp(ClientInfo clientInfo, string systemId)
        {
            if (clientInfo == null)
                throw new ArgumentNullException("clientInfo");

            if (string.IsNullOrEmpty(systemId))
                throw new ArgumentNullException("systemId");

            App throwAwayVariable1;
            App throwAwayVariable2;
            App throwAwayVariable3;

            return ResolveApp(clientInfo, systemId, out throwAwayVariable1, out throwAwayVariable2, out throwAwayVariable3);
        }

	    /// <summary>
	    /// Clears only the resource type registry; apps and configurations stay.
	    /// </summary>
	    public void ClearAppCache()
		{
			mResourceTypes.Clear();
		}

        /// <summary>
        /// Finds the first manifest resource whose name contains ".Properties.Resources.resources"
        /// after position 0, strips ".resources" to get the ResourceManager base name, and reads
        /// the "VersionHistory" entry. A missing resource or any exception gives an empty string.
        /// </summary>
        private string GetVersionHistory(Assembly assembly)
        {
            try
            {
                string resourceName = string.Empty;
                foreach (string res in assembly.GetManifestResourceNames())
                {
                    if (res.IndexOf(".Properties.Resources.resources") > 0)
                    {
                        resourceName = res.Substring(0, res.Length - ".resources".Length);
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(resourceName))
                {
                    ResourceManager resourceManager = new ResourceManager(resourceName, assembly);
                    object res = resourceManager.GetObject("VersionHistory");

                    if (res != null)
                        return res.ToString();
                }
            }
            catch
            {
                // We don't want  file for each version, so we have decide to store version history as a resource instead.
            }
            return string.Empty;
        }

        /// <summary>
        /// Replaces the app list and configuration dictionary with empty ones, so every
        /// configuration has to be added again after loading; the resource type registry is not
        /// reset. Only the top folder's *.dll files are read. A file that fails to load or register
        /// is logged and skipped, so the other files still load.
        /// </summary>
        protected void LoadAppAssembliesFromFile(string assemblyLocation)
		{
			apps = new List<App>();
			appConfigurations = new Dictionary<string, AppConfigurationBase>();

			Trace.TraceInformation("Reading Assemblies from: " + assemblyLocation);
			String[] files = Directory.GetFiles(assemblyLocation, "*.dll");

			foreach (String file in files)
			{
				if(file.EndsWith("Weltador.Cloud.ObjectModel.dll")) continue;

				Assembly assembly;
				try
				{
					Trace.TraceInformation("Loading assembly:" + file);
				    assembly = LoadAssemblyFromFile(file);
				    if (assembly == null) continue;
				    GetVersionHistory(assembly);
				}
				catch (Exception e)
				{
					Trace.TraceError("Error loading assembly:" + e.Message);
					continue;
				}
				try
				{
					LoadTypesFromAssembly(assembly);
				}
				catch (Exception exception)
				{
					Trace.TraceError(string.Format(Properties.Resources.ERROR_LOAD_TYPES_FROM_ASSEMBLY, assembly.FullName, exception.Message));
				}
			}
		}

		/// <summary>
		/// Reads the whole file and loads the assembly from the byte image. A non-.NET image gives
		/// null; other exceptions reach the caller.
		/// </summary>
		protected static Assembly LoadAssemblyFromFile(string file)
		{
            Assembly assemblyToLoad;

			BinaryReader reader = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read));
            byte[] assemblyImage = reader.ReadBytes((int) reader.BaseStream.Length);

			try
			{
                assemblyToLoad = Assembly.Load(assemblyImage);
			}
			catch (BadImageFormatException bie)
			{
				Trace.TraceError(bie.Message);
                assemblyToLoad = null;
			}
			finally
			{
				reader.Close();
			}

            return assemblyToLoad;
		}

        private Assembly BestVersionMatch(Assembly a, Assembly b, string[] wantedVersion)
        {
            if (a == null)
            {
                return b;
            }

            var aVer = a.GetName().Version.ToString().Split('.');
            var bVer = b.GetName().Version.ToString().Split('.');

            for (int i = 1; i < wantedVersion.Length - 1; ++i)
            {
                if (aVer[i] != bVer[i])
                {
                    if (int.Parse(bVer[i]) > int.Parse(wantedVersion[i]))
                    {
                        return a;
                    }

                    return b;
                }
            }

            return a;
        }

        /// <summary>
        /// Searches only assemblies already loaded in the domain. It keeps those with the same
        /// name, the exact culture (or a culture starting with the locale when matchLanguageOnly is
        /// set) and the same major version, and folds them pairwise with BestVersionMatch.
        /// </summary>
        private Assembly SatelliteAssemblyResolve(string name, string version, string locale, bool matchLanguageOnly)
        {
            Assembly matchedAssembly = null;

            var wantedVersion = version.Split('.');
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly ass in assemblies)
            {
                AssemblyName assemblyName = ass.GetName();
                string assCulture = assemblyName.CultureInfo.Name;
                var assVersion = assemblyName.Version.ToString().Split('.');
                if (assemblyName.Name == name)
                {
                    if (assCulture == locale || 
                        (matchLanguageOnly && assCulture.StartsWith(locale)))
                    {

                        if (assVersion[0] == wantedVersion[0]) // only care about major version
                        {
                            matchedAssembly = this.BestVersionMatch(matchedAssembly, ass, wantedVersion);
                        }
                    }
				}
			}

            return matchedAssembly;
		}
		/// <summary>
		/// Never loads from disk and only returns an assembly already in the domain. A request
		/// without a culture takes the first loaded assembly with that simple name, whatever its
		/// version.
		/// </summary>
		protected Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			AssemblyName toLoad = new AssemblyName(args.Name);
			// Find already loaded satellite assembly if exists.

			String wantedName = toLoad.Name;
            String wantedVersion = toLoad.Version != null ? toLoad.Version.ToString() : null;
            String wantedCulture = toLoad.CultureInfo != null ? toLoad.CultureInfo.Name : null;

            String combinedAssemnblyKey = wantedName + "^" + wantedVersion + "^" + wantedCulture;

            // Once a name/version/culture key has failed, later requests return null at once, even
            // if a matching assembly is loaded afterwards.
            if (missingAssemblies.Contains(combinedAssemnblyKey))
                return null;

            Assembly assembly = null;
            if (string.IsNullOrEmpty(wantedCulture))
            {
                assembly = AppDomain.CurrentDomain.GetAssemblies().Where(n => n.GetName().Name == wantedName).FirstOrDefault();
            }
            else
            {
                assembly = SatelliteAssemblyResolve(wantedName, wantedVersion, wantedCulture, false);
            }

            if (assembly == null)
            {
                // Misses are cached for every name, but those ending in "XmlSerializers" are not
                // logged.
                missingAssemblies.Add(combinedAssemnblyKey);
                if (!toLoad.Name.EndsWith("XmlSerializers"))
                    Trace.TraceError("CurrentDomain_AssemblyResolve: Couldn't resolve Assembly '{0}'.", toLoad.FullName);
            }

            return assembly;
		}

        /// <summary>
        /// True only when an app resolves for this client and system, supports mandatory
        /// two-factor, and its non-null per-system configuration requires it. A null clientInfo or
        /// empty systemId throws through the public ResolveApp.
        /// </summary>
        public bool MandatoryTfaApp(ClientInfo clientInfo, string systemId)
        {
            bool mandatoryTfaApp = false;
            App app = this.ResolveApp(clientInfo, systemId);
            if (app != null)
            {
                if (app.SupportsMandatoryTwoFactorAuthentication)
                {
                    AppConfigurationBase acb = this.GetConfiguration(app.Name, app.Version, systemId);
                    if (acb != null)
                    {
                        if (acb.MandatoryTwoFactorAuthentication)
                        {
                            mandatoryTfaApp = true;
                        }
                    }
                }
            }
            return mandatoryTfaApp;
        }

        /// <summary>
        /// The base versions of these overridable loading, listing and deployment members do
        /// nothing or return empty, null or false.
        /// </summary>
        public virtual void LoadAppAssemblies(string assemblyLocation)
		{
		}

        public virtual void LoadConfigurations(string configurationLocation, string systemId, bool generateDefaultConfigurations, bool mandatoryTwoFactorAuthentication)
		{
		}

        public virtual void LoadAppConfiguration(App app, string systemId) 
		{
		}

        public virtual IEnumerable<FileEntry> GetFileList()
        {
            return Enumerable.Empty<FileEntry>();
        }

        public virtual IEnumerable<FileEntry> GetSatelliteFileList()
        {
            return Enumerable.Empty<FileEntry>();
        }

        /// <summary>
        /// Returns null here, meaning no satellite assembly bytes are available.
        /// </summary>
        public virtual byte[] GetAppSatelliteAssembly(string assemblyName, string assemblyVersion, string vendor, string culture)
        {
            return null;
        }

        public virtual byte[] GetAppAssembly(string name, string version)
        {
            return null;
        }

        public virtual void LoadUpdatedConfigurations()
        {
        }

        /// <summary>
        /// Always false here, so no satellite assembly is reported as loaded.
        /// </summary>
        public virtual bool SatelliteAssemblyLoaded(string assemblyName, string assemblyVersion, string culture)
        {
            return false;
        }

        public virtual void AutoDeployMetaData(CustomerServer customerServer, string systemId, string autoDeployMetaDataForApp, string deployedAppPrefix, bool stopDeployWhenMetaErrors)
        {
            
        }

        public virtual void GenerateLocalizationFile(string appName)
        {
            
        }
    }
}
