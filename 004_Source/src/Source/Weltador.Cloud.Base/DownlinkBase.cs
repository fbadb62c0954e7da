namespace Weltador.Cloud.Base
{
    using Properties;
    using System;
    using System.Text;
    using Weltador.Cloud.ObjectModel;
    using Weltador.Cloud.Downlink.Interface;
    using Weltador.Cloud.ObjectModel.Exceptions;
    using System.ServiceModel.Web;

    /// <summary>
    /// Base class for all Downlink Services.
    /// </summary>
    public abstract class DownlinkBase : CloudServiceBase
    {
        #region Fields

        /// <summary>
        /// This is set only while authenticating. It stays null for exempted resources and for
        /// authenticator-token calls, and that value reaches resources through Username.
        /// </summary>
        private string mUsername;

        #endregion

        #region Properties

        /// <summary>
        /// True if this is a Cloud service, false for Downlink.
        /// </summary>
        protected abstract bool IsCloud { get; }

        /// <summary>
        /// The (static) instance of the subclass of CloudInstanceBase in use by this service.
        /// </summary>
        protected abstract CloudInstanceBase Instance { get; }

        /// <summary>
        /// Gets the username of the client.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        protected override string Username
        {
            get
            {
                return mUsername;
            }
        }

        #endregion

        /// <summary>
        /// Constructs a Downlink service.
        /// </summary>
        protected DownlinkBase(Action<string> traceFunc, TransactionTrackerBase tracker)
            : base("en-US", traceFunc, tracker)
        {

        }

        /// <summary>
        /// Authenticates a resource call when an incoming request is found.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="factors">Number of authentication factors</param>
        /// <returns>
        /// A CloudInstance.
        /// </returns>
        /// <exception cref="System.Exception">Thrown if Authentication fails.</exception>
        protected override CloudInstanceBase Authenticate(string resource, out int factors)
        {
            // Exempted resources keep zero factors, and that zero is passed on when the resource
            // is instantiated.
            factors = 0;

            // If the resource is a non-secure resource, then there is nothing to do here.
            // Return the instance.
            if (BaseResourceName.IsExemptedResource(resource, IsCloud))
            {
                // Exempted resources never read the authorization header, so a missing or
                // malformed header does not fail them.
                OnExempted(resource);
            }
            else
            {
                // Log a debugging message, letting know that we've found a request.
                Trace("Trying to authenticate call.");

                // locate the authorization header.
                string authHeader = WebOperationContext.Current.IncomingRequest.Headers["X-WELTADORCloud-Authorization"];

                // make sure the authheader was found.
                if (string.IsNullOrEmpty(authHeader))
                {
                    throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.NoHeader, Resources.ERROR_INVALID_AUTHORIZATION_HEADER);
                }

                // check the authheader type. Appropirate the Base64String value.
                if (authHeader.StartsWith("authenticate:"))
                {
                    Trace("Found header is of type 'authenticate:', authenticating new session.");

                    // Replace drops every occurrence of "authenticate:", not only the prefix,
                    // before trimming.
                    string authHeaderValueEncoded = authHeader.Replace("authenticate:", string.Empty).Trim();

                    // A value without the first TokenSplitter entry is taken as Base64 of UTF-8
                    // text and decoded. Invalid Base64 throws FormatException, which the calling
                    // HTTP method turns into an error response.
                    if (authHeaderValueEncoded.IndexOf(WELTADORCloudHttpHeaderFields.TokenSplitter[0]) < 0)
                    {
                        byte[] data = Convert.FromBase64String(authHeaderValueEncoded);
                        authHeaderValueEncoded = Encoding.UTF8.GetString(data);
                    }

                    // split the username and password
                    string[] values = authHeaderValueEncoded.Split(WELTADORCloudHttpHeaderFields.TokenSplitter, StringSplitOptions.None);

                    // set default values
                    string systemId = null;
                    // Fields are positional: system id, username, password, auth code. Missing or
                    // empty ones keep these defaults.
                    mUsername = string.Empty;
                    string password = string.Empty;
                    // Device id and app name come from the request's client info, not from the
                    // header, with "UNKNOWN" when absent.
                    string deviceId = mClientInfo.ApplicationId ?? "UNKNOWN";
                    string appName = mClientInfo.AppName ?? "UNKNOWN";
                    string authCode = null;

                    // store the real values, if found.
                    if (values.Length > 0 && !string.IsNullOrEmpty(values[0]))
                    {
                        systemId = values[0];
                    }

                    if (values.Length > 1 && !string.IsNullOrEmpty(values[1]))
                    {
                        mUsername = values[1];
                    }

                    if (values.Length > 2 && !string.IsNullOrEmpty(values[2]))
                    {
                        password = values[2];
                    }

                    if (values.Length > 3 && !string.IsNullOrEmpty(values[3]))
                    {
                        authCode = values[3];
                    }

                    // mUsername is assigned before this call, so an override can read the username
                    // through Username even though it is not passed.
                    factors = Authenticate(systemId, password, deviceId, appName, authCode);
                }
                else if (authHeader.StartsWith("session:"))
                {
                    Trace("Found header of type 'session:', searching for session.");

                    // search for the session
                    string sessionId = authHeader.Replace("session:", string.Empty);

                    Trace(string.Format("Session ID:", sessionId));

                    // Here the username comes from the session lookup rather than from the header.
                    mUsername = AuthenticateSession(sessionId, out factors);
                }
                else if (authHeader.StartsWith("authenticator-token:"))
                {
                    // Missing parts stay empty strings here, whereas the authenticate: branch
                    // leaves a missing system id null.
                    string systemId = string.Empty;
                    string token = string.Empty;

                    // split the username and password
                    string[] values = authHeader.Replace("authenticator-token:", string.Empty).Split(WELTADORCloudHttpHeaderFields.TokenSplitter, StringSplitOptions.None);

                    // store the real values, if found.
                    if (values.Length > 0 && !string.IsNullOrEmpty(values[0]))
                    {
                        systemId = values[0];
                    }

                    if (values.Length > 1 && !string.IsNullOrEmpty(values[1]))
                    {
                        token = values[1];
                    }

                    // The resource is checked before AuthenticateToken runs, so a token is never
                    // validated for a resource that does not allow it.
                    if (!BaseResourceName.IsAuthenticatorTokenAuthenticationAllowed(resource))
                    {
                        throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.InvalidAuthenticationMethod, Resources.ERROR_INVALID_AUTHENTICATION_METHOD);
                    }

                    AuthenticateToken(systemId, token);
                    // Token authentication always counts as exactly one factor, and no username is
                    // set.
                    factors = 1;
                }
                else
                {
                    // the header was invalid, return a erorr.
                    throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.NoHeader, Resources.ERROR_INVALID_AUTHORIZATION_HEADER);
                }
            }

            // return the static instance.
            return Instance;
        }

        /// <summary>
        /// The method to be overriden to authenticate username-password combination.
        /// </summary>
        /// <param name="systemId">The system id.</param>
        /// <param name="authToken">The auth token.</param>
        /// <param name="deviceId">Client device id</param>
        /// <param name="appName">Client app name</param>
        /// <param name="authCode">Optional authentication code for reconnection to session.</param>
        /// <returns>Number of authentication factors used</returns>
        protected abstract int Authenticate(string systemId, string authToken, string deviceId, string appName, string authCode);

        /// <summary>
        /// The method to be overriden to authenticate session.
        /// </summary>
        protected abstract string AuthenticateSession(string sessionId, out int factors);

        /// <summary>
        /// The method to be overriden to authenticate authenticator token.
        /// </summary>
        protected abstract void AuthenticateToken(string systemId, string token);

        /// <summary>
        /// Called when a resource has no authentication requirement.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        protected virtual void OnExempted(string resource)
        {
            // This method may be overridden by a subclass
        }
    }
}
