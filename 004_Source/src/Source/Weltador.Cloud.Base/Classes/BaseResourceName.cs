using System;

namespace Weltador.Cloud.Base
{
    /// <summary>
    /// Contains common methods related to the names of Base Resources
    /// </summary>
    public static class BaseResourceName
    {
        /// <summary>
        /// Checks if the resource name is any of the Base Resources.
        /// Note that the Base Resources are grouped in classes Cloud and Downlink, but that does not mean
        /// that all Cloud  Base Resources are those with names beginning "Weltador.Cloud" and all Downlink Base
        /// Resources are those with names beginning "Weltador.Downlink".
        /// </summary>
        /// <param name="resource">Resource name</param>
        /// <returns>True if the resource is in the WELTADOR Cloud Base Resource names</returns>
        public static bool IsBaseResource(string resource)
        {
            // This is a case-insensitive prefix test with no separator required, so
            // "weltador.cloud.baseresourcesX" also counts. A null resource throws
            // NullReferenceException.
            return resource.StartsWith(BaseResourceNamespace, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks if authenticator token authentication is allowed for the resource.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <returns>True if authenticator token authentication is allowed for the resource.</returns>
        public static bool IsAuthenticatorTokenAuthenticationAllowed(string resource)
        {
            // Each suffix is prefixed with "." so only a whole last segment matches.
            // "Weltador.Cloud.BaseResources.UsageLog" passes;
            // "Weltador.Cloud.BaseResources.MyUsageLog" does not.
            return resource.StartsWith(BaseResourceNamespace, StringComparison.OrdinalIgnoreCase) &&
                (resource.EndsWith("." + AuthenticatorTokenDummyResource, StringComparison.OrdinalIgnoreCase) ||
                resource.EndsWith("." + AppVersionResource, StringComparison.OrdinalIgnoreCase) ||
                resource.EndsWith("." + PushNotificationResource, StringComparison.OrdinalIgnoreCase) ||
                resource.EndsWith("." + UsageLogResource, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Checks if the resource name is one of the Base Resources that require authentication.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="cloud">True if this check is called from the Cloud, false if from the Downlink.</param>
        /// <returns>True if the resource is one of the Base Resources that require authentication.</returns>
        public static bool IsAuthenticatedBaseResource(string resource, bool cloud)
        {
            // These suffixes carry no leading ".", so any name under the namespace that ends in,
            // for example, "PersonResource" matches. AuthenticatorTokenDummy needs authentication
            // only on the Cloud side.
            return resource.StartsWith(BaseResourceNamespace, StringComparison.OrdinalIgnoreCase) &&
                (resource.EndsWith(PersonResourceIdentifier, StringComparison.OrdinalIgnoreCase) ||
                resource.EndsWith(UserResourceIdentifier, StringComparison.OrdinalIgnoreCase) ||
                (cloud && resource.EndsWith(AuthenticatorTokenDummyResource, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Checks if the resource name is one of the Base Resources that do not require authentication.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="cloud">True if this check is called from the Cloud, false if from the Downlink.</param>
        /// <returns>True if the resource is one of the Base Resources that do not require authentication.</returns>
        public static bool IsExemptedResource(string resource, bool cloud)
        {
            // A string switch matches exactly and case-sensitively, unlike the other checks here,
            // which ignore case. Only the exact names listed below are exempt.
            switch (resource)
            {
                case CacheResource:
                    // Plain "Cache", without the namespace, is exempt on the Cloud side only. The
                    // Downlink authenticates it.
                    return cloud;
                case UplinkAuthenticatorTokenResource:
                case UplinkAuthenticatorResource:
                case CustomerResource:
                case ExtendedCustomerResource:
                case SystemCertificateResource:
                case CacheItemResource:
                case AppConfigurationResource:
                case AppResourceLocalization:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Base resource namespace.
        /// </summary>
        private const string BaseResourceNamespace = "Weltador.Cloud.BaseResources";
        /// <summary>
        /// These are full names. They serve as switch case labels, so they must stay compile-time
        /// constants.
        /// </summary>
        private const string UplinkAuthenticatorTokenResource = BaseResourceNamespace + ".UplinkAuthenticatorToken";
        private const string UplinkAuthenticatorResource = BaseResourceNamespace + ".UplinkAuthenticator";
        private const string CustomerResource = BaseResourceNamespace + ".CustomerResource";
        private const string ExtendedCustomerResource = BaseResourceNamespace + ".Extended.CustomerResource";
        private const string SystemCertificateResource = BaseResourceNamespace + ".SystemCertificate";
        private const string CacheItemResource = BaseResourceNamespace + ".CacheItem";
        private const string AppConfigurationResource = BaseResourceNamespace + ".AppConfiguration";
        private const string AppResourceLocalization = BaseResourceNamespace + ".AppResourceLocalization";
        /// <summary>
        /// These are bare names. They are matched whole in the switch or as name endings, never as
        /// full names.
        /// </summary>
        private const string CacheResource = "Cache";
        private const string PersonResourceIdentifier = "PersonResource";
        private const string UserResourceIdentifier = "UserResource";
        private const string AuthenticatorTokenDummyResource = "AuthenticatorTokenDummy";
        private const string AppVersionResource = "AppVersion";
        private const string PushNotificationResource = "PushNotification";
        private const string UsageLogResource = "UsageLog";
    }
}
