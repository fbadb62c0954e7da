// Stand-in for the WELTADOR Cloud's REST service: answers the resources that the Touch Apps Server's client
// (006 CloudConnection, used by 014 AppResourceDownloader and 008 UsageLogUploader) asks for under
// /Downlink.svc/resource/<type> and /Downlink.svc/binaryresource/<type>, with the same error headers as the server's
// own Downlink. The apps and languages it offers are the files of an apps folder:
// <apps>/<AppName>/<Version>/<assembly>.dll and <apps>/<AppName>/<Version>/<culture>/<assembly>.resources.dll.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WeltadorCloud
{
   /// <summary>
   /// An error answered with the cloud's error header (X-WELTADORCloud-*Error: "ErrorID:message").
   /// </summary>
   public class CloudError : Exception
   {
      public CloudError(HttpStatusCode status, string header, string errorID, string message) : base(message)
      {
         Status = status;
         Header = header;
         ErrorID = errorID;
      }

      public HttpStatusCode Status { get; private set; }
      public string Header { get; private set; }
      public string ErrorID { get; private set; }

      public static CloudError Authorization(string errorID, string message)
      {
         return new CloudError(HttpStatusCode.Unauthorized, "X-WELTADORCloud-AuthorizationError", errorID, message);
      }

      public static CloudError Resource(string errorID, string message)
      {
         return new CloudError(HttpStatusCode.InternalServerError, "X-WELTADORCloud-ResourceError", errorID, message);
      }

      public static CloudError App(string errorID, string message)
      {
         return new CloudError(HttpStatusCode.NotFound, "X-WELTADORCloud-AppError", errorID, message);
      }
   }

   /// <summary>
   /// Answers one request of the cloud's REST interface.
   /// </summary>
   public class CloudService
   {
      private const string AUTHORIZATION_HEADER = "X-WELTADORCloud-Authorization";
      private const string AUTHENTICATOR_TOKEN = "authenticator-token:";
      private const string REG_PENDING = "RegPending";
      private const string CONNECTED = "Connected";

      private readonly CloudStore store;
      private readonly string appsFolder;

      public CloudService(CloudStore store, string appsFolder)
      {
         this.store = store;
         this.appsFolder = appsFolder;
      }

      public void Handle(HttpListenerContext context)
      {
         HttpListenerRequest request = context.Request;
         HttpListenerResponse response = context.Response;
         try
         {
            string path = request.Url.AbsolutePath;
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
               body = reader.ReadToEnd();
            }
            byte[] answer;
            string contentType = "application/json; charset=utf-8";
            lock (store)
            {
               if (path.StartsWith("/admin/", StringComparison.OrdinalIgnoreCase))
               {
                  answer = Encoding.UTF8.GetBytes(Admin(path.Substring("/admin/".Length), request));
               }
               else
               {
                  string[] parts = path.Trim('/').Split('/');
                  if (parts.Length != 3 || !parts[0].Equals("Downlink.svc", StringComparison.OrdinalIgnoreCase))
                  {
                     throw CloudError.App("AppNotFound", "No resource at " + path);
                  }
                  string type = parts[2].Substring(parts[2].LastIndexOf('.') + 1);
                  if (parts[1].Equals("binaryresource", StringComparison.OrdinalIgnoreCase) && request.HttpMethod == "GET")
                  {
                     answer = Binary(type, request);
                     contentType = "application/octet-stream";
                  }
                  else if (parts[1].Equals("resource", StringComparison.OrdinalIgnoreCase))
                  {
                     JObject resource = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                     JArray list = Resource(type, request.HttpMethod, resource, request);
                     answer = Encoding.UTF8.GetBytes(list.ToString(Formatting.None));
                  }
                  else
                  {
                     throw CloudError.App("AppNotFound", "No resource at " + path);
                  }
               }
            }
            response.StatusCode = 200;
            response.ContentType = contentType;
            response.ContentLength64 = answer.Length;
            response.OutputStream.Write(answer, 0, answer.Length);
         }
         catch (CloudError e)
         {
            WriteError(response, e.Status, e.Header, e.ErrorID + ":" + e.Message);
         }
         catch (Exception e)
         {
            WriteError(response, HttpStatusCode.InternalServerError, "X-WELTADORCloud-CloudError", "InternalServerError:" + e.Message);
         }
         finally
         {
            response.Close();
         }
      }

      private static void WriteError(HttpListenerResponse response, HttpStatusCode status, string header, string value)
      {
         value = value.Replace("\r", " ").Replace("\n", " ");
         Console.Error.WriteLine("{0} {1}", (int)status, value);
         response.StatusCode = (int)status;
         response.Headers[header] = value;
         byte[] text = Encoding.UTF8.GetBytes(value);
         response.ContentLength64 = text.Length;
         response.OutputStream.Write(text, 0, text.Length);
      }

      #region Resources

      private JArray Resource(string type, string method, JObject resource, HttpListenerRequest request)
      {
         switch (type + " " + method)
         {
            case "SystemCertificate POST":
               return GetSystemCertificate(resource);
            case "SystemCertificate PUT":
               return PutSystemCertificate(resource);
            case "UplinkAuthenticatorToken POST":
               return GetUplinkAuthenticatorToken(resource);
            case "AuthenticatorTokenDummy POST":
               return new JArray(new JObject(new JProperty("Dummy", Authenticate(request).SystemID)));
            case "AppVersion POST":
               Authenticate(request);
               return new JArray(AppVersions().Select(a => a.Item1));
            case "AppResourceLocalization POST":
               Authenticate(request);
               return new JArray(Localizations().Select(l => l.Item1));
            case "UsageLog PUT":
               return PutUsageLog(Authenticate(request), resource);
            default:
               throw CloudError.App("AppNotFound", string.Format("The cloud has no {0} of resource '{1}'.", method, type));
         }
      }

      private JArray GetSystemCertificate(JObject resource)
      {
         string systemID = (string)resource["SystemID"];
         string customerID = (string)resource["CustomerID"];
         CloudSystem system = store.FindSystem(systemID);
         JObject answer = new JObject(new JProperty("SystemID", systemID), new JProperty("CustomerID", customerID));
         if (system == null)
         {
            if (string.IsNullOrEmpty(customerID))
            {
               throw CloudError.Authorization("Unauthorized", string.Format("The system '{0}' does not exist.", systemID));
            }
            answer["Status"] = store.Customers.Contains(customerID) ? "SystemDoesNotExist" : "CustomerDoesNotExist";
         }
         else
         {
            if (!string.IsNullOrEmpty(customerID) && system.CustomerID != customerID)
            {
               throw CloudError.Resource("UnprocessableEntity", string.Format("The system '{0}' is registered for another customer.", systemID));
            }
            answer["CustomerID"] = system.CustomerID;
            answer["InstallationID"] = system.InstallationID;
            answer["Certificate"] = system.Certificate;
            answer["Status"] = system.Status;
         }
         return new JArray(answer);
      }

      private JArray PutSystemCertificate(JObject resource)
      {
         string systemID = (string)resource["SystemID"];
         string customerID = (string)resource["CustomerID"];
         string installationID = (string)resource["InstallationID"];
         byte[] certificate = resource["Certificate"] == null || resource["Certificate"].Type == JTokenType.Null ? null : (byte[])resource["Certificate"];
         foreach (KeyValuePair<string, bool> field in new Dictionary<string, bool>() {
            { "Certificate", certificate != null }, { "SystemID", !string.IsNullOrEmpty(systemID) },
            { "CustomerID", !string.IsNullOrEmpty(customerID) }, { "InstallationID", !string.IsNullOrEmpty(installationID) } })
         {
            if (!field.Value)
            {
               throw CloudError.Resource("UnprocessableEntity", string.Format("The field '{0}' is mandatory.", field.Key));
            }
         }
         try
         {
            new X509Certificate2(certificate);
         }
         catch (CryptographicException)
         {
            throw CloudError.Resource("UnprocessableEntity", "The certificate is not valid.");
         }

         JObject answer = new JObject(new JProperty("SystemID", systemID), new JProperty("CustomerID", customerID), new JProperty("InstallationID", installationID));
         if (!store.Customers.Contains(customerID))
         {
            answer["Status"] = "CustomerDoesNotExist";
            return new JArray(answer);
         }
         if (store.FindSystem(systemID) != null)
         {
            throw CloudError.Resource("UnprocessableEntity", string.Format("The system '{0}' exists already.", systemID));
         }
         store.Systems.Add(new CloudSystem() { SystemID = systemID, CustomerID = customerID, InstallationID = installationID, Certificate = certificate, Status = REG_PENDING });
         store.Save();
         Console.WriteLine("Registration of system '{0}' (customer '{1}') awaits approval.", systemID, customerID);
         answer["Status"] = REG_PENDING;
         return new JArray(answer);
      }

      /// <summary>
      /// A new authenticator token for a connected system, encrypted (RSA, OAEP) with the certificate it registered:
      /// only the holder of its private key can read it and use it in the authenticator-token header.
      /// </summary>
      private JArray GetUplinkAuthenticatorToken(JObject resource)
      {
         string systemID = (string)resource["CustomerShortName"];
         CloudSystem system = store.FindSystem(systemID);
         if (system == null || system.Status != CONNECTED)
         {
            throw CloudError.Authorization("Unauthorized", string.Format("The system '{0}' is not connected to the WELTADOR Cloud.", systemID));
         }
         byte[] token = new byte[32];
         using (RandomNumberGenerator random = RandomNumberGenerator.Create())
         {
            random.GetBytes(token);
         }
         RSA key = (RSA)new X509Certificate2(system.Certificate).PublicKey.Key;
         byte[] encrypted = ((RSACryptoServiceProvider)key).Encrypt(token, true);
         store.AddToken(system, Convert.ToBase64String(token));
         store.Save();
         return new JArray(new JObject(new JProperty("CustomerShortName", systemID), new JProperty("AuthenticationToken", encrypted)));
      }

      /// <summary>
      /// The connected system whose authenticator token the request carries ("authenticator-token:system^token").
      /// </summary>
      private CloudSystem Authenticate(HttpListenerRequest request)
      {
         string header = request.Headers[AUTHORIZATION_HEADER];
         if (header == null || !header.StartsWith(AUTHENTICATOR_TOKEN, StringComparison.Ordinal))
         {
            throw CloudError.Authorization("Unauthorized", "An authenticator token is required.");
         }
         string[] parts = header.Substring(AUTHENTICATOR_TOKEN.Length).Split(new[] { '^' }, 2);
         CloudSystem system = store.FindSystem(parts[0]);
         if (system == null || system.Status != CONNECTED)
         {
            throw CloudError.Authorization("Unauthorized", string.Format("The system '{0}' is not connected to the WELTADOR Cloud.", parts[0]));
         }
         if (parts.Length < 2 || !system.Tokens.Contains(parts[1]))
         {
            // an unknown or outdated token: the client connects again and gets a new one
            throw CloudError.Authorization("SESSION_NOT_FOUND", "The authenticator token is not valid.");
         }
         return system;
      }

      private JArray PutUsageLog(CloudSystem system, JObject resource)
      {
         string systemID = (string)resource["SystemID"];
         if (systemID != system.SystemID)
         {
            throw CloudError.Authorization("Unauthorized", string.Format("The usage log of system '{0}' cannot be uploaded by system '{1}'.", systemID, system.SystemID));
         }
         JArray usage = resource["Usage"] as JArray ?? new JArray();
         foreach (JObject entry in usage.OfType<JObject>())
         {
            JObject stored = (JObject)entry.DeepClone();
            stored["UploadedBy"] = system.SystemID;
            store.Usage.Add(stored);
         }
         store.Save();
         Console.WriteLine("{0} usage-log entries received from system '{1}'.", usage.Count, systemID);
         return new JArray(new JObject(new JProperty("SystemID", systemID)));
      }

      #endregion

      #region Apps and languages

      /// <summary>The app versions of the apps folder, each with the file that holds it.</summary>
      private IEnumerable<Tuple<JObject, string>> AppVersions()
      {
         if (!Directory.Exists(appsFolder))
         {
            yield break;
         }
         foreach (string appFolder in Directory.GetDirectories(appsFolder).OrderBy(f => f, StringComparer.Ordinal))
         {
            foreach (string versionFolder in Directory.GetDirectories(appFolder).OrderBy(f => f, StringComparer.Ordinal))
            {
               string file = Directory.GetFiles(versionFolder, "*.dll").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
               if (file == null)
               {
                  continue;
               }
               AssemblyName assembly = AssemblyName.GetAssemblyName(file);
               yield return Tuple.Create(new JObject(
                  new JProperty("AppName", Path.GetFileName(appFolder)),
                  new JProperty("Version", Path.GetFileName(versionFolder)),
                  new JProperty("AssemblyName", assembly.Name),
                  new JProperty("AssemblyVersion", assembly.Version.ToString()),
                  new JProperty("FileName", Path.GetFileName(file)),
                  new JProperty("UploadTime", File.GetLastWriteTimeUtc(file))), file);
            }
         }
      }

      /// <summary>The satellite (language) assemblies of the app versions, each with its file.</summary>
      private IEnumerable<Tuple<JObject, string>> Localizations()
      {
         foreach (Tuple<JObject, string> app in AppVersions().ToList())
         {
            foreach (string cultureFolder in Directory.GetDirectories(Path.GetDirectoryName(app.Item2)).OrderBy(f => f, StringComparer.Ordinal))
            {
               foreach (string file in Directory.GetFiles(cultureFolder, "*.resources.dll").OrderBy(f => f, StringComparer.Ordinal))
               {
                  AssemblyName assembly = AssemblyName.GetAssemblyName(file);
                  string name = Path.GetFileName(file);
                  yield return Tuple.Create(new JObject(
                     new JProperty("AppName", app.Item1["AppName"]),
                     new JProperty("Version", app.Item1["Version"]),
                     new JProperty("AssemblyName", name.Substring(0, name.Length - ".resources.dll".Length)),
                     new JProperty("AssemblyVersion", assembly.Version.ToString()),
                     new JProperty("FileName", name),
                     new JProperty("Culture", Path.GetFileName(cultureFolder))), file);
               }
            }
         }
      }

      private byte[] Binary(string type, HttpListenerRequest request)
      {
         Authenticate(request);
         var query = request.QueryString;
         string file = null;
         if (type == "AppVersion")
         {
            file = AppVersions().Where(a => (string)a.Item1["AppName"] == query["AppName"] && (string)a.Item1["Version"] == query["Version"])
               .Select(a => a.Item2).FirstOrDefault();
         }
         else if (type == "AppResourceLocalization")
         {
            file = Localizations().Where(l => (string)l.Item1["AssemblyName"] == query["AssemblyName"] && (string)l.Item1["AssemblyVersion"] == query["AssemblyVersion"]
               && (string)l.Item1["FileName"] == query["FileName"] && (string)l.Item1["Culture"] == query["Culture"])
               .Select(l => l.Item2).FirstOrDefault();
         }
         else
         {
            throw CloudError.App("AppNotFound", string.Format("The cloud has no binary resource '{0}'.", type));
         }
         if (file == null)
         {
            throw CloudError.App("AppNotFound", string.Format("The cloud has no such {0}: {1}", type, request.Url.Query));
         }
         return File.ReadAllBytes(file);
      }

      #endregion

      #region Administration

      /// <summary>
      /// The maker's side: approve a registration (POST /admin/approve?SystemID=…), list the usage log a system
      /// uploaded (GET /admin/usage?SystemID=…).
      /// </summary>
      private string Admin(string command, HttpListenerRequest request)
      {
         string systemID = request.QueryString["SystemID"];
         if (command == "approve" && request.HttpMethod == "POST")
         {
            CloudSystem system = store.FindSystem(systemID);
            if (system == null)
            {
               throw CloudError.App("AppNotFound", string.Format("The system '{0}' is not registered.", systemID));
            }
            system.Status = CONNECTED;
            store.Save();
            Console.WriteLine("System '{0}' is connected.", systemID);
            return new JObject(new JProperty("SystemID", systemID), new JProperty("Status", CONNECTED)).ToString();
         }
         if (command == "usage" && request.HttpMethod == "GET")
         {
            return new JArray(store.Usage.Where(u => (string)u["UploadedBy"] == systemID)).ToString();
         }
         throw CloudError.App("AppNotFound", "No administration command " + command);
      }

      #endregion
   }
}
