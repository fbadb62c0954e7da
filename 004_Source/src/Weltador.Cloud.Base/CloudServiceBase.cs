using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Downlink.Interface;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.ServiceModel.Web;
using System.Text;
using System.Threading;

namespace Weltador.Cloud.Base
{
    /// <summary>
    /// The base class for both Cloud and Downlink services.
    /// </summary>
    public abstract class CloudServiceBase : ICloudService
    {
        #region Fields

        /// <summary>
        /// A function that passes messages to listeners.
        /// </summary>
        private Action<string> mTraceFunc;


        #endregion

        #region Properties

        /// <summary>
        /// Gets the client information.
        /// </summary>
        /// <value>
        /// The client information.
        /// </value>
        protected ClientInfo mClientInfo { get; private set; }

        /// <summary>
        /// Gets the client locale.
        /// </summary>
        /// <value>
        /// The client locale.
        /// </value>
        protected string mClientLocale { get; private set; }

        /// <summary>
        /// Gets the transaction tracker.
        /// </summary>
        /// <value>
        /// The transaction tracker.
        /// </value>
        protected TransactionTrackerBase mTracker { get; private set; }

        #endregion

        /// <summary>
        /// This runs once per service instance and reads client info from the current request, so a
        /// service must be constructed inside a request context.
        /// </summary>
        protected CloudServiceBase(string defaultLocale, Action<string> traceFunc, TransactionTrackerBase tracker)
        {
            mTraceFunc = traceFunc;

            mClientInfo = ClientInfoReader.GetClientInfoFromCurrentRequest();
            mClientLocale = mClientInfo.Locale;

            // A missing or empty client locale falls back to defaultLocale. The result is what
            // resources receive in SetContext.
            if (string.IsNullOrEmpty(mClientLocale))
            {
                mClientLocale = defaultLocale;
            }

            mTracker = tracker;
            // tracker must not be null; it receives the client info before any call is traced.
            mTracker.SetClientInfo(mClientInfo);

            // The UI culture comes from defaultLocale, not the client locale, so localized strings
            // on this thread use the default ("en-US" for DownlinkBase). The client locale only
            // reaches resources.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(defaultLocale);
        }

        /// <summary>
        /// Authenticates a resource call when an incoming request is found.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="factors">Authentication factors</param>
        /// <returns>
        /// A CloudInstance.
        /// </returns>
        protected abstract CloudInstanceBase Authenticate(string resource, out int factors);

        /// <summary>
        /// Gets the username of the client.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        protected abstract string Username { get; }

        /// <summary>
        /// Write message to the the debug output window.
        /// </summary>
        /// <param name="line">Message line.</param>
        protected static void DebugWriteLine(string line)
        {
        }

        /// <summary>
        /// Write message to the the trace listeners in the System.Diagnostics.Trace.Listeners collection.
        /// </summary>
        /// <param name="line">Message line.</param>
        protected static void TraceInformation(string line)
        {
            // Unlike Trace, this writes to System.Diagnostics listeners, not to mTraceFunc.
            System.Diagnostics.Trace.TraceInformation(line);
        }

        /// <summary>
        /// Adds the CORS response headers.
        /// </summary>
        protected static void AddCorsResponseHeaders()
        {
            // Any origin is allowed. The custom X-WELTADORCloud headers are exposed so browser
            // scripts can read authorization and error details.
            WebOperationContext.Current.OutgoingResponse.Headers["Access-Control-Allow-Origin"] = "*";
            WebOperationContext.Current.OutgoingResponse.Headers["Access-Control-Expose-Headers"] = "content-length,X-WELTADORCloud-Authorization,X-WELTADORCloud-AuthorizationError,X-WELTADORCloud-AppError,X-WELTADORCloud-ResourceError,X-WELTADORCloud-CloudError";
        }

