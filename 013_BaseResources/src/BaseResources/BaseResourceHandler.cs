/*
 * Maps a fully qualified resource type name to a fresh instance of one of the built-in resources
 * and stamps the caller's client info on it. The match is an exact, case-sensitive switch. A null
 * return means the caller gets no resource, either because the name is unknown or because the type
 * is limited to cloud hosts.
 */
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using System;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///     Base resource handler
    /// </summary>
    /// <internal type="Programming">
    /// Type Internal
    /// </internal>
    public static class BaseResourceHandler
    {
        /// <summary>
        /// When cloud is false, UplinkAuthenticator, AuthenticatorTokenDummy and AppConfiguration
        /// resolve to null, just like unknown names.
        /// </summary>
        public static Resource InstantiateBaseResource(string resource, ClientInfo clientInfo, AppManagerBase appManager, bool cloud)
        {
            Resource res = null;
            switch (resource)
            {
                case "Weltador.Cloud.BaseResources.AuthenticationDummy":
                    // A null appManager is accepted here; AuthenticationDummy then skips the
                    // mandatory two-factor check and reports OK.
                    res = new AuthenticationDummy(appManager);
                    break;
                case "Weltador.Cloud.BaseResources.UplinkAuthenticatorToken":
                    res = new UplinkAuthenticatorToken();
                    break;
                case "Weltador.Cloud.BaseResources.UplinkAuthenticator":
                    res = cloud ? new UplinkAuthenticator() : null;
                    break;
                case "Weltador.Cloud.BaseResources.AuthenticatorTokenDummy":
                    res = cloud ? new AuthenticatorTokenDummy() : null;
                    break;
                case "Weltador.Cloud.BaseResources.CustomerResource":
                    res = new CustomerResource();
                    break;
                // Both the plain name and the Extended name yield the same CustomerResource class.
                case "Weltador.Cloud.BaseResources.Extended.CustomerResource":
                    res = new CustomerResource();
                    break;
                case "Weltador.Cloud.BaseResources.SystemCertificate":
                    res = new SystemCertificate();
                    break;
                case "Weltador.Cloud.BaseResources.CacheItem":
                    res = new CacheItem();
                    break;
                case "Weltador.Cloud.BaseResources.UserResource":
                    res = new UserResource();
                    break;
                case "Weltador.Cloud.BaseResources.PersonResource":
                    res = new PersonResource();
                    break;
                case "Weltador.Cloud.BaseResources.AppConfiguration":
                    res = cloud ? new AppConfiguration() : null;
                    break;
                case "Weltador.Cloud.BaseResources.TfaRegistry":
                    res = new TfaRegistry();
                    break;
                case "Weltador.Cloud.BaseResources.PushNotification":
                    // The PushNotification constructor throws ArgumentNullException when
                    // appManager is null, so this case never returns a resource without a manager.
                    res = new PushNotification(appManager);
                    break;
                case "Weltador.Cloud.BaseResources.PushRegistry":
                    res = new PushRegistry(appManager);
                    break;
                case "Weltador.Cloud.BaseResources.MetaDataDeployment":
                    res = new MetaDataDeployment(appManager);
                    break;
                case "Weltador.Cloud.BaseResources.MetaDataValidator":
                    res = new MetaDataValidator(appManager);
                    break;
                case "Weltador.Cloud.BaseResources.AppActivation":
                    res = new AppActivation(appManager);
                    break;
            }

            // Client info is assigned only after construction, so constructors cannot read it;
            // null results are returned untouched.
            if (res != null)
            {
                res.ClientInfo = clientInfo;
            }

            return res;
        }
    }
}
