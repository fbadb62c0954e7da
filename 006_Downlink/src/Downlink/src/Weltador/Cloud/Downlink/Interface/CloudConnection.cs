using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Weltador.Cloud.ObjectModel.Exceptions;
using System.Reflection;

namespace Weltador.Cloud.Downlink.Interface
{   
    /// <summary>
    /// Base class of CloudConnection if something goes wrong.
    /// This implementations returns a String describing the problem.
    /// </summary>
    public class CloudConnectionException : Exception
    {
        public CloudConnectionException(String message) : base(message) { }
    }

	/// <summary>
	/// This class contains the endpoint URL to the server instance being used.
	/// This class will create a communication channel dependant on the URL and address.
	/// Other information passed along is the URI (or resource path) which is combined
	/// with the base URL to form a unique URL for the HTTP endpoint, and the content to 
	/// pass in the Body of the request.
	/// </summary>
	public class CloudConnection
	{
        /// <summary>
        /// Server resource names appended after RESOURCE_BASE_PATH. They are fixed strings and are
        /// not derived from the local classes' type names.
        /// </summary>
        private const string CUSTOMER_RESOURCE = "Weltador.Cloud.BaseResources.CustomerResource";
        private const string SYSTEM_CERTIFICATE = "Weltador.Cloud.BaseResources.SystemCertificate";
        private const string AUTHENTICATION_DUMMY = "Weltador.Cloud.BaseResources.AuthenticationDummy";
        private const string UPLINK_AUTHENTICATOR_TOKEN = "Weltador.Cloud.BaseResources.UplinkAuthenticatorToken";
		private const string AUTHENTICATOR_TOKEN_DUMMY = "Weltador.Cloud.BaseResources.AuthenticatorTokenDummy";
		/// <summary>
		/// Both base paths end in "/" so a resource name can be appended directly, giving host +
		/// "/Downlink.svc/resource/" + name.
		/// </summary>
		private const string RESOURCE_BASE_PATH = "/Downlink.svc/resource/";
		private const string BINARY_RESOURCE_BASE_PATH = "/Downlink.svc/binaryresource/";
		private const string PARAM_PAGESIZE = "pageSize";
		private const string PARAM_PAGE = "page";
		private const string BASE_CLOUD_HOST_URL = "https://cloud.service.example:8080"; 
        
		private string systemID;
		private string user;
		private string password;
		private string authenticationToken;
		private string sessionID;
		private ClientInfo clientInfo;
		private string baseUrl = "";
		private string binaryBaseUrl = "";
		/// <summary>
		/// On by default, so a SESSION_NOT_FOUND error triggers Connect and one more attempt of the
		/// same request.
		/// </summary>
		private Boolean automaticReAuthenticate = true;
		private bool devScaffoldConnection;
		private string authenticatorToken;
		private const string ITAS_USER = "ITAS";
		private const string UPLINK_USER = "ITAS";
		private const string UPLINK = "UPLINK";
		
		/// <summary>
		/// Should the connection try to automatically reauthorize
		/// if it is possible to identify that the session has expired.
		/// </summary>
		private Boolean AutomaticReAuthorize {
			get { return automaticReAuthenticate; }
			set { automaticReAuthenticate = value; }
		}
		
		/// <summary>
		/// Tells if the connection has an active session with the cloud.
		/// If true the connection has an HTTP sessionID to use in any communication.
		/// False means it couldn't connect.
		/// </summary>
		public bool Connected => !String.IsNullOrEmpty(sessionID) ||
			!String.IsNullOrEmpty(authenticatorToken);


		/// <summary>
		/// Gets a valid session ID if Connected equals true.
		/// Otherwise return null.
		/// </summary>
		/// <value>
		/// The session ID as a String, or null;
		/// </value>
		public String SessionID => sessionID;

		private bool DevScaffoldConnection => devScaffoldConnection;