        /// <summary>
        /// Adds the options headers.
        /// </summary>
        protected static void AddOptionsHeaders()
        {
            WebOperationContext.Current.OutgoingResponse.Headers["Access-Control-Allow-Origin"] = "*";
            // This echoes whatever headers the preflight requested. If the request has none, the
            // value is null.
            WebOperationContext.Current.OutgoingResponse.Headers["Access-Control-Allow-Headers"]
              = WebOperationContext.Current.IncomingRequest.Headers["Access-Control-Request-Headers"];
            WebOperationContext.Current.OutgoingResponse.Headers["Access-Control-Allow-Methods"] = "PUT, POST, DELETE, OPTIONS";
            // A Max-Age of 1000 seconds lets browsers cache the preflight for about 16.7 minutes.
            WebOperationContext.Current.OutgoingResponse.Headers["Access-Control-Max-Age"] = "1000";
        }

        /// <summary>
        /// Adds the binary options headers.
        /// </summary>
        protected static void AddBinaryOptionsHeaders()
        {
            WebOperationContext.Current.OutgoingResponse.Headers["Access-Control-Allow-Origin"] = "*";
            WebOperationContext.Current.OutgoingResponse.Headers["Access-Control-Allow-Headers"]
              = WebOperationContext.Current.IncomingRequest.Headers["Access-Control-Request-Headers"];
            // Binary resources allow only PUT and GET, matching GetBinaryResource and
            // PutBinaryResource.
            WebOperationContext.Current.OutgoingResponse.Headers["Access-Control-Allow-Methods"] = "PUT, GET, OPTIONS";
            WebOperationContext.Current.OutgoingResponse.Headers["Access-Control-Max-Age"] = "1000";
        }

        /// <summary>
        /// Traces the specified message.
        /// </summary>
        /// <param name="message">Message to trace.</param>
        protected void Trace(string message)
        {
            // Tracing is optional. With no trace function this is a no-op.
            if (mTraceFunc != null)
            {
                mTraceFunc.Invoke(message);
            }
        }

        /// <summary>
        /// Creates the resource.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="call">The call.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="useQueryParameters">if set to <c>true</c> [use query parameters].</param>
        /// <param name="useInnerFill">The use inner fill.</param>
        /// <param name="jsonStream">The json stream.</param>
        /// <returns>
        /// Created resource.
        /// </returns>
        protected virtual Resource CreateResource(string resource, Call call, System.IO.Stream stream, bool useQueryParameters, bool useInnerFill, bool jsonStream, string message)
        {
            // message is a format string whose {0} takes the resource name. Callers that add
            // paging info escape it as {{0}} in their own string.Format first.
            Trace(string.Format(message, resource));
            // The headers are added before authentication, so failed calls also carry them and
            // browsers can read the error.
            AddCorsResponseHeaders();

            int factors;
            // Authentication runs before the resource is instantiated. A failure throws, and the
            // calling HTTP method turns it into an error response.
            CloudInstanceBase instance = Authenticate(resource, out factors);

            Trace("Instantiating Resource.");
            App app;
            Resource newResource = CreateResource(resource, instance, factors, jsonStream, out app);

            // The resolved app is recorded before the resource is filled, so the tracker knows it
            // even if filling fails.
            mTracker.SetApp(app, resource);

            // Input precedence is a stream first, then query parameters, then call parameters.
            // Only one source is used, and with none the resource stays unfilled.
            if (stream != null)
            {
                if (useInnerFill)
                {
                    newResource.InnerFill(stream);
                }
                else
                {
                    newResource.Fill(stream);
                }
            }
            else if (useQueryParameters)
            {
                newResource.Fill(WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters);
            }
            else if (call != null)
            {
                newResource.Fill(call.Parameters);
            }

            // This runs after filling and before SetContext, so an override sees the request data
            // while the resource has no customer server or username yet.
            PreContext(newResource, app);

            // Username comes from the subclass, as set while authenticating.
            newResource.SetContext(instance.CustomerServer, this.Username, mTracker, mClientLocale);
            return newResource;
        }

