/*
 * Starts one server process for the test collection by running a bash script, passing the port,
 * system ID and cache secret as environment variables, and stops it with another script on
 * dispose. It finds the repository root by walking up from the test output folder to the folder
 * holding Backend.sln. It also points the |DataDirectory| of this test process at the web root's
 * App_Data, so data sources used by tests open the server's database files. Helpers build Downlink
 * requests with the mobile app headers, connect the client library, and encrypt a password with
 * the certificate the server hands out. A further helper checks unauthorized answers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Weltador.Cloud.Downlink.Interface;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Xunit;

namespace Weltador.TouchApps.OnPremise.ServerRole.Tests
{
   /// <summary>
   /// Starts the server with scripts/start-server.sh on a port of its own (the ERP seed, the web root under
   /// build/web, the first system "servertests"), and stops it with scripts/stop-server.sh afterwards.
   /// </summary>
   public sealed class ServerFixture : IDisposable
   {
      /// <summary>
      /// These constants also reach the scripts as TAS_* environment variables.
      /// </summary>
      public const string SYSTEM_ID = "servertests";
      public const string PORT = "18580";
      public const string CACHE_SECRET = "server-tests-cache-secret";

      public ServerFixture()
      {
         string folder = AppDomain.CurrentDomain.BaseDirectory;
         // Walks up one folder at a time from the test binaries to the repository root.
         while (!File.Exists(Path.Combine(folder, "Backend.sln")))
         {
            folder = Path.GetDirectoryName(folder);
         }
         Root = folder;
         WebRoot = Path.Combine(Root, "build", "web");
         Url = "http://127.0.0.1:" + PORT;
         // Blocks until the start script exits; a non-zero exit throws, so no test runs against a
         // server that did not start.
         string output = Run("start-server.sh");
         // Resolves |DataDirectory| in this process's connection strings to the server's App_Data.
         AppDomain.CurrentDomain.SetData("DataDirectory", Path.Combine(WebRoot, "App_Data"));
         Http = new HttpClient();
      }

      public string Root { get; private set; }

      public string WebRoot { get; private set; }

      public string Url { get; private set; }

      public HttpClient Http { get; private set; }

      /// <summary>The client information of the example app on a device.</summary>
      public static ClientInfo ExampleAppClient()
      {
         // The same values as the app header that Request sends, joined there by '^' in the order
         // app, device, OS, OS version, app version.
         return new ClientInfo() { AppName = "ExampleApp", ApplicationId = "server-tests-device", OS = "Android", OSversion = "13", AppVersion = "1.0.0", ProtocolVersion = "1.0" };
      }

      /// <summary>A connection of the project's own client, signed in.</summary>
      public CloudConnection Connect(string user, string password)
      {
         CloudConnection connection = new CloudConnection(ExampleAppClient(), SYSTEM_ID, user, password, Url);
         connection.Connect();
         return connection;
      }

      /// <summary>A Downlink request as the mobile clients send it (the app header, the protocol version).</summary>
      public HttpRequestMessage Request(System.Net.Http.HttpMethod method, string path, string authorization)
      {
         HttpRequestMessage request = new HttpRequestMessage(method, Url + "/Downlink.svc/" + path);
         request.Headers.Add(WELTADORCloudHttpHeaderFields.AppInfoHeader, "ExampleApp^server-tests-device^Android^13^1.0.0");
         request.Headers.Add(WELTADORCloudHttpHeaderFields.AppProtocolHeader, "1.0");
         // A null authorization sends no header, as a client does before signing in.
         if (authorization != null)
         {
            request.Headers.Add(WELTADORCloudHttpHeaderFields.AuthorizationHeader, authorization);
         }
         return request;
      }

      /// <summary>The password as the client sends it: encrypted with the server's certificate (OAEP), Base64.</summary>
      public string EncryptPassword(string password)
      {
         // Asks for page 0 of size 1 of the system certificate resource. The body selects the
         // system, and the answer is a JSON array whose first item holds the certificate as
         // Base64.
         HttpRequestMessage request = Request(System.Net.Http.HttpMethod.Post, "resource/Weltador.Cloud.BaseResources.SystemCertificate?pageSize=1&page=0", null);
         request.Content = new StringContent("{\"SystemID\":\"" + SYSTEM_ID + "\"}");
         string json = Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
         byte[] certificate = Convert.FromBase64String(Newtonsoft.Json.Linq.JArray.Parse(json)[0]["Certificate"].ToString());
         RSACryptoServiceProvider key = (RSACryptoServiceProvider)new X509Certificate2(certificate).PublicKey.Key;
         // The true argument selects OAEP padding.
         return Convert.ToBase64String(key.Encrypt(Encoding.UTF8.GetBytes(password), true));
      }

      /// <summary>Asserts that the server refused the call as unauthorized, naming the error in its authorization error header.</summary>
      public static void AssertRefused(HttpResponseMessage response, CloudAuthorizationException.ErrorType error)
      {
         Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
         // Single requires exactly one header value, which starts with the error type's name and a
         // colon.
         Assert.StartsWith(error + ":", response.Headers.GetValues(WELTADORCloudHttpHeaderFields.CloudAuthorizationErrorHeader).Single());
      }

      public void Dispose()
      {
         Http.Dispose();
         Run("stop-server.sh");
      }

      private string Run(string script)
      {
         ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(Root, "scripts", script))
         {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
         };
         start.EnvironmentVariables["TAS_PORT"] = PORT;
         start.EnvironmentVariables["TAS_SYSTEM_ID"] = SYSTEM_ID;
         start.EnvironmentVariables["TAS_SKIP_BUILD"] = "1";
         start.EnvironmentVariables["TAS_CACHE_SECRET"] = CACHE_SECRET;
         using (Process process = Process.Start(start))
         {
            // Reading stderr asynchronously while stdout is read to the end keeps the script from
            // blocking on a full stderr pipe.
            System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
               // The message carries both output streams of the failed script.
               throw new InvalidOperationException(script + " failed: " + output + error.Result);
            }
            return output;
         }
      }
   }

   /// <summary>
   /// With this definition, xUnit creates ServerFixture once for all classes of the "Server"
   /// collection and disposes it after the last one. Tests in the collection do not run in parallel
   /// with each other.
   /// </summary>
   [CollectionDefinition("Server")]
   public class ServerCollection : ICollectionFixture<ServerFixture>
   {
   }
}
