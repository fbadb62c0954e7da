using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Weltador.Cloud.Utils;

namespace Weltador.Cloud.Utils.Tests
{
   /// <summary>
   /// Makes sure the TouchApps Server certificate with its private key is in LocalMachine\My, as the
   /// installer leaves it: if it is missing, Mono's makecert creates it as a PKCS#12 file and Mono's certmgr
   /// adds certificate and key to the machine store (it stays there, like an installed one). Also puts the
   /// certificate's key into a key container of its own, which the server decrypts with, and removes that
   /// container afterwards.
   /// </summary>
   public sealed class TasCertificateFixture : IDisposable
   {
      public const string SUBJECT = "CN=WELTADOR TouchApps Server Certificate";

      public TasCertificateFixture()
      {
         Certificate = EncryptionUtils.GetITASCertificate();
         // A certificate without its private key cannot decrypt, so it is treated like a missing
         // one.
         if (Certificate == null || !Certificate.HasPrivateKey)
         {
            // The folder has a unique name and is deleted in finally, so the PKCS#12 file does not
            // stay on disk.
            string folder = Path.Combine(Path.GetTempPath(), "Utils.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
               string p12 = Path.Combine(folder, "tas.p12");
               // This password only protects the PKCS#12 file until certmgr has imported it.
               string password = Guid.NewGuid().ToString("N");
               // The certificate is self-signed (-r), has an exchange key so it can encrypt, uses
               // SHA-256 and is valid for 120 months.
               Run("makecert", String.Format("-r -n \"{0}\" -sky exchange -a sha256 -m 120 -p12 \"{1}\" {2} \"{3}\"",
                  SUBJECT, p12, password, Path.Combine(folder, "tas.cer")));
               // -m adds the certificate to the machine store and -p supplies the PKCS#12
               // password. The file holds the key as well as the certificate.
               Run("certmgr", String.Format("-add -c -m -p {0} My \"{1}\"", password, p12));
            }
            finally
            {
               Directory.Delete(folder, true);
            }
            // The certificate is read again after the install, and the check below throws if it
            // still has no private key.
            Certificate = EncryptionUtils.GetITASCertificate();
         }
         if (Certificate == null || !Certificate.HasPrivateKey)
         {
            throw new InvalidOperationException("The TouchApps Server certificate with its private key could not be installed.");
         }

         // The unique name keeps test runs from sharing a key container, either with each other or
         // with one the server uses.
         KeyContainerName = "Utils.Tests." + Guid.NewGuid().ToString("N");
         using (RSACryptoServiceProvider container = new RSACryptoServiceProvider(ContainerParameters()))
         {
            // import first: on Mono, turning persistence on saves the key held at that moment
            container.ImportParameters(((RSA)Certificate.PrivateKey).ExportParameters(true));
            container.PersistKeyInCsp = true;
         }
      }

      public X509Certificate2 Certificate { get; private set; }

      public string KeyContainerName { get; private set; }

      public void Dispose()
      {
         // The container is opened again by the same name, because Dispose only holds the name.
         // Turning persistence off and calling Clear deletes it.
         using (RSACryptoServiceProvider container = new RSACryptoServiceProvider(ContainerParameters()))
         {
            container.PersistKeyInCsp = false;
            container.Clear();
         }
      }

      private CspParameters ContainerParameters()
      {
         return new CspParameters() { KeyContainerName = KeyContainerName, Flags = CspProviderFlags.UseMachineKeyStore };
      }

      private static void Run(string tool, string arguments)
      {
         ProcessStartInfo start = new ProcessStartInfo(tool, arguments)
         {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
         };
         using (Process process = Process.Start(start))
         {
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
               throw new InvalidOperationException(tool + " " + arguments + " failed: " + output);
            }
         }
      }
   }
}
