using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Runtime.Serialization.Json;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Newtonsoft.Json;

namespace Weltador.Cloud.Downlink.Interface
{
	/// <summary>
	/// The CallRequest class creates a callable object that can be used to call a 
	/// resource in the Fasade REST interface (FResource).
	/// The class has the information to create a HTTP call, and use code to create
	/// a HTTP request, set the appropriate HTTP headers, and call the remote owData
	/// interface.
	/// </summary>
	internal class CallRequest
	{
        /// <summary>
        /// Each value is its own bit so flags can be combined with | and tested with &amp;.
        /// ExecuteRequest passes only QueryParameters, while the cloud resource calls add the
        /// others.
        /// </summary>
        [Flags]
        enum RequestFlag
        {
            None = 0,
            QueryParameters = 1, // Append query parameters to url
            Locale = 2, // Add header X-WELTADORCloud-Locale with client locale
            Decompression = 4, // Indicate support for decompression, like GZip
            LongTimeout = 8, // Use longer timeout (e.g. for ReportResources that can take long)
            AppProtocol = 16 // Add header for application protocol version
        }
		#region instance variables...
		//---------------------------------------------------------------------
		// Instance variables.
		//---------------------------------------------------------------------

		/// <summary>
		/// The instance of the Call that we are building up. 
		/// </summary>
		private Call mCall;
		
		/// <summary>
		/// This is the base URL which is the default endpoint.
		/// </summary>
		private String mBaseUrl;
		
		/// <summary>
		/// This is the URI for the resource, which will be appended to the base URL
		/// to create the final URL for the HTTP call.
		/// </summary>
		private String mResourcePath;
		
		/// <summary>
		/// The HTTP method for this call. 
		/// E.g. "POST".
		/// </summary>
		private String mMethod;
		
		/// <summary>
		/// The HTTP Authorization header.
		/// </summary>
		private String mAuthorizationHeader;
		
		/// <summary>
		/// A list of HTTP parameters to be sent as query parameters in the HTTP call.
		/// For example, pageSize and page.
		/// </summary>
		private Dictionary<String, String> mParameters;

		/// <summary>
		/// Gets the list of query parameters for the remote interface call.
		/// An example would be:
		/// <code>
		/// 	call.Parameters.Add("pageSize", "10");
		/// 	call.Parameters.Add("page", "0");
		/// </code>
		/// which would generate the query string:
		/// <code>
		/// 	?pageSize=10&amp;page=0
		/// </code>
		/// on the URL.
		/// </summary>
		/// <value>
		/// A dictionary of String name/value pairs.
		/// </value>
		public Dictionary<String, String> Parameters
		{
			get { return mParameters; }
		}

		/// <summary>
		/// Sets the HTTP method for the request. 
		/// Valid values are "POST", "GET", "DELETE", "PUT".
		/// </summary>
		/// <value>
		/// The HTTP method to use for this request, e.g.
		/// <code>Method = "POST";</code>.
		/// </value>
		public String Method
		{
            set { mMethod = value; }
		}


		/// <summary>
		/// Gets the Call object. 
		/// This can be used to initialize a Call object.
		/// </summary>
		/// <value>
		/// The Call object to be used to create the outgoing request and associated body.
		/// </value>
		public Call Call
		{
			get { return mCall; }
		}


		/// <summary>
		/// Gets an URL string that can be used to POST, GET, PUT and DELETE
		/// resources. This URL string can also be used directly in a browser address
		/// bar to call the resource. In other words, by changing the URL to containt paramaters
		/// you can call resources over the Internet, using a browser.
		/// </summary>
		/// <value>
		/// The complete URL that is used to address a resource.
		/// </value>
		public String URL
		{
			get { return mBaseUrl + mResourcePath; }
		}

        /// <summary>
        /// Gets and sets the Client data that should be attached to the rest call.
        /// </summary>
        public ClientInfo ClientInfo { get; set; }
		#endregion
		#region constructors...
		//---------------------------------------------------------------------
		// Constructors
		//---------------------------------------------------------------------

		/// <summary>
		/// Creates a new instance of a CallRequest.
		/// Normally you would give the request an initial HTTP Method
		/// and an Authorization parameter.
		/// </summary>
		/// <param name="baseUrl">This is the part of the URL, which is the default endpoint.
		///		E.g. http://10.67.34.107:47382</param>
		/// <param name="resourcePath">This is the relative URI to be appended onto the base URL
		///		to form the call, e.g. /AuthenticationDummy</param>
		internal CallRequest(String baseUrl, String resourcePath)
		{
			mBaseUrl = baseUrl;
			mResourcePath = resourcePath;

			mCall = new Call();
			mParameters = new Dictionary<string, string>();
		}


		#endregion
		#region public methods...
		//---------------------------------------------------------------------
		// Public methods
		//---------------------------------------------------------------------

