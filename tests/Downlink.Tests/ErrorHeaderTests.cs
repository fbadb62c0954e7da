/*
 * Checks that a failure raised in the Downlink service reaches the caller twice over: as an HTTP
 * status with an X- header on the wire, and as the matching exception type once the client library
 * reads it. DownlinkService hosts the contract on one free loopback port and puts an HttpListener
 * relay on a second one. The relay forwards each request and copies back the status, the X-
 * headers and the body. Tests queue exceptions in Failures. Each GetJsonResource call takes one of
 * them, or answers with a resource when none is left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Threading.Tasks;
using Weltador.Cloud.Downlink.Interface;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Xunit;

namespace Weltador.Cloud.Downlink.Tests
{
   /// <summary>
   /// The resource the client asks for.
   /// </summary>
   public class ProbeResource : Resource
   {
      /// <summary>
      /// The service answers with the resource segment of the request URL in Name, and the retry
      /// test expects it to equal typeof(ProbeResource).FullName.
      /// </summary>
      [Field]
      public string Name { get; set; }
   }

   /// <summary>
   /// An exception of the ERP access provider, recognised by its type name.
   /// </summary>
   public class PropagatedSecurityException : Exception
   {
      /// <summary>
      /// The security case sets Source after construction; the theory expects that Source to yield
      /// the MessageId header "42" and the error to arrive as an authorization error with ErrorID
      /// ApplicationNotAvailable.
      /// </summary>
      public PropagatedSecurityException(string message) : base(message) { }
   }

   /// <summary>
   /// The Downlink contract served over webHttp, as the web application does: each call takes the next
   /// failure (or answers with one resource) and reports a failure through WebOperationUtils.
   /// Mono's self-hosted HTTP channel fails on a POST without Content-Type, which the project's client sends
   /// (under ASP.NET hosting the type reads as empty and the body is served raw); a relay in front of the
   /// host gives such a request the raw type.
   /// </summary>
   [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
   public class DownlinkService : ICloudService, IDisposable
   {
      /// <summary>
      /// Listens on mHostUrl, which tests never call directly; every request reaches it through
      /// mRelay.
      /// </summary>
      private readonly ServiceHost mHost;

      private readonly HttpListener mRelay = new HttpListener();

      /// <summary>
      /// Picked independently of BaseUrl, so host and relay sit on two different loopback ports.
      /// </summary>
      private readonly string mHostUrl = FreeUrl();

      /// <summary>
      /// Each call dequeues at most one entry, so a test needs one enqueue for every call it wants
      /// to fail.
      /// </summary>
      public Queue<Exception> Failures = new Queue<Exception>();

      /// <summary>
      /// Counts failing calls as well as successful ones.
      /// </summary>
      public int Calls;

      public string BaseUrl { get; } = FreeUrl();

      /// <summary>
      /// Binding to port 0 lets the operating system choose an unused port; the port is read back
      /// and the listener released so the host or relay can bind it.
      /// </summary>
      private static string FreeUrl()
      {
         TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
         probe.Start();
         string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
         probe.Stop();
         return url;
      }

      public DownlinkService()
      {
         // Passing an instance to ServiceHost requires InstanceContextMode.Single, which the class
         // attribute sets.
         mHost = new ServiceHost(this, new Uri(mHostUrl + "/Downlink.svc"));
         mHost.AddServiceEndpoint(typeof(ICloudService), new WebHttpBinding(), "").Behaviors.Add(new WebHttpBehavior());
         // The host is opened before the relay starts, so the first forwarded request already
         // finds it listening.
         mHost.Open();
         // HttpListener only accepts prefixes that end in "/".
         mRelay.Prefixes.Add(BaseUrl + "/");
         mRelay.Start();
         // Requests are handled one at a time on a background task until the listener stops.
         Task.Run(() => { while (mRelay.IsListening) Relay(mRelay.GetContext()); });
      }

      private void Relay(HttpListenerContext context)
      {
         HttpWebRequest forward = (HttpWebRequest)WebRequest.Create(mHostUrl + context.Request.Url.PathAndQuery);
         forward.Method = context.Request.HttpMethod;
         // Supplies the raw type only when the caller sent none, as the theory's POST does.
         forward.ContentType = context.Request.ContentType ?? "application/octet-stream";
         forward.ContentLength = context.Request.ContentLength64;
         // A body is copied only when a positive length is known; the tests send length 0.
         if (forward.ContentLength > 0)
         {
            using (Stream body = forward.GetRequestStream()) context.Request.InputStream.CopyTo(body);
         }
         HttpWebResponse response;
         // Error statuses surface as WebException, whose Response still carries the status,
         // headers and body to pass on.
         try { response = (HttpWebResponse)forward.GetResponse(); }
         catch (WebException e) { response = (HttpWebResponse)e.Response; }
         context.Response.StatusCode = (int)response.StatusCode;
         foreach (string name in response.Headers.AllKeys)
         {
            // Only X- headers are copied, which is where the error details travel.
            if (name.StartsWith("X-")) context.Response.Headers[name] = response.Headers[name];
         }
         using (Stream body = response.GetResponseStream()) body.CopyTo(context.Response.OutputStream);
         context.Response.Close();
      }

      public Stream GetJsonResource(string resource, int pageSize, int page, Stream stream)
      {
         Calls++;
         if (Failures.Count > 0)
         {
            return WebOperationUtils.ReturnErrorStream(Failures.Dequeue());
         }
         // For example, resource "Probe" gives [{"Name":"Probe"}]; the value is inserted without
         // JSON escaping.
         return new MemoryStream(Encoding.UTF8.GetBytes("[{\"Name\":\"" + resource + "\"}]"));
      }

      /// <summary>
      /// Operations the tests never call throw NotSupportedException.
      /// </summary>
      public string GetResource(string resource, int pageSize, int page, Call call) { throw new NotSupportedException(); }
      public string PutResource(string resource, Call call) { throw new NotSupportedException(); }
      public string DeleteResource(string resource, Call call) { throw new NotSupportedException(); }
      public Stream PutJsonResource(string resource, Stream stream) { throw new NotSupportedException(); }
      public Stream DeleteJsonResource(string resource, Stream stream) { throw new NotSupportedException(); }
      public Stream GetBinaryResource(string resource) { throw new NotSupportedException(); }
      public Stream PutBinaryResource(string resource, Stream stream) { throw new NotSupportedException(); }
      public Stream GetBinaryOptions(string resource) { throw new NotSupportedException(); }
      public Stream GetOptions(string resource) { throw new NotSupportedException(); }

      public void Dispose()
      {
         // The relay is closed before the host, so no request is forwarded to a host that is
         // shutting down.
         mRelay.Close();
         mHost.Close();
      }
   }

   public class ErrorHeaderTests
   {
      /// <summary>
      /// Builds a new exception on every call, because each case enqueues twice and also compares
      /// against a fresh message.
      /// </summary>
      private static Exception Failure(string kind)
      {
         switch (kind)
         {
            case "authorization": return new CloudAuthorizationException(CloudAuthorizationException.ErrorType.BLOCKED_SYSTEM, "System S1 is blocked");
            case "app": return new CloudAppException(CloudAppException.ErrorType.AppNotFound, "No app TestApp");
            case "resource": return new CloudResourceException(CloudResourceException.ErrorType.NoResource, "No push client");
            case "security": return new PropagatedSecurityException("No grant") { Source = "Fnd_MsgId_42" };
            default: return new InvalidOperationException("Broken");
         }
      }

      [Theory]
      [InlineData("authorization", HttpStatusCode.Unauthorized, "X-WELTADORCloud-AuthorizationError", "BLOCKED_SYSTEM:System S1 is blocked", typeof(CloudAuthorizationException))]
      [InlineData("app", HttpStatusCode.NotFound, "X-WELTADORCloud-AppError", "AppNotFound:No app TestApp", typeof(CloudAppException))]
      [InlineData("resource", HttpStatusCode.InternalServerError, "X-WELTADORCloud-ResourceError", "NoResource:No push client", typeof(CloudResourceException))]
      [InlineData("security", HttpStatusCode.Unauthorized, "X-WELTADORCloud-AuthorizationError", "ApplicationNotAvailable:No grant", typeof(CloudAuthorizationException))]
      [InlineData("internal", HttpStatusCode.InternalServerError, "X-WELTADORCloud-CloudError", "ERROR_CLOUD_UNKNOWN_EXCEPTION:Broken", typeof(CloudInternalServerException))]
      public void EachExceptionKindTravelsAsHeaderAndStatusAndComesBackAsTheSameErrorType(string kind, HttpStatusCode status, string header, string value, Type clientType)
      {
         using (DownlinkService service = new DownlinkService())
         {
            service.Failures.Enqueue(Failure(kind));
            // A POST with an empty body and no Content-Type, which the relay turns into a
            // raw-typed request.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(service.BaseUrl + "/Downlink.svc/resource/Probe?pageSize=0&page=0");
            request.Method = "POST";
            request.ContentLength = 0;
            request.Timeout = 10000;
            HttpWebResponse response = (HttpWebResponse)Assert.Throws<WebException>(() => request.GetResponse()).Response;
            Assert.Equal(status, response.StatusCode);
            Assert.Equal(value, response.Headers[header]);
            // Only the security case carries a MessageId; every other case expects the header to
            // be absent.
            Assert.Equal(kind == "security" ? "42" : null, response.Headers["X-WELTADORCloud-MessageId"]);

            // The first failure was consumed by the raw request, so the client call needs its own.
            service.Failures.Enqueue(Failure(kind));
            CloudConnection connection = new CloudConnection(new ClientInfo(), service.BaseUrl);
            Exception read = Assert.ThrowsAny<Exception>(() => connection.Get(new ProbeResource()));
            Assert.IsType(clientType, read);
            // The ErrorID is the part of the header value before the colon, for example
            // "BLOCKED_SYSTEM" from "BLOCKED_SYSTEM:System S1 is blocked".
            Assert.Equal(value.Substring(0, value.IndexOf(':')), clientType.GetProperty("ErrorID").GetValue(read).ToString());
            Assert.StartsWith(Failure(kind).Message, read.Message);
         }
      }

      [Fact]
      public void ExpiredSessionMakesTheClientSignInAgainAndRetry()
      {
         using (DownlinkService service = new DownlinkService())
         {
            // Only one failure is queued, so the retried call finds the queue empty and gets the
            // resource; the expected count of 2 means no other request reaches GetJsonResource.
            service.Failures.Enqueue(new CloudAuthorizationException(CloudAuthorizationException.ErrorType.SESSION_NOT_FOUND, "Session timed out"));
            CloudConnection connection = new CloudConnection(new ClientInfo(), service.BaseUrl);

            List<ProbeResource> result = connection.Get(new ProbeResource());

            Assert.Equal(typeof(ProbeResource).FullName, Assert.Single(result).Name);
            Assert.Equal(2, service.Calls);
         }
      }
   }
}
