/*
 * Makes sure a machine certificate with a given subject exists in the LocalMachine personal store,
 * with its private key in a named key container, and reports on its state. GetCertificate looks
 * the certificate up through EncryptionUtils. When none is found, it runs makecert to create one,
 * runs aspnet_regiis twice to grant key access, and looks it up again. Each helper returns null or
 * empty text on success and error text otherwise, which GetCertificate hands out. Status checks an
 * existing certificate step by step and returns the first failing CertificateStatus.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.ComponentModel;
using TouchAppsServerInstaller.Properties;
using Weltador.Cloud.Utils;

namespace TouchAppsServerInstaller
{
   public static class CertificateHandler
   {
      private static string GenerateCertificate(string subjectName, string containerName)
      {
         Trace.TraceInformation(string.Format("Creating Certificate for: '{0}'.", containerName));

         // makecert flags: exchange key type, subject name, key container name, machine store
         // location, exportable private key, personal ("my") store. The subject is quoted so
         // spaces survive, but the container name is passed unquoted.
         string argument = string.Format("-sky exchange -n \"{0}\" -sk {1} -sr LocalMachine -pe -ss my", subjectName, containerName);
         Console.WriteLine(argument);
         CommandScriptHandler sh = new CommandScriptHandler();
         CommandScriptResult res = sh.ExecuteScript("makecert.exe", false, argument);
         // Only standard error is returned and the exit code is ignored; GetCertificate treats
         // empty text here as success.
         return res.StandardError;

      }

      private static string AddAccess(string containerName)
      {
         Trace.TraceInformation(string.Format("Adding IIS Access to Key Container: '{0}'.", containerName));

         string windir = Environment.GetEnvironmentVariable("SystemRoot");
         // The path is fixed to the 64-bit .NET 4 framework folder under the Windows directory; if
         // the tool is absent, a formatted error message is returned instead of running anything.
         string aspnetregiis_path = Path.Combine(windir, "Microsoft.NET", "Framework64", "v4.0.30319", "aspnet_regiis.exe");

         if (!File.Exists(aspnetregiis_path))
            return string.Format(Resources.ERROR_ASPNET_REGIIS_NOT_FOUND, aspnetregiis_path);

         CommandScriptHandler sh = new CommandScriptHandler();
         //Add network service access
         CommandScriptResult res = sh.ExecuteScript(aspnetregiis_path, false, "-pa", string.Format("\"{0}\"", containerName), string.Format("\"{0}\"", DatabaseHandler.DefaultUser));
         // A nonzero exit stops before the second grant and returns the tool's standard output as
         // the error text.
         if (res.ExitCode != 0)
            return res.StandardOutput;

         //Add local account access
         SecurityIdentifier wellKnownBuiltinUsersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
         // The built-in Users group is resolved from its well-known SID, so the account name
         // matches the machine's language.
         res = sh.ExecuteScript(aspnetregiis_path, false, "-pa", string.Format("\"{0}\"", containerName), string.Format("\"{0}\"", wellKnownBuiltinUsersSid.Translate(typeof(NTAccount)).ToString()));
         if (res.ExitCode != 0)
            return res.StandardOutput;

         // null tells GetCertificate that both grants succeeded.
         return null;
      }

      public static byte[] GetCertificate(string subjectName, string containerName, out string error)
      {
         error = null;
         X509Certificate2 certificate = EncryptionUtils.GetCertificate(subjectName);
         if (certificate == null)
         {
            // Generation and access granting run only when the lookup failed, so an existing
            // certificate is returned without touching its container permissions.
            error = GenerateCertificate(subjectName, containerName);
            if (!string.IsNullOrEmpty(error))
               return null;

            error = AddAccess(containerName);
            if (!string.IsNullOrEmpty(error))
               return null;

            // If the tools reported no error but this second lookup still finds nothing, the
            // method returns null with error left null.
            certificate = EncryptionUtils.GetCertificate(subjectName);
         }

         if (certificate == null)
            return null;

         return certificate.RawData;
      }

      /// <summary>
      /// Checks run in order and each assumes the previous one passed; e.g. a certificate without a
      /// private key returns NoPrivateKey before any container comparison.
      /// </summary>
      public static CertificateStatus Status(string subjectName, string containerName)
      {
         X509Certificate2 certificate = EncryptionUtils.GetCertificate(subjectName);
         if (certificate == null)
            return CertificateStatus.SubjectNotFound;

         if (!certificate.HasPrivateKey)
            return CertificateStatus.NoPrivateKey;

         // Only keys exposing ICspAsymmetricAlgorithm carry the container info compared below; any
         // other key object yields UnexpectedPrivateKeyType.
         ICspAsymmetricAlgorithm csp = certificate.PrivateKey as ICspAsymmetricAlgorithm;
         if (csp == null)
            return CertificateStatus.UnexpectedPrivateKeyType;

         if (csp.CspKeyContainerInfo == null)
            return CertificateStatus.NoPrivateKeyInfo;

         // String equality here is ordinal and case-sensitive, so the name must match exactly the
         // container given to makecert.
         if (!(containerName == csp.CspKeyContainerInfo.KeyContainerName))
            return CertificateStatus.ContainerNameMismatch;

         return CertificateStatus.Success;
      }
   }
}