        /// <summary>
        /// Creates the resource.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="instance">Cloud instance.</param>
        /// <param name="factors">Authentication factors.</param>
        /// <returns>
        /// Created resource.
        /// </returns>
        protected virtual Resource CreateResource(string resource, CloudInstanceBase instance, int factors, bool jsonStream, out App app)
        {
            // factors is passed on unchanged. For a DownlinkBase exempted resource it is 0.
            return instance.AppManager.InstantiateResource(resource, mClientInfo, instance.SystemId, factors, out app);
        }

        /// <summary>
        /// Method that can be overridden in method CreateResource for things necessary to be done before resource context is set
        /// </summary>
        /// <param name="res"></param>
        /// <param name="app"></param>
        protected virtual void PreContext(Resource res, App app)
        {
            // This method may be overridden
        }

        /// <summary>
        /// Called after an uplink restart has been detected.
        /// </summary>
        /// <param name="e">Cloud exception.</param>
        protected virtual string OnUplinkRestart(UplinkRestartedException e)
        {
            // By default an uplink restart is reported like any other error. Subclasses can
            // override this to react differently.
            return WebOperationUtils.ReturnError(e);
        }

        protected virtual Stream OnUplinkRestartStream(UplinkRestartedException e)
        {
            return WebOperationUtils.ReturnErrorStream(e);
        }

        /// <summary>
        /// Called after a call is complete.
        /// </summary>
        protected virtual void CompleteCall()
        {
        }

        /// <summary>
        /// Called when it is not possible to create a resource instance.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <returns>
        /// An error message.
        /// </returns>
        private string CannotInstantiate(string resource)
        {
            // The message is returned as the call result itself, not wrapped by ReturnError.
            string message = string.Format("Resource '{0}' could not be instantiated", resource);
            Trace(message);
            return message;
        }

        /// <summary>
        /// This is called only from GetJsonResource, after Get and before the result is checked, so
        /// it runs even when nothing is returned.
        /// </summary>
        protected virtual void AdditionalHeader()
        {
            // Method for creating additional Http headers when overridden
        }
        #region Common

        /// <summary>
        /// Provides the HTTP GET method capability.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="pageSize">Maximum number of resource items to get.</param>
        /// <param name="page">Page number of pages of pageSize items.</param>
        /// <param name="call">RPC call data.</param>
        /// <returns>Get results in JSON format.</returns>
        public string GetResource(string resource, int pageSize, int page, Call call)
        {
            try
            {
                // With pageSize 20 and page 2 the message becomes "GET called on resource: {0}
                // Page Size: 20; Page Requested: 2", and CreateResource then fills {0} with the
                // name. With no stream, the resource is filled from call parameters.
                Resource instance = CreateResource(resource, call, null, false, true, false, string.Format("GET called on resource: {{0}} Page Size: {0}; Page Requested: {1}", pageSize, page));

                if (instance == null)
                {
                    return CannotInstantiate(resource);
                }

                Trace("Fetching data...");
                // pageSize and page are passed through unchecked. Their meaning is up to the
                // resource.
                ResourceList result = instance.Get(pageSize, page);

                if (result != null)
                {
                    string json = result.Serialize();

                    Trace("Fetched the following Resources.");
                    Trace(json);

                    return json;
                }
                else
                {
                    Trace("No Resources returned.");
                    // An absent result gives a null response body, not an empty list.
                    return null;
                }
            }
            catch (UplinkRestartedException e)
            {
                // This catch must stay ahead of the general one so that restarts reach
                // OnUplinkRestart instead of the generic error path.
                return OnUplinkRestart(e);
            }
            catch (Exception e)
            {
                return WebOperationUtils.ReturnError(e);
            }
            finally
            {
                // This runs on every path, including early returns and errors.
                CompleteCall();
            }
        }

