/*
 * Maps a fully qualified resource type name to a new instance of one of this module's resources
 * and attaches the caller's client information. The switch matches names exactly and
 * case-sensitively, and an unknown name returns null. Some resources are created only when cloud
 * is true and otherwise come back as null. The push, metadata and activation resources receive the
 * given app manager through their constructors.
 */
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.BaseResources
{
    public static class BaseResourceHandler
    {
        /// <summary>
        /// ClientInfo is set only on a created instance. A null result therefore means either the
        /// name is unknown, or the resource is cloud-only and cloud is false.
        /// </summary>
        public static Resource InstantiateBaseResource(string resource, ClientInfo clientInfo, AppManagerBase appManager, bool cloud)
        {
            Resource instantiatedresource = null;
            switch (resource)
            {
                case "Weltador.Cloud.BaseResources.AuthenticationDummy":
                    instantiatedresource = new AuthenticationDummy();
                    break;

                case "Weltador.Cloud.BaseResources.UplinkAuthenticatorToken":
                    instantiatedresource = new UplinkAuthenticatorToken();
                    break;
                case "Weltador.Cloud.BaseResources.UplinkAuthenticator":
                    // This resource is cloud-only. Outside the cloud the result is null, just as
                    // for an unknown name.
                    instantiatedresource = cloud ? new UplinkAuthenticator() : null;
                    break;
                case "Weltador.Cloud.BaseResources.AuthenticatorTokenDummy":
                    instantiatedresource = cloud ? new AuthenticatorTokenDummy() : null;
                    break;
                case "Weltador.Cloud.BaseResources.CustomerResource":
                    instantiatedresource = new CustomerResource();
                    break;
                // The plain and the Extended name both create the same CustomerResource class.
                case "Weltador.Cloud.BaseResources.Extended.CustomerResource":
                    instantiatedresource = new CustomerResource();
                    break;
                case "Weltador.Cloud.BaseResources.SystemCertificate":
                    instantiatedresource = new SystemCertificate();
                    break;
                case "Weltador.Cloud.BaseResources.CacheItem":
                    instantiatedresource = new CacheItem();
                    break;
                case "Weltador.Cloud.BaseResources.UserResource":
                    instantiatedresource = new UserResource();
                    break;
                case "Weltador.Cloud.BaseResources.PersonResource":
                    instantiatedresource = new PersonResource();
                    break;
                // The app version, app configuration and localization resources are likewise
                // cloud-only.
                case "Weltador.Cloud.BaseResources.AppVersion":
                    instantiatedresource = cloud ? new AppVersion() : null;
                    break;
                case "Weltador.Cloud.BaseResources.AppConfiguration":
                    instantiatedresource = cloud ? new AppConfiguration() : null;
                    break;
                case "Weltador.Cloud.BaseResources.AppResourceLocalization":
                    instantiatedresource = cloud ? new AppResourceLocalization() : null;
                    break;
                case "Weltador.Cloud.BaseResources.PushNotification":
                    // These four take the app manager passed in, while the other cases construct
                    // their resource with no arguments.
                    instantiatedresource = new PushNotification(appManager);
                    break;
                case "Weltador.Cloud.BaseResources.PushRegistry":
                    instantiatedresource = new PushRegistry(appManager);
                    break;
                case "Weltador.Cloud.BaseResources.MetaDataDeployment":
                    instantiatedresource = new MetaDataDeployment(appManager);
                    break;
                case "Weltador.Cloud.BaseResources.MetaDataValidator":
                    instantiatedresource = new MetaDataValidator(appManager);
                    break;                
                case "Weltador.Cloud.BaseResources.AppActivation":
                    instantiatedresource = new AppActivation(appManager);
                    break;
            }
            if(instantiatedresource != null)
                instantiatedresource.ClientInfo = clientInfo;
            return instantiatedresource;
        }
    }
}
