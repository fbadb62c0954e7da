namespace Weltador.Cloud.Base
{
    using System;
    using System.Reflection;
    using Weltador.Cloud.Base.Properties;
    using Weltador.Cloud.ObjectModel;
    using Weltador.Cloud.ObjectModel.Exceptions;

    /// <summary>
    /// Extension methods to the AppManagerBase class.
    /// Separated from the class definition in its own class to be able to target different .NET Framework
    /// versions without changing the class itself.
    /// </summary>
    public static class AppManagerBaseExtensions
    {
        /// <summary>
        /// Gets an instantiated push client for the customer server.
        /// </summary>
        /// <param name="appManager">The reference.</param>
        /// <param name="clientInfo">The client information.</param>
        /// <param name="systemId">The system identifier.</param>
        /// <returns>Instantiated push client.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if properties has not been set correctly or configuration is not
        /// loaded.
        /// </exception>
        public static IPushClient GetPushClient(this AppManagerBase appManager, ClientInfo clientInfo, string systemId)
        {
            // The resolved app is discarded here. Callers that need it use the overload with the
            // out parameter.
            App app;
            return GetPushClient(appManager, clientInfo, systemId, out app);
        }

        /// <summary>
        /// Gets an instantiated push client for the customer server.
        /// </summary>
        /// <param name="appManager">The reference.</param>
        /// <param name="clientInfo">The client information.</param>
        /// <param name="systemId">The system identifier.</param>
        /// <param name="app">Resolved app.</param>
        /// <returns>
        /// Instantiated push client.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown if properties has not been set correctly or configuration is not
        /// loaded.</exception>
        public static IPushClient GetPushClient(this AppManagerBase appManager, ClientInfo clientInfo, string systemId, out App app)
        {
            // Arguments are checked before ResolveApp runs. An empty systemId is rejected like a
            // null one and is still reported as ArgumentNullException.
            if (appManager == null)
            {
                throw new ArgumentNullException("appManager");
            }

            if (clientInfo == null)
            {
                throw new ArgumentNullException("clientInfo");
            }

            if (string.IsNullOrEmpty(systemId))
            {
                throw new ArgumentNullException("systemId");
            }

            app = appManager.ResolveApp(clientInfo, systemId);

            // All three failures below use ErrorType.NoResource. Their messages carry the app name
            // and protocol version the client sent, not those of the resolved app.
            if (app == null)
            {
                throw new CloudResourceException(CloudResourceException.ErrorType.NoResource, string.Format(Resources.ERROR_APP_VERSION_NOT_FOUND, clientInfo.AppName, clientInfo.ProtocolVersion));
            }

            if (app.Assembly == null)
            {
                throw new CloudResourceException(CloudResourceException.ErrorType.NoResource, string.Format(Resources.ERROR_APP_ASSEMBLY_NOT_FOUND, clientInfo.AppName, clientInfo.ProtocolVersion));
            }

            // Configuration is looked up by the resolved app's name and version plus systemId, so
            // it follows whatever ResolveApp chose rather than the client's request.
            IPushClient pushClient = PushClientFactory.Create(app.Assembly, appManager.GetConfiguration(app.Name, app.Version, systemId));

            if (pushClient == null)
            {
                throw new CloudResourceException(CloudResourceException.ErrorType.NoResource, string.Format(Resources.ERROR_PUSH_CLIENT_NOT_FOUND, clientInfo.AppName, clientInfo.ProtocolVersion));
            }

            return pushClient;
        }
    }
}