        /// <summary>
        /// Provides the HTTP PUT method capability.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="call">RPC call data.</param>
        /// <returns>Put results in JSON format.</returns>
        public string PutResource(string resource, Call call)
        {
            try
            {
                Resource instance = CreateResource(resource, call, null, false, false, false, "PUT called on Resource: {0}");

                if (instance == null)
                {
                    return CannotInstantiate(resource);
                }

                Trace("Putting Resource into Database");
                ResourceList lstResource = instance.Put();

                Trace("Put the following resource.");
                // This traces the input resource itself. The Put result is serialized separately
                // for the response.
                Trace(new ResourceList(instance).Serialize());

                return lstResource.Serialize();
            }
            catch (UplinkRestartedException e)
            {
                return OnUplinkRestart(e);
            }
            catch (Exception e)
            {
                return WebOperationUtils.ReturnError(e);
            }
            finally
            {
                CompleteCall();
            }
        }

        /// <summary>
        /// Provides the HTTP DELETE method capability.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="call">RPC call data.</param>
        /// <returns>Delete results in JSON format.</returns>
        public string DeleteResource(string resource, Call call)
        {
            try
            {
                Resource instance = CreateResource(resource, call, null, false, false, false, "DELETE called on resource: {0}");

                if (instance == null)
                {
                    return CannotInstantiate(resource);
                }

                Trace("Deleting resouce in Database.");
                ResourceList lstResource = instance.Delete();

                Trace("Deleted the following resources: " + lstResource.Serialize());

                return lstResource.Serialize();
            }
            catch (UplinkRestartedException e)
            {
                return OnUplinkRestart(e);
            }
            catch (Exception e)
            {
                return WebOperationUtils.ReturnError(e);
            }
            finally
            {
                CompleteCall();
            }
        }
        #endregion

        #region Cloud

        /// <summary>
        /// Provides the HTTP PUT method capability using JSON data from a Stream.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="stream">Stream.</param>
        /// <returns>Put results in JSON format.</returns>
        public Stream PutJsonResource(string resource, Stream stream)
        {
            try
            {
                // The body stream is read as JSON through InnerFill.
                Resource instance = CreateResource(resource, null, stream, false, true, true, "JSON PUT called on Resource: {0}");

                Trace("Putting Resource into Database");
                ResourceList lstResource = instance.Put();

                Trace("Put the following resource.");
                Trace(new ResourceList(instance).Serialize());

                string json = lstResource.Serialize();

                // Change to correct content type
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/json";
                // The content type is set only on success. The body is the UTF-8 encoded JSON.
                return new MemoryStream(Encoding.UTF8.GetBytes(json));
            }
            catch (UplinkRestartedException e)
            {
                return OnUplinkRestartStream(e);
            }
            catch (Exception e)
            {
                return WebOperationUtils.ReturnErrorStream(e);
            }
            finally
            {
                CompleteCall();
            }
        }

        /// <summary>
        /// Provides the HTTP GET method capability to get a JSON stream containing JSon data in the payload.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="pageSize">Maximum number of resource items to get.</param>
        /// <param name="page">Page number of pages of pageSize items.</param>
        /// <param name="stream">Json stream data.</param>
        /// <returns>Get results in JSON format.</returns>
        public Stream GetJsonResource(string resource, int pageSize, int page, Stream stream)
        {
            try
            {
                Resource instance = CreateResource(resource, null, stream, false, true, true, string.Format("JSON GET called on resource: {{0}} Page Size: {0}; Page Requested: {1}", pageSize, page));

                Trace(string.Format("Fetching data...", resource));
                ResourceList lstResource = instance.Get(pageSize, page);
                AdditionalHeader();
                if (lstResource != null)
                {
                    string json = lstResource.Serialize();

                    Trace("Fetched the following Resources.");
                    Trace(json);
                    // Change to correct content type
                    WebOperationContext.Current.OutgoingResponse.ContentType = "text/json";
                    return new MemoryStream(Encoding.UTF8.GetBytes(json));
                }
                else
                {
                    Trace("No Resources returned.");
                    return null;
                }
            }
            catch (UplinkRestartedException e)
            {
                return OnUplinkRestartStream(e);
            }
            catch (Exception e)
            {
                return WebOperationUtils.ReturnErrorStream(e);
            }
            finally
            {
                CompleteCall();
            }
        }