		/// <summary>
		/// Creates a new Connection object bond to a FResource web service endpoint. 
		/// The endpoint is given as an URL such as " http://localhost:49375/".
		/// </summary>
		/// <param name="clientInfo">Contains information about the calling client, to be recorded in user logs etc.</param>
		public CloudConnection(ClientInfo clientInfo) : this(clientInfo, "http://localhost:48080")
		{
		}
		
		/// <summary>
		/// Creates a new Connection object bond to a FResource web service endpoint. 
		/// </summary>
		/// <param name="clientInfo">Contains information about the calling client, to be recorded in user logs etc.</param>
		/// <param name="devScaffoldURL">host:port</param>
		public CloudConnection(ClientInfo clientInfo, String devScaffoldURL)
		{
			// Dev scaffold mode: Connect returns at once, and requests skip the Connected check
			// and send no Authorization header. The URL must be host:port with no trailing "/", or
			// the path will contain "//".
			this.clientInfo = clientInfo;
			baseUrl = devScaffoldURL + RESOURCE_BASE_PATH;
			binaryBaseUrl = devScaffoldURL + BINARY_RESOURCE_BASE_PATH;
			this.devScaffoldConnection = true;
		}
		
		/// <summary>
		/// Creates a new Connection object bond to a FResource web service endpoint. 
		/// The endpoint is given as an URL such as " http://localhost:49375/".
		/// </summary>
		/// <param name="clientInfo">Contains information about the calling client, to be recorded in user logs etc.</param>
		/// <param name="systemID">The systemID to connect.</param>
		/// <param name="user">The username</param>
		/// <param name="password">The clear text password.</param>
		public CloudConnection(ClientInfo clientInfo, String systemID, String user, String password)
		{
			this.systemID = systemID;
			this.user = user;
			this.password = password;
			// Without an explicit host, both the JSON and binary endpoints point at
			// BASE_CLOUD_HOST_URL.
			baseUrl = BASE_CLOUD_HOST_URL + RESOURCE_BASE_PATH;
			binaryBaseUrl = BASE_CLOUD_HOST_URL + BINARY_RESOURCE_BASE_PATH;
			this.clientInfo = clientInfo;
		}

		/// <summary>
		/// Creates a new Connection object bond to a FResource web service endpoint. 
		/// The endpoint is given as an URL such as " http://localhost:49375/".
		/// </summary>
		/// <param name="clientInfo">Contains information about the calling client, to be recorded in user logs etc.</param>
		/// <param name="systemID">The systemID to connect.</param>
		/// <param name="user">The username</param>
		/// <param name="password">The clear text password.</param>
		/// <param name="hostURL">The cloud HOST URL.</param>
		public CloudConnection(ClientInfo clientInfo, String systemID, String user, String password, String hostURL) : this(clientInfo, systemID, user, password)
		{
			// The chained constructor has already set the default host; these lines override both
			// endpoints. hostURL must not end in "/".
			baseUrl = hostURL + RESOURCE_BASE_PATH;
			binaryBaseUrl = hostURL + BINARY_RESOURCE_BASE_PATH;
		}

		/// <summary>
		/// Create an Uplink CloudConnection.
		/// </summary>
		/// <param name="systemID">The system id for the customer to connect to.</param>
		/// <param name="hostURL">The cloud HOST URL.</param>
		/// <param name="authenticatorToken">The authenticator token to use.</param>
		public CloudConnection(string systemID, String hostURL, string authenticatorToken)
			: this(new ClientInfo() {ApplicationId = UPLINK}, systemID, UPLINK, UPLINK, hostURL) 
		{
			// User and password are both UPLINK, not ITAS_USER. Requests can run without Connect
			// because ApplicationId UPLINK bypasses the Connected check, and the stored
			// authenticatorToken is sent as systemID^token.
			this.authenticatorToken = authenticatorToken;
		}

