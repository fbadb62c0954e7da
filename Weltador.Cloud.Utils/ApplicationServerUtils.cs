using System;
using System.Net;

namespace Weltador.Cloud.Utils
{
   /// <summary>
   /// Helpers for the customer's ERP application server.
   /// </summary>
   public static class ApplicationServerUtils
   {
      #region [Constants]

      /// <summary>
      /// How long a ping waits for the application server to answer, in milliseconds.
      /// </summary>
      private const int PING_TIMEOUT = 15000;

      #endregion

      #region [Methods]

      /// <summary>
      /// Check that the application server answers at the given URL by sending it an HTTP GET request.
      /// Any HTTP response counts as an answer, also one with an error status.
      /// </summary>
      /// <param name="applicationServerUrl">The HTTP or HTTPS URL of the application server.</param>
      /// <param name="error">Null if the server answered, otherwise why it could not be reached.</param>
      /// <returns>True if the server answered.</returns>
      public static bool PingApplicationServer(string applicationServerUrl, out string error)
      {
         error = null;
         try
         {
            HttpWebRequest request = WebRequest.Create(applicationServerUrl) as HttpWebRequest;
            if (request == null)
            {
               error = String.Format("'{0}' is not an HTTP or HTTPS URL.", applicationServerUrl);
               return false;
            }
            request.Method = "GET";
            request.Timeout = PING_TIMEOUT;
            using (request.GetResponse())
            {
               return true;
            }
         }
         catch (WebException e)
         {
            if (e.Response != null)
            {
               // The server answered with an HTTP error status: it is reachable.
               e.Response.Close();
               return true;
            }
            error = e.Message;
         }
         catch (Exception e)
         {
            // Null or malformed URL, unsupported scheme
            error = e.Message;
         }
         return false;
      }

      #endregion
   }
}
