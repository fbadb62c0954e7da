// Stand-in for the machine's "Authenticate" sign-in service: the contract the admin portal's generated client
// (014 Service_References/Authenticate) calls, and an answer from the accounts listed in App.config.
using System;
using System.Configuration;
using System.ServiceModel;

namespace Authenticate
{
   /// <summary>
   /// The service's contract, the same names, namespace (http://tempuri.org/) and actions as the portal's client.
   /// </summary>
   [ServiceContract]
   public interface IAuthenticateService
   {
      [OperationContract(Action = "http://tempuri.org/IAuthenticateService/IsLocalAdministrator", ReplyAction = "http://tempuri.org/IAuthenticateService/IsLocalAdministratorResponse")]
      string IsLocalAdministrator(string domain, string user, string password);
   }

   /// <summary>
   /// Answers empty for a local administrator, else "message\detail" as the sign-in page shows it. An account is
   /// "host\user:password" in the appSettings LocalAdministrators or LocalUsers; host and user compare
   /// case-insensitively, and a missing host, "." and the machine name all mean this machine.
   /// </summary>
   public class AuthenticateService : IAuthenticateService
   {
      public string IsLocalAdministrator(string domain, string user, string password)
      {
         string account = (string.IsNullOrEmpty(domain) ? "" : domain + "\\") + user;
         if (Matches("LocalAdministrators", domain, user, password))
         {
            return "";
         }
         if (Matches("LocalUsers", domain, user, password))
         {
            return "User not member of the Local Administrator group.\\" + account + " is not a local administrator of this machine.";
         }
         return "Invalid Credentials!\\The user name or password of " + account + " is wrong.";
      }

      private static bool Matches(string setting, string domain, string user, string password)
      {
         foreach (string entry in (ConfigurationManager.AppSettings[setting] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
         {
            int slash = entry.IndexOf('\\'), colon = entry.IndexOf(':', slash + 1);
            if (colon < 0)
            {
               continue;
            }
            string host = slash < 0 ? "" : entry.Substring(0, slash).Trim();
            if (string.Equals(Host(host), Host(domain), StringComparison.OrdinalIgnoreCase)
               && string.Equals(entry.Substring(slash + 1, colon - slash - 1).Trim(), user, StringComparison.OrdinalIgnoreCase)
               && entry.Substring(colon + 1) == (password ?? ""))
            {
               return true;
            }
         }
         return false;
      }

      /// <summary>"." for this machine (no host, "." or the machine name), else the host itself.</summary>
      private static string Host(string host)
      {
         return string.IsNullOrEmpty(host) || host == "." || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ? "." : host;
      }
   }
}
