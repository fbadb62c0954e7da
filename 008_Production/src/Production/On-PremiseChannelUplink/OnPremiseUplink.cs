/*
 * Connects one on-premise system, identified by its cloud installation ID, to its application
 * server. The constructor captures the server URL and user and decrypts the stored password.
 * Initialise then registers this host's BaseUrl setting with the application server on a
 * background thread. It coordinates through a shared AppServerSession row so that a registration
 * completed within the configured lifetime is reused. ExecuteCommandCollection runs server command
 * collections using settings re-read from the service instance on every call, and the FTS methods
 * stream files to and from the server through a newly built client.
 */
using System;
using System.IO;
using Weltador.Cloud.AdminDb;
using System.Diagnostics;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Uplink;
using Weltador.Cloud.Utils;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Scripting.Execution;
using Weltador.Fnd.Data;


namespace Weltador.Cloud.Production
{
    class OnPremiseUplink
    {
        #region AppsServer settings

        /// <summary>
        /// Connection settings for running commands, read from the stored service instance at call
        /// time rather than from the fields captured in the constructor.
        /// </summary>
        private interface IAppsServerSettings
        {
            string AppsServerUrl { get; }
            string KeyContainerName { get; }
            ApplicationVersion AppsVersion { get; }
        }

        private class AppsServerSettings : IAppsServerSettings
        {
            /// <summary>
            /// Looks up the service instance for systemId and validates it. A missing instance
            /// gives InvalidOperationException. An empty key container, server URL or version
            /// string gives an AuthorisationFailed error. A version string that Enum.TryParse can't
            /// map to ApplicationVersion gives UnsupportedApps. An instance is built only when
            /// every check passes.
            /// </summary>
            public static IAppsServerSettings Create(string systemId)
            {
                ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(systemId);
                if (serviceInstance == null)
                {
                    throw new InvalidOperationException($"System ID: '{systemId}' not found.");
                }
                if (string.IsNullOrEmpty(serviceInstance.key_container_name)
                    || string.IsNullOrEmpty(serviceInstance.application_server_url)
                    || string.IsNullOrEmpty(serviceInstance.uplink_ifsapp_version))
                {
                    throw new ObjectModel.Exceptions.CloudAuthorizationException(
                        ObjectModel.Exceptions.CloudAuthorizationException.ErrorType.AuthorisationFailed,
                        $"System ID: '{systemId}' isn't configured correctly. Login as Local Admin to validate configuration.");
                }

                ApplicationVersion versionEnum;
                if (!Enum.TryParse(serviceInstance.uplink_ifsapp_version, out versionEnum))
                {
                    throw new ObjectModel.Exceptions.CloudAuthorizationException(ObjectModel.Exceptions.CloudAuthorizationException.ErrorType.UnsupportedApps,
                       $"Unsupported WELTADOR Applications Version: '{serviceInstance.uplink_ifsapp_version}'.");
                }
                return new AppsServerSettings(serviceInstance.application_server_url, serviceInstance.key_container_name, versionEnum);
            }

            protected AppsServerSettings(string appsServerUrl, string keyContainerName, ApplicationVersion appsVersion)
            {
                AppsServerUrl = appsServerUrl;
                KeyContainerName = keyContainerName;
                AppsVersion = appsVersion;
            }

            public string AppsServerUrl { get; private set; }
            public string KeyContainerName { get; private set; }
            public ApplicationVersion AppsVersion { get; private set; }
        }

        #endregion

        /// <summary>
        /// Cloud installation ID of the served system, used as the key for session rows and service
        /// instance lookups.
        /// </summary>
        string systemID;
        string mUser;
        /// <summary>
        /// Decrypted password; it stays null when the stored value is empty or decryption fails,
        /// and a null password keeps Initialise from doing anything.
        /// </summary>
        string mPassword;
        string mAppServerUrl;
        /// <summary>
        /// Connection factory used by both registration and command execution.
        /// </summary>
        Scripting.Execution.IConnectionFactory mFactory;

        /// <summary>
        /// Set from the background thread once a registration is saved, or once the session row
        /// shows a registration within the lifetime; while it is false, each call to Initialise can
        /// start a new attempt.
        /// </summary>
        bool mInitialised;