        /// <summary>
        /// Provides the HTTP DELETE method capability to get a JSON stream containing JSon data in the payload.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="stream">Json stream data.</param>
        /// <returns>Delete result in JSON format.</returns>
        public Stream DeleteJsonResource(string resource, Stream stream)
        {
            try
            {
                // The resource is filled from the query string, not from a request body.
                Resource instance = CreateResource(resource, null, null, true, false, true, "JSON DELETE called on resource: {0}");

                Trace("Deleting resouce in Database.");
                ResourceList lstResource = instance.Delete();

                Trace("Deleted the following resources: " + lstResource.Serialize());

                string json = lstResource.Serialize();

                // Change to correct content type
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/json";
                return new MemoryStream(Encoding.UTF8.GetBytes(json));
            }
            catch (UplinkRestartedException e)
            {
                return OnUplinkRestartStream(e);
            }
            catch (Exception e)
            {
                return WebOperationUtils.ReturnErrorStream(e);
            }
            finally
            {
                CompleteCall();
            }
        }


        /// <summary>
        /// Provides the HTTP GET method capability to get a byte stream.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <returns>A byte stream.</returns>
        public Stream GetBinaryResource(string resource)
        {
            try
            {
                Resource instance = CreateResource(resource, null, null, true, false, true, "BINARY GET called on resource: {0}");

                Trace(string.Format("Fetching data...", resource));
                Stream queryStream = instance.BinaryGet();

                Trace("Resource fetched.");

                return queryStream;
            }
            catch (UplinkRestartedException e)
            {
                return OnUplinkRestartStream(e);
            }
            catch (Exception e)
            {
                return WebOperationUtils.ReturnErrorStream(e);
            }
            finally
            {
                CompleteCall();
            }
        }

        /// <summary>
        /// Provides the HTTP PUT method capability to send a binary stream.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <param name="stream">The stream.</param>
        /// <returns>Put results in binary format.</returns>
        public Stream PutBinaryResource(string resource, Stream stream)
        {
            try
            {
                // The request stream is not used for filling; the resource is filled from the
                // query string, and the stream is handed to BinaryPut as it is.
                Resource instance = CreateResource(resource, null, null, true, false, true, "BINARY PUT called on resource: {0}");

                Trace(string.Format("Sending data...", resource));
                Stream queryStream = instance.BinaryPut(stream);

                Trace("Resource data sent.");

                return queryStream;
            }
            catch (UplinkRestartedException e)
            {
                return OnUplinkRestartStream(e);
            }
            catch (Exception e)
            {
                return WebOperationUtils.ReturnErrorStream(e);
            }
            finally
            {
                CompleteCall();
            }
        }

        /// <summary>
        /// Provides the HTTP OPTIONS method capability for binary Streaming Resource.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <returns>A byte stream.</returns>
        public Stream GetBinaryOptions(string resource)
        {
            try
            {
                Trace(string.Format("OPTIONS called on binary resource: {0}", resource));
                // OPTIONS requests skip authentication and resource creation. Only the headers
                // matter, so the body is empty.
                AddBinaryOptionsHeaders();

                return new MemoryStream(Encoding.UTF8.GetBytes(string.Empty));
            }
            catch (Exception e)
            {
                return WebOperationUtils.ReturnErrorStream(e);
            }
            finally
            {
                CompleteCall();
            }
        }

        /// <summary>
        /// Provides the HTTP OPTIONS method capability to get a JSON stream containing JSon data in the payload.
        /// </summary>
        /// <param name="resource">Resource name.</param>
        /// <returns>A byte stream.</returns>
        public Stream GetOptions(string resource)
        {
            try
            {
                Trace(string.Format("OPTIONS called on resource: {0}", resource));
                AddOptionsHeaders();

                return new MemoryStream(Encoding.UTF8.GetBytes(string.Empty));
            }
            catch (Exception e)
            {
                return WebOperationUtils.ReturnErrorStream(e);
            }
            finally
            {
                CompleteCall();
            }
        }
        #endregion
    }
}