		/// <summary>
		/// Sets the HTTP Authorization header. 
		/// </summary>
		/// <param name="type">The authorization type, which decides the prefix of the header value.</param>
		/// <param name="value">The token or session ID to put in the header.</param>
		public void SetAuthorization(AuthenticationType type, String value)
		{
			if (type == AuthenticationType.Authentication)
			{
				mAuthorizationHeader = "authenticate:" + value;
			}
			else if (type == AuthenticationType.Session)
			{
				mAuthorizationHeader = "session:" + value;
			}
			else if (type == AuthenticationType.AuthenticatorToken)
			{
				mAuthorizationHeader = "authenticator-token:" + value;
			}
		}

		/// <summary>
		/// Calls the remote owData interface (Fasade and FResource), passing the serialized
		/// Call object to the HTTP Body in the call.
		/// The request also adds the HTTP headers that specify the method, URI and authorization.
		/// </summary>
		/// <returns>A filled HttpWebResponse with the content if the HTTP call is successful.
		/// </returns>
		public HttpWebResponse ExecuteRequest()
		{
		    // GET never carries a body. Every other method sends the serialized Call, even when
		    // its Parameters are empty. The comparison ignores case, so "get" also skips the body.
		    return (HttpWebResponse) GetWebRequest(String.Equals(mMethod, "GET", StringComparison.OrdinalIgnoreCase) ? null : mCall.ToByteArray(), RequestFlag.QueryParameters).GetResponse();
		}

	    /// <summary>
	    /// Builds the request and writes any body; the caller reads the response. Headers, Method
	    /// and ContentLength are all set before GetRequestStream, because HttpWebRequest rejects
	    /// those changes once the request stream is open.
	    /// </summary>
	    private HttpWebRequest GetWebRequest(byte[] body, RequestFlag flags)
	    {
	        // Base URL and path are concatenated with no separator. The base paths end in "/", so
	        // for example ".../Downlink.svc/resource/" +
	        // "Weltador.Cloud.BaseResources.SystemCertificate" gives one path.
	        UriBuilder uriBuilder = new UriBuilder(mBaseUrl + mResourcePath);
            if ((flags & RequestFlag.QueryParameters) != 0)
            {
                // Using the query string summously did work until there were parameters with the same name (sortby=...&sortby)
                var queryString = new StringBuilder();
                // Pairs are joined in dictionary order as key=value with "&", e.g.
                // pageSize=10&page=0. Values are appended exactly as stored.
                foreach (var param in mParameters)
                {
                    if (queryString.Length > 0) queryString.Append("&");
                    queryString.Append(param.Key);
                    queryString.Append("=");
                    queryString.Append(param.Value);
                }
                // Assigning Query replaces any query already present in the base URL. An empty
                // dictionary yields an empty query.
                uriBuilder.Query = queryString.ToString();
            }

	        var request = (HttpWebRequest)WebRequest.Create(uriBuilder.Uri);

	        if ((flags & RequestFlag.LongTimeout) != 0)
	        {
	            // Timeout is in milliseconds: 90 * 1000 = 90 seconds.
	            request.Timeout = 90*1000; // Long timeout, typically for ReportResource GET, which can return large chunks of data
	        }
            // Set header values
            if (!string.IsNullOrEmpty(mAuthorizationHeader))
				request.Headers.Add(WELTADORCloudHttpHeaderFields.AuthorizationHeader, mAuthorizationHeader);
	        // The app, locale and protocol headers all need ClientInfo. Without it, the Locale and
	        // AppProtocol flags have no effect.
	        if (ClientInfo != null)
	        {
		        // Five ClientInfo fields joined by "^", in the order ClientInfoReader splits them
		        // back apart.
		        request.Headers.Add(WELTADORCloudHttpHeaderFields.AppInfoHeader, HeaderValue(ClientInfo));
	            if ((flags & RequestFlag.Locale) != 0)
	            {
                    request.Headers.Add(WELTADORCloudHttpHeaderFields.LocaleHeader, ClientInfo.Locale);
		        }
                if ((flags & RequestFlag.AppProtocol) != 0)
                {
                    request.Headers.Add(WELTADORCloudHttpHeaderFields.AppProtocolHeader, ClientInfo.ProtocolVersion);
                }
	        }
	        if ((flags & RequestFlag.Decompression) != 0)
	        {
	            // Responses compressed with gzip or deflate are decompressed transparently before
	            // the caller reads the stream.
	            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
	        }

			// Set the HTTP method.
			if (String.IsNullOrEmpty(mMethod))
				throw new ArgumentException(
					"The HttpMethod property has been left empty. Specify a method");
			// The empty-method check runs after headers are set but before anything is sent, so a
			// missing method fails with ArgumentException and no network traffic.
			request.Method = mMethod;

			// Write body
			if (body != null && body.Length > 0)
			{
                // ContentLength must be set before GetRequestStream and must equal the bytes
                // written, or the write fails.
                request.ContentLength = body.Length;
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(body, 0, body.Length);
				}
			}
            else
            {
                // A POST with a null body, as in the authentication call, is sent with an explicit
                // zero length.
                request.ContentLength = 0;
            }
	        return request;
	    }