        public OnPremiseUplink(ServiceInstance serviceInstance)
        {
            mFactory = Scripting.Execution.FndConnectionFactory.Instance;
            systemID = serviceInstance.cloud_installation_id;
            mAppServerUrl = serviceInstance.application_server_url;
            mUser = serviceInstance.weltador_user;
            if (!string.IsNullOrEmpty(serviceInstance.weltador_password))
            {
                try
                {
                    mPassword = EncryptionUtils.DecryptStringWithTASCert(serviceInstance.weltador_password);
                }
                catch (Exception e)
                {
                    // A decryption failure is only logged, so construction still succeeds.
                    Trace.TraceError("Couldn't decrypt weltador password: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Returns at once because the work runs on a new thread, so the outcome shows up only
        /// later through mInitialised.
        /// </summary>
        public void Initialise()
        {
            if (!mInitialised
                && !string.IsNullOrEmpty(mUser) && !string.IsNullOrEmpty(mPassword)
                && !string.IsNullOrEmpty(mAppServerUrl)
                )
            {
                System.Threading.Thread thread = new System.Threading.Thread(InitialiseNow);
                thread.Start();
            }
        }

        void InitialiseNow()
        {
            AppServerSessionDataSource aSource = new AppServerSessionDataSource();
            // One session row per system records the last attempt (StartingUtc), the last
            // completed registration (StartedUtc), and its BaseUrl and token.
            AppServerSession session = aSource.Get(systemID);
            // This host's own address, which is the downlink URL that gets registered.
            string ourAddress = System.Configuration.ConfigurationManager.AppSettings["BaseUrl"];
            DateTime now = CloudadminDataSource.NowUtc;
            bool ok = false;
            string myAuthToken = null;

            // When no row exists yet, inserting a new one claims the registration, and ok follows
            // the Insert result.
            if (session == null)
            {
                session = AppServerSession.CreateAppServerSession(systemID, now);
                ok = aSource.Insert(session);
            }
            else
            {
                // One day and five minutes are passed to ToTimeSpanFromMinutes as fallbacks for
                // the LifetimeAppServerSession and MinAppServerRetryInterval settings, which are
                // given in minutes.
                TimeSpan lifeTime = TimeSpan.FromDays(1);
                lifeTime = ProductionStorageUtil.ToTimeSpanFromMinutes(
                    System.Configuration.ConfigurationManager.AppSettings["LifetimeAppServerSession"],
                    lifeTime
                    );
                TimeSpan timeSpan = TimeSpan.FromMinutes(5);
                timeSpan = ProductionStorageUtil.ToTimeSpanFromMinutes(
                    System.Configuration.ConfigurationManager.AppSettings["MinAppServerRetryInterval"],
                    timeSpan
                    );
                // Uses an ordinal comparison, so even a change of case in BaseUrl counts as a new
                // target.
                bool targetChanged = !String.Equals(ourAddress, session.BaseUrl, StringComparison.Ordinal);
                // Because && binds tighter than ||, a changed target always re-registers.
                // Otherwise the row is claimed only when the last attempt is older than the retry
                // interval and there is no completed registration within the lifetime. Example
                // with the defaults: same URL, last attempt 10 minutes ago and last completion 30
                // hours ago gives 10 > 5 and 30 > 24, so the row is claimed.
                if (targetChanged || (now - session.StartingUtc) > timeSpan &&
                    (!session.StartedUtc.HasValue || (now - session.StartedUtc.Value) > lifeTime)
                    )
                {
                    aSource.Attach(session);
                    // StartingUtc is stamped and saved before registering, so even a failed
                    // attempt holds off the next claim for the retry interval.
                    session.StartingUtc = now;
                    ok = aSource.Update(session);
                }

                // If the row was not claimed and the target is unchanged, a completion inside the
                // lifetime means the registered URL is current, so the uplink counts as
                // initialised without contacting the server.
                if (!ok && !targetChanged)
                {   //Check for another attemp to register downlink url in progress.
                    if (session.StartedUtc.HasValue &&
                        (now - session.StartedUtc.Value) < lifeTime)
                    {   //OK, someone else did the same within our lifetime, we'll use this uplink url.
                        mInitialised = true;
                    }
                }
            }

            if (ok)
            {
                // A fresh token of 32 hex digits is created for each registration, sent to the
                // application server, and then stored in the session row.
                myAuthToken = Guid.NewGuid().ToString("N");
                try
                {
                    Trace.TraceInformation($"Register Downlink Url '{ourAddress}' with '{mAppServerUrl}' running as '{mUser}'");
                    // Connects with the default ApplicationVersion, not the version configured for
                    // the system.
                    IConnection connection = mFactory.CreateConnection(mAppServerUrl, mUser, mPassword, default(ApplicationVersion));
                    FndDataRow attributes = new FndDataRow("UPLINKSERVICES_REGISTERUPLINKURL");
                    attributes.Add("SYSTEM_ID", new FndTextAttribute(systemID));
                    attributes.Add("TOKEN", new FndTextAttribute(myAuthToken));
                    attributes.Add("PUSH_U_R_L", new FndTextAttribute(ourAddress));
                    attributes.Add("USE_DOWNLINK_INTERFACE", new FndBoolAttribute(true));
                    // Registers the system ID, the token and this host's address through the
                    // application server's UplinkServices.
                    connection.Invoke("UplinkServices", "RegisterUplinkURL", attributes);
                    Trace.TraceInformation("Registered Downlink Url");
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"Failed to register Downlink Url '{ourAddress}' with '{mAppServerUrl}' running as '{mUser}'\r\n{(ex.Message + (ex.InnerException != null ? (Environment.NewLine + ex.InnerException.Message) : ""))}");
                    // Clearing ok skips the save below, so StartedUtc, BaseUrl and the token keep
                    // their earlier values.
                    ok = false;
                }
            }
            if (ok)
            {
                try
                {
                    // The saved token, address and completion time are what later starts compare
                    // against to reuse this registration within the lifetime.
                    session.AuthToken = myAuthToken;
                    session.BaseUrl = ourAddress;
                    session.StartedUtc = CloudadminDataSource.NowUtc;
                    aSource.Update2(session);
                    Trace.TraceInformation("Saved AppServer authorisation token");
                    mInitialised = true;
                }
                catch (Exception ex)
                {
                    // A save failure is only logged, and mInitialised stays false.
                    Trace.TraceError($"Failed to save AppServer authorisation token\r\n{(ex.Message + (ex.InnerException != null ? (Environment.NewLine + ex.InnerException.Message) : ""))}");
                }
            }
        }

        /// <summary>
        /// Assembly version of this uplink, read once per type and stamped on every command
        /// collection.
        /// </summary>
        static string customerUplinkVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Runs a command collection synchronously. Errors from AppsServerSettings.Create reach the
        /// caller. An ExecutionAbortException is logged and swallowed, while other exceptions from
        /// TryExecute propagate. The result is the executor's Call cast to ServerCommandCollection,
        /// or null if Call is of another type.
        /// </summary>
        public Scripting.ServerCommandCollection ExecuteCommandCollection(Scripting.ServerCommandCollection commands)
        {
            commands.CustomerUplinkVersion = customerUplinkVersion;
            // Re-read on each call, so changes to the service instance take effect without
            // recreating the uplink.
            var appServerSettings = AppsServerSettings.Create(systemID);
            Trace.TraceInformation($"Executing Server Commands '{commands.Name}'.");
            Scripting.Execution.ServerCommandsExecutor script = new Scripting.Execution.ServerCommandsExecutor(commands, mFactory);
            Scripting.Execution.ExecutionContext aContext = new Scripting.Execution.ExecutionContext(
                commands.RunAs, commands.ClientLocale, appServerSettings.KeyContainerName,
                appServerSettings.AppsServerUrl, commands, appServerSettings.AppsVersion);
            try
            {
                script.TryExecute(aContext);
            }
            catch (Scripting.Execution.ExecutionAbortException)
            {
                Trace.TraceError("Execution aborted.");
            }
            Trace.TraceInformation("Commands Executed.");
            return script.Call as Scripting.ServerCommandCollection;
        }

        /// <summary>
        /// Each call builds its own FTS client from the current service instance and returns the
        /// stream that DownloadFile gives back.
        /// </summary>
        public Stream GetFtsFile(string fileName, string ticket)
        {
            var ftsClient = CreateFtsClient();
            return ftsClient.DownloadFile(fileName, ticket);
        }

        public void PutFtsFile(string fileName, Stream data, string ticket)
        {
            var ftsClient = CreateFtsClient();
            ftsClient.UploadFile(fileName, data, ticket);
        }

        /// <summary>
        /// Throws InvalidOperationException when the service instance is not found or when
        /// CreateFtsClient returns null for the stored server URL.
        /// </summary>
        private FtsClient CreateFtsClient()
        {
            //get service instance by key
            var serviceInstance = ProductionStorageUtil.GetServiceInstance(systemID);
            if (serviceInstance == null)
                throw new InvalidOperationException("System ID not found: " + systemID);

            //create FTS client config
            var ftsConfig = AppSettingsFtsConfiguration.CreateFtsConfiguration(serviceInstance.application_server_url);

            //create FTS client
            FtsClient ftsClient = ftsConfig.CreateFtsClient();
            if (ftsClient == null)
                throw new InvalidOperationException("Invalid format App Server URL: " + serviceInstance.application_server_url);

            return ftsClient;
        }
    }
}