		/// <summary>
		/// Set up a session with the server. First it gets a public certificate
		/// then it encodes the password to create the authorization string necessary
		/// for a session.
		/// After the session is created another URL is needed to start the session 
		/// authorization. This is done by creating a new string based on the SessionID.
		/// After the postcall is done and the encoded string is passed along to the
		/// server as an HTTP header.
		/// The server responds with a new HTTP header containing the SessionID.
		/// </summary>
		public void Connect()
		{
			if (devScaffoldConnection)
			{
				return;
			}
			// Clears the old session first. Until a new one arrives, Connected depends only on
			// authenticatorToken.
			sessionID = null;
            X509Certificate2 certificate = null;
			// The ITAS path decrypts a host-issued token with the local certificate's private key.
			// No session is created, so later requests use the authenticator-token header.
			if (ITAS_USER.Equals(user))
			{
				X509Certificate2 itasCert = EncryptionUtils.GetITASCertificate();
				if (itasCert == null)
				{
					throw new InvalidOperationException(Properties.Resources.ERROR_ITAS_CERTIFICATE);
				}
				// A container name exists only for a CSP-backed private key; otherwise this is
				// null.
				string pkContainer = (itasCert.PrivateKey as ICspAsymmetricAlgorithm)?.CspKeyContainerInfo.KeyContainerName;
				// This fails only when there is neither a container name nor a private key. With a
				// key but no container, decryption below uses the key directly.
				if (string.IsNullOrEmpty(pkContainer) && !itasCert.HasPrivateKey) // Mono names no container for a store certificate's key
				{
					throw new InvalidOperationException(Properties.Resources.ERROR_ITAS_CERTIFICATE);
				}
				UplinkAuthenticatorToken token = GetUplinkAuthenticatorToken();
				if (token == null || token.AuthenticationToken == null)
				{
					throw new InvalidOperationException(Properties.Resources.ERROR_NO_AUTHENTICATOR_TOKEN);
				}
				// Decrypts with OAEP padding (the true argument). The plain bytes are
				// Base64-encoded and later sent as "authenticator-token:" + systemID + "^" +
				// base64.
				byte[] authenticatorPlain = string.IsNullOrEmpty(pkContainer) ? ((RSACryptoServiceProvider)itasCert.PrivateKey).Decrypt(token.AuthenticationToken, true) : EncryptionUtils.Asymetric.Decrypt(pkContainer, token.AuthenticationToken);
				string authenticatorString = Convert.ToBase64String(authenticatorPlain);
				authenticatorToken = authenticatorString;
				// Sends the new authenticator token to the host once, so a rejected token surfaces
				// here as an exception rather than on a later request.
				AuthenticatorTokenDummy dummy = GetAuthenticatorTokenDummy();
			}
			else
			{
				// The encrypted token is cached. Reconnects after SESSION_NOT_FOUND only ask for a
				// new session and skip the certificate fetch and encryption.
				if (String.IsNullOrEmpty (authenticationToken))
				{
                    certificate = GetSystemCertificate (systemID);
					if (certificate == null)
						throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.InvalidCertificate, Properties.Resources.ERROR_ITAS_CERTIFICATE);
					authenticationToken = CreateAuthenticationToken (certificate, systemID, user, password);
				}
				sessionID = QueryAuthenticationAndGetSession (authenticationToken);
			}
		}
		