	    /// <summary>
	    /// Only 200 OK returns the stream. Another success status such as 204 is turned into a
	    /// WebException that carries the response. The caller owns the returned stream and must
	    /// dispose it.
	    /// </summary>
	    private static Stream GetResponseStream(HttpWebRequest request)
	    {
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
	        if (response.StatusCode == HttpStatusCode.OK)
			    return response.GetResponseStream();
            throw new WebException("StatusCode not OK", null, WebExceptionStatus.Success, response);
	    }

		/// <summary>
		/// Example: AppName "App", ApplicationId "42", OS "Win", OSversion "10", AppVersion "1.2"
		/// gives "App^42^Win^10^1.2". A null field appends nothing, leaving an empty token between
		/// separators.
		/// </summary>
		private static String HeaderValue(ClientInfo ci)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(ci.AppName);
			sb.Append(WELTADORCloudHttpHeaderFields.TokenSeparator);
			sb.Append(ci.ApplicationId);
			sb.Append(WELTADORCloudHttpHeaderFields.TokenSeparator);
			sb.Append(ci.OS);
			sb.Append(WELTADORCloudHttpHeaderFields.TokenSeparator);
			sb.Append(ci.OSversion);
			sb.Append(WELTADORCloudHttpHeaderFields.TokenSeparator);
			sb.Append(ci.AppVersion);
			return sb.ToString();
		}

	    /// <summary>
	    /// Sends the given body without serializing the Call. A WebException is mapped through
	    /// TransformException; a returned response can still have a non-OK status.
	    /// </summary>
	    internal HttpWebResponse ExecuteRequest(Byte[] body)
	    {
	        HttpWebRequest request = GetWebRequest(body, RequestFlag.QueryParameters);
            try
            {
                return (HttpWebResponse) request.GetResponse();
            }
            catch (WebException x)
            {
                throw TransformException(x);
            }
        }

        /// <summary>
        /// The resource is sent as UTF-8 JSON serialized by Newtonsoft; a null resource means no
        /// body. The response is read as a JSON array of T. WebExceptions are not caught here.
        /// </summary>
        internal List<T> ExecuteCloudRequestUnhandled<T>(T resource) where T : Resource
        {
            String json;
            var bytes = resource == null ? null : System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(resource));

            // Resource queries use every flag, including the long timeout and the app protocol
            // header.
            using (var sr = new StreamReader(GetResponseStream(GetWebRequest(
                    bytes, 
                    RequestFlag.QueryParameters | RequestFlag.Locale | RequestFlag.Decompression | RequestFlag.LongTimeout | RequestFlag.AppProtocol))))
            {
                json = sr.ReadToEnd();
			}

			List<T> resources = null;
			if (json != null)
			{
				resources = JsonConvert.DeserializeObject<List<T>>(json);
			}
			return resources;
        }

        /// <summary>
        /// Sent without a body; BinaryGet puts the resource's fields into the query string instead.
        /// Unlike the JSON path, no app protocol header is added.
        /// </summary>
        internal Stream ExecuteCloudBinaryRequestUnhandled<T>(T resource) where T : Resource
        {
            return GetResponseStream(GetWebRequest(null, RequestFlag.QueryParameters | RequestFlag.Locale | RequestFlag.Decompression | RequestFlag.LongTimeout));
        }

		/// <summary>
		/// Same as the unhandled variant, but a WebException is rethrown as the exception built by
		/// WebOperationUtils.
		/// </summary>
		internal Stream ExecuteCloudBinaryRequest<T>(T resource) where T : Resource
		{
			try {
				return ExecuteCloudBinaryRequestUnhandled(resource);
			} catch (WebException x) {
				throw TransformException(x);
			}
		}
		
		/// <summary>
		/// Wraps ExecuteCloudRequestUnhandled, so every WebException reaches callers in the mapped
		/// form.
		/// </summary>
		internal List<T> ExecuteCloudRequest<T>(T resource) where T : Resource
        {
            try
            {
                return ExecuteCloudRequestUnhandled(resource);
            }
            catch (WebException x)
            {
                throw TransformException(x);
            }
        }

        /// <summary>
        /// All request paths go through this one mapping, so error handling stays consistent
        /// between JSON, binary and raw requests.
        /// </summary>
        private static Exception TransformException(WebException e)
        {
            return WebOperationUtils.TransformException(e);
        }
		#endregion
    }
}
