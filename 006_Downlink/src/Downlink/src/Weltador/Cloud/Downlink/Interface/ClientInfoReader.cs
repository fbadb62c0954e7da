using System;
using System.ServiceModel.Web;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.Downlink.Interface
{
    ///<summary>
    /// Parses the incoming request for WELTADOR Cloud-related header field. Oriented towards RESTService.aspx, but can be used in other contexts
    ///</summary>
    public static class ClientInfoReader
    {
        /// <summary>
        /// Create a ClientInfo from the headers in the request currently being serviced.
        /// </summary>
        public static ClientInfo GetClientInfoFromCurrentRequest()
        {
            // WebOperationContext.Current is only set while a WCF web operation is being serviced,
            // so call this only from within a request.
            var context = WebOperationContext.Current;
            var result = new ClientInfo();

            var locale = context.IncomingRequest.Headers[WELTADORCloudHttpHeaderFields.LocaleHeader];
            if (!String.IsNullOrEmpty(locale))
            {
                // Drops the header name in case a client repeated it inside the value, then trims
                // the whitespace around it.
                locale = locale.Replace("X-WELTADORCloud-Locale:", "");
                locale = locale.Trim();
                result.Locale = locale;
            }

            //Vendor string is passed when AppDesigner invokes the Cloud
            String vendor = context.IncomingRequest.Headers[WELTADORCloudHttpHeaderFields.ClientAppVendorHeader];
            if (vendor != null && vendor.Length > 0)
                result.ClientAppVendor = vendor;

            String appProtocol = context.IncomingRequest.Headers[WELTADORCloudHttpHeaderFields.AppProtocolHeader];
            if (!String.IsNullOrEmpty(appProtocol))
                result.ProtocolVersion = appProtocol;

            //APP id and version are not always sent
            var appId = context.IncomingRequest.Headers[WELTADORCloudHttpHeaderFields.AppInfoHeader];
            // Without the app header, only locale, vendor and protocol version are filled.
            if (string.IsNullOrEmpty(appId))
            {
                return result;
            }

            appId = appId.Replace("X-WELTADORCloud-App:", "");
            appId = appId.Trim();
            // Tokens are in the order AppName^ApplicationId^OS^OSversion^AppVersion, matching
            // CallRequest.HeaderValue. Missing or empty tokens leave the property unset, and extra
            // tokens are ignored.
            string[] tokens = appId.Split(WELTADORCloudHttpHeaderFields.TokenSplitter, StringSplitOptions.None);
            if (tokens.Length >= 1 && !string.IsNullOrEmpty(tokens[0]))
                result.AppName = tokens[0];
            if (tokens.Length >= 2 && !string.IsNullOrEmpty(tokens[1]))
                result.ApplicationId = tokens[1];
            if (tokens.Length >= 3 && !string.IsNullOrEmpty(tokens[2]))
                result.OS = tokens[2];
            if (tokens.Length >= 4 && !string.IsNullOrEmpty(tokens[3]))
                result.OSversion = tokens[3];
            if (tokens.Length >= 5 && !string.IsNullOrEmpty(tokens[4]))
            {
                // Client version is usually written as #.#.#.# <client description>, only need the client version number
                string appVersion = tokens[4];
                int separator = appVersion.IndexOf(' ');
                result.AppVersion = appVersion.Substring(0, separator > 0 ? separator : appVersion.Length);
            }

            return result;
        }
    }
}