        /// <summary>
        /// Get the public encryption certificate for the correct environment.
        /// This is a public certificate.
        /// </summary>
        /// <returns>The certificate, or null if none was returned.</returns>
        private X509Certificate2 GetSystemCertificate(string systemID)
        {
            // Exactly one result with a certificate is required. Zero or several results return
            // null (the caller throws), and one result without a certificate throws here.
            CallRequest request = new CallRequest(baseUrl, SYSTEM_CERTIFICATE);
            request.Method = "POST";
            request.Parameters.Add("pageSize", "1");
            request.Parameters.Add("page", "0");
            SystemCertificate systemCertificateResource = new SystemCertificate{SystemID = systemID};
			
            List<SystemCertificate> listOfCertificates = request.ExecuteCloudRequest(systemCertificateResource);
           
            if (listOfCertificates != null && listOfCertificates.Count == 1)
            {
                if (listOfCertificates[0].Certificate != null)
                {
                    systemCertificateResource = listOfCertificates[0];
                    return new X509Certificate2(listOfCertificates[0].Certificate);
                }
                else
                    throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.InvalidCertificate, Properties.Resources.ERROR_ITAS_CERTIFICATE);
            }
            return null;
        }

		/// <summary>
		/// Creates an encrypted HTTP header for a user of the Cloud.
		/// </summary>
		/// <param name="certificate">The public certificate used to encrypt the password.</param>
		/// <param name="systemID">The system (customer) being connected to.</param>
		/// <param name="username">The username used to establish the session.</param>
		/// <param name="password">The password associated with the username.</param>
		/// <returns>An authentication token to be used in a HTTP header.</returns>
        private string CreateAuthenticationToken(X509Certificate2 certificate, String systemID, String username,
			 	 			 	 				 String password)
		{

			// The password is UTF-8 encoded, RSA-encrypted with OAEP using the certificate's
			// public key, and Base64-encoded. The token is "systemID^user^<base64>", using the
			// same "^" as TokenSeparator.
			String plainText = password;
			byte[] utf8 = Encoding.UTF8.GetBytes(plainText);
			String encryptedToken = Convert.ToBase64String(
				((RSACryptoServiceProvider)certificate.PublicKey.Key).Encrypt(utf8, true));
			encryptedToken = systemID + "^" + username + "^" + encryptedToken;
			return encryptedToken;
		}

		/// <summary>
		/// Sends the authentication token to the cloud and reads the session ID
		/// from the authorization header of the response.
		/// </summary>
		/// <param name="authenticationToken">The authentication token</param>
		/// <returns>A String containing the HTTP SessionID, or null if the call did not succeed</returns>
        private string QueryAuthenticationAndGetSession(String authenticationToken)
		{
		    CallRequest requestAuthentication = new CallRequest(baseUrl, AUTHENTICATION_DUMMY)
		        {
		            Method = "POST",
		            Parameters = {{PARAM_PAGESIZE, "10"}, {PARAM_PAGE, "0"}}
		        };
            requestAuthentication.SetAuthorization(AuthenticationType.Authentication, authenticationToken);
		    requestAuthentication.ClientInfo = clientInfo;

		    // Posts with no body and ContentLength 0. An error status raises a WebException that
		    // TransformException converts.
		    HttpWebResponse httpWebResponse = requestAuthentication.ExecuteRequest(null);
			if (httpWebResponse.StatusCode != HttpStatusCode.OK)
				return null;

			// The session ID comes back in the same header name that requests use for
			// authorization.
			string returnedsessionID = httpWebResponse.Headers[WELTADORCloudHttpHeaderFields.AuthorizationHeader];
			httpWebResponse.Close();

			if (String.IsNullOrEmpty(returnedsessionID))
				throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.ERROR_UPLINK_AUTHENTICATION, "Didn't receive a Session ID from the cloud");

			return returnedsessionID;
		}

		/// <summary>
		/// Extracts the access authentication token question.
		/// The token will be encrypted by the cloud host using a certificate of the customer.
		/// The ITAS private keystore will be able to decrypt the authorization token.
		/// </summary>
		/// <returns>The token, or null if none was returned.</returns>
		private UplinkAuthenticatorToken GetUplinkAuthenticatorToken()
		{
			// This request carries no authorization, ClientInfo or paging parameters. Only the
			// customer short name is sent.
			CallRequest call = new CallRequest(baseUrl, UPLINK_AUTHENTICATOR_TOKEN) { Method = "POST" };
			List<UplinkAuthenticatorToken> list = call.ExecuteCloudRequest (new UplinkAuthenticatorToken () { CustomerShortName = systemID });
			if (list != null && list.Count == 1)
			{
				return list[0];
			}
			return null;
		}

		/// <summary>
		/// Extracts the authenticator token data question and throw away.
		/// The return value is unknown here.
		/// </summary>
		/// <returns>The returned resource, or null if there was not exactly one.</returns>
		private AuthenticatorTokenDummy GetAuthenticatorTokenDummy()
		{
			CallRequest call = new CallRequest(baseUrl, AUTHENTICATOR_TOKEN_DUMMY) { Method = "POST" };
			// The header value becomes "authenticator-token:" + systemID + "^" + token.
			call.SetAuthorization(AuthenticationType.AuthenticatorToken, systemID + "^" + authenticatorToken);
			call.ClientInfo = clientInfo;
			List<AuthenticatorTokenDummy> list = call.ExecuteCloudRequest(new AuthenticatorTokenDummy());
			if (list != null && list.Count == 1)
			{
				return list[0];
			}
			return null;
		}

		/// <summary>
		/// Only a property typed exactly as List&lt;T&gt; matches; IList&lt;T&gt;, arrays and List
		/// subclasses return null.
		/// </summary>
		private Type GetListGenericType (PropertyInfo pi)
		{
			Type type = pi.PropertyType;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				return type.GetGenericArguments () [0];
			} 
			return null;
		}

		private Boolean IsResourceList (PropertyInfo pi)
		{
			Type listType = GetListGenericType (pi);
			if (listType == null) {
				return false;
			}
			return IsResource(listType);
		}

		/// <summary>
		/// Walks up the base types, so any class deriving from Resource at any depth counts.
		/// </summary>
		private Boolean IsResource (Type toCheck)
		{
			Type resourceType = typeof(Resource);
			for (; toCheck != typeof(object) && toCheck != null; toCheck = toCheck.BaseType) {
				if (toCheck == resourceType) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Conversion rules: DateTime.MinValue and int.MinValue become "". DateTime and double use
		/// invariant culture, byte[] becomes Base64, strings are URL-encoded unless debugOutput is
		/// set, and anything else uses ToString().
		/// </summary>
		private static String ConvertToUrlParameterValue(object value, Boolean debugOutput)
		{
			if (value == null)
			{
				return null;
			}
			
			Type type = value.GetType();
			
			if (type == typeof(DateTime))
			{
				DateTime d = (DateTime)value;
				
				if (d == DateTime.MinValue)
				{
					return "";
				}
				
				return d.ToString(CultureInfo.InvariantCulture);
			}

			if (type == typeof(double))
			{
				return ((double) value).ToString(CultureInfo.InvariantCulture);
			}

			if (type == typeof(int))
			{
				int intValue = (int) value;
				return intValue == int.MinValue ? "" : intValue.ToString(CultureInfo.InvariantCulture);
			}
			
			if (type == typeof(byte[]))
			{
				return Convert.ToBase64String(value as byte[]);
			}
			
			if (type == typeof(String))
			{
				// Only URL encode before putting it in the URL.
				return debugOutput ? value as String : System.Web.HttpUtility.UrlEncode(value as String);
			}

			return value.ToString();
		}

		/// <summary>
		/// The Connected check is skipped for dev scaffold and for ApplicationId UPLINK or ITAS. A
		/// session ID takes precedence over the authenticator token. On SESSION_NOT_FOUND with
		/// re-authentication on, Connect runs and the call is repeated with the same arguments.
		/// </summary>
		private List<T> ExecuteRequest<T>(String resourcePath, T resource, String method, int pageSize = 0, int page = 0) where T : Resource
		{
			//This is a hack equal to removing the CloudConnection in the old version of atlantic that connect to the backend.
			if (!Connected && !devScaffoldConnection && !UPLINK.Equals(clientInfo.ApplicationId) && !ITAS_USER.Equals(clientInfo.ApplicationId))
			{
				throw new CloudConnectionException("CloudConnection not connected.");
			}

			try
			{
				CallRequest callRequest = new CallRequest(baseUrl, resourcePath);
				// pageSize 0 asks for all results, and page 0 is the first page.
				callRequest.Parameters.Add(PARAM_PAGESIZE, pageSize.ToString(CultureInfo.InvariantCulture));
				callRequest.Parameters.Add(PARAM_PAGE, page.ToString(CultureInfo.InvariantCulture));
				callRequest.Method = method;
				callRequest.ClientInfo = clientInfo;

				if (!String.IsNullOrEmpty(sessionID))
				{
					callRequest.SetAuthorization(AuthenticationType.Session, sessionID);
				}
				else if (!String.IsNullOrEmpty(authenticatorToken))
				{
					callRequest.SetAuthorization(AuthenticationType.AuthenticatorToken, systemID + "^" + authenticatorToken);
				}
				return callRequest.ExecuteCloudRequest(resource);
			}
			catch (CloudAuthorizationException x)
			{
				if (x.ErrorID == CloudAuthorizationException.ErrorType.SESSION_NOT_FOUND && automaticReAuthenticate == true)
				{
					Connect ();
					return ExecuteRequest(resourcePath, resource, method, pageSize, page);
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Get a collection of resources.
		/// </summary>
		/// <param name="resource">The resource to retrieve</param>
		/// <param name="pageSize">Pagesize of the result or 0 for all.</param>
		/// <param name="page">The resource page to retrive 0 for first page.</param>
		/// <returns>A collection of resources</returns>
		public List<T> Get<T>(T resource, int pageSize = 0, int page = 0) where T : Resource
		{
			// The path is T's full type name, so the client type's namespace and name must match
			// what the server expects.
			return ExecuteRequest(typeof(T).FullName, resource, "POST", pageSize, page);
		}

		/// <summary>
		/// Get a single report.
		/// Warning: this operation may take several minutes. It depends on the 
		/// size of the report and how much time is needed to process it in the
		/// backend.
		/// </summary>
		/// <param name="resource">The resource whose fields are sent as query parameters.</param>
		/// <returns>The response stream with the binary content.</returns>
		public Stream BinaryGet<T>(T resource) where T : Resource
		{
			String resourceUrl = binaryBaseUrl;
			String resourcePath;
			resourcePath = typeof(T).FullName;
			// The same connection rule as ExecuteRequest, checked before any request is built.
			if (!Connected && !devScaffoldConnection && !UPLINK.Equals(clientInfo.ApplicationId) && !ITAS_USER.Equals(clientInfo.ApplicationId))
			{
				throw new CloudConnectionException("CloudConnection not connected.");
			}
			
			try
			{
				CallRequest callRequest = new CallRequest(resourceUrl, resourcePath);
				callRequest.Method = "GET";
                    callRequest.ClientInfo = clientInfo;
				
				if (!String.IsNullOrEmpty(sessionID))
				{
					callRequest.SetAuthorization(AuthenticationType.Session, sessionID);
				}
				else if (!String.IsNullOrEmpty(authenticatorToken))
				{
					callRequest.SetAuthorization(AuthenticationType.AuthenticatorToken, systemID + "^" + authenticatorToken);
				}

				FieldAttribute[] attributes;
				// Only public instance properties with FieldAttribute become query parameters.
				// List-of-Resource properties and null values are skipped, and the property name,
				// not any attribute name, is used as the key.
				foreach (var field in resource.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					attributes = (FieldAttribute[])field.GetCustomAttributes (typeof(FieldAttribute), true);
					if (attributes.Length == 0) {
						continue;
					}

					if (!IsResourceList(field)) 
					{
						object value = field.GetValue(resource, null);
						if (value != null) 
						{
							callRequest.Parameters.Add(field.Name, ConvertToUrlParameterValue(value, false));
						}
					}
				}

				return callRequest.ExecuteCloudBinaryRequest(resource);
			}
			catch (CloudAuthorizationException x)
			{
				if (x.ErrorID == CloudAuthorizationException.ErrorType.SESSION_NOT_FOUND && automaticReAuthenticate == true)
				{
					Connect ();
					// After reconnecting, the whole request is rebuilt, including its query
					// parameters.
					return BinaryGet(resource);
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Get a single resource.
		/// </summary>
		/// <param name="resource">A resource to retrieve</param>
		/// <returns>The resource</returns>
		public T GetOne<T>(T resource) where T : Resource
		{
			List<T> r = ExecuteRequest(typeof(T).FullName, resource, "POST", 1, 0);
			// GetOne asks for one item on page 0 and returns null when the list is null or empty.
			return r != null && r.Count > 0 ? r[0] : null;
		}

		/// <summary>
		/// Updates a collection of resources.
		/// </summary>
		/// <param name="resource">The resource to update.</param>
		/// <returns>The updated resources.</returns>
		public List<T> Put<T>(T resource) where T : Resource
		{
			// No paging is passed, so pageSize and page are both sent as 0.
			return ExecuteRequest(typeof(T).FullName, resource, "PUT");
		}

		/// <summary>
		/// Update a single resource 
		/// </summary>
		/// <param name="resource">The resource to update.</param>
		/// <returns>The updated resource, or null.</returns>
		public T PutOne<T>(T resource) where T : Resource
		{
			List<T> r = ExecuteRequest(typeof(T).FullName, resource, "PUT");
			return r != null && r.Count > 0 ? r[0] : null;
		}

		/// <summary>
		/// Delete a collection of resources.
		/// </summary>
		/// <param name="resource">The resource to delete.</param>
		/// <returns>The deleted resources.</returns>
		public List<T> Delete<T>(T resource) where T : Resource
		{
			return ExecuteRequest(typeof(T).FullName, resource, "DELETE");
		}

		/// <summary>
		/// Delete a single resource
		/// </summary>
		/// <param name="resource">The resource to delete.</param>
		/// <returns>The deleted resource, or null.</returns>
		public T DeleteOne<T>(T resource) where T : Resource
		{
			List<T> r = ExecuteRequest(typeof(T).FullName, resource, "DELETE");
			return r != null && r.Count > 0 ? r[0] : null;
		}
	}

    /// <summary>
    /// A set of constants that specify a protocol to exchange values with the cloud as HTTP headers.
    /// </summary>
    public static class WELTADORCloudHttpHeaderFields
    {
		public const string AuthorizationHeader = "X-WELTADORCloud-Authorization";
        /// <summary>
        /// These prefixes are the same literals that CallRequest.SetAuthorization puts in front of
        /// the header value.
        /// </summary>
        public const string Authenticate = "authenticate:";
        public const string Session = "session:";
		public const string AuthenticatorToken = "authenticator-token:";

        public const string AppInfoHeader = "X-WELTADORCloud-App";
        public const string ClientAppVendorHeader = "X-WELTADORCloud-Vendor";
        public const string LocaleHeader = "X-WELTADORCloud-Locale";

		public const string CloudAuthorizationErrorHeader = "X-WELTADORCloud-AuthorizationError";
        public const string AppErrorHeader = "X-WELTADORCloud-AppError";
		public const string CloudResourceErrorHeader = "X-WELTADORCloud-ResourceError";
		public const string CloudResourceMessageIdHeader = "X-WELTADORCloud-MessageId";
        public const string CloudErrorHeader = "X-WELTADORCloud-CloudError";

        public const string AppProtocolHeader = "X-WELTADORCloud-AppProtocol";

		/// <summary>
		/// "^" separates both the ClientInfo header fields and the parts of the authentication
		/// tokens.
		/// </summary>
		public const string TokenSeparator = "^";
        public static string[] TokenSplitter
        {
            get
            {
                // Builds a new array on each call, so a caller changing it cannot affect other
                // callers.
                return new[] { TokenSeparator };
            }
        }

	}

}
