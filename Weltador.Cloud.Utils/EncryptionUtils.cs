using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Weltador.Cloud.Utils
{
   /// <summary>
   /// Encryption helpers around the certificates of the local machine store and the
   /// TouchApps Server (TAS) certificate.
   /// The client side encrypts with the public key of a certificate (RSA with OAEP padding),
   /// the server side decrypts with the private key of that certificate, either through the
   /// certificate itself or through the RSA key container that holds its key.
   /// </summary>
   public static class EncryptionUtils
   {
      #region [Constants]

      /// <summary>
      /// Subject of the TouchApps Server certificate created by the installer.
      /// </summary>
      private const string ITAS_CERTIFICATE_SUBJECT = "CN=WELTADOR TouchApps Server Certificate";

      #endregion

      #region [Methods]

      /// <summary>
      /// Find a certificate by its subject distinguished name in the local machine's personal store (LocalMachine\My).
      /// A certificate that carries its private key is preferred over one that does not.
      /// </summary>
      /// <param name="subjectName">The subject distinguished name, e.g. "CN=WELTADOR TouchApps Server Certificate".</param>
      /// <returns>The certificate, or null if the store has none with that subject.</returns>
      public static X509Certificate2 GetCertificate(string subjectName)
      {
         X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
         store.Open(OpenFlags.ReadOnly);
         try
         {
            X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, subjectName, false);
            X509Certificate2 result = null;
            foreach (X509Certificate2 certificate in certificates)
            {
               if (certificate.HasPrivateKey)
               {
                  return certificate;
               }
               if (result == null)
               {
                  result = certificate;
               }
            }
            return result;
         }
         finally
         {
            store.Close();
         }
      }

      /// <summary>
      /// Get the TouchApps Server certificate ("CN=WELTADOR TouchApps Server Certificate") from LocalMachine\My.
      /// </summary>
      /// <returns>The certificate, or null if it is not installed.</returns>
      public static X509Certificate2 GetITASCertificate()
      {
         return GetCertificate(ITAS_CERTIFICATE_SUBJECT);
      }

      /// <summary>
      /// Encrypt a string with the public key of the TouchApps Server certificate.
      /// </summary>
      /// <param name="plainText">The text to encrypt.</param>
      /// <returns>The encrypted UTF-8 bytes of the text, Base64 encoded.</returns>
      /// <exception cref="InvalidOperationException">The TouchApps Server certificate is not installed.</exception>
      public static string EncryptStringWithTASCert(string plainText)
      {
         X509Certificate2 certificate = GetRequiredITASCertificate();
         RSACryptoServiceProvider publicKey = (RSACryptoServiceProvider)certificate.PublicKey.Key;
         byte[] cipher = publicKey.Encrypt(Encoding.UTF8.GetBytes(plainText), true);
         return Convert.ToBase64String(cipher);
      }

      /// <summary>
      /// Decrypt a string encrypted by <see cref="EncryptStringWithTASCert"/> with the private key
      /// of the TouchApps Server certificate.
      /// </summary>
      /// <param name="cipherText">The Base64 encoded cipher.</param>
      /// <returns>The decrypted text.</returns>
      /// <exception cref="InvalidOperationException">The TouchApps Server certificate or its private key is not installed.</exception>
      public static string DecryptStringWithTASCert(string cipherText)
      {
         X509Certificate2 certificate = GetRequiredITASCertificate();
         RSACryptoServiceProvider privateKey = certificate.HasPrivateKey ? certificate.PrivateKey as RSACryptoServiceProvider : null;
         if (privateKey == null)
         {
            throw new InvalidOperationException(String.Format("The private key of the certificate '{0}' is not available.", ITAS_CERTIFICATE_SUBJECT));
         }
         byte[] plain = privateKey.Decrypt(Convert.FromBase64String(cipherText), true);
         return Encoding.UTF8.GetString(plain);
      }

      /// <summary>
      /// Compare two byte arrays element by element.
      /// </summary>
      /// <param name="first">The first array.</param>
      /// <param name="second">The second array.</param>
      /// <returns>True if both are null, or both have the same length and the same elements.</returns>
      public static bool AreArraysEqual(byte[] first, byte[] second)
      {
         if (first == null || second == null)
         {
            return first == second;
         }
         if (first.Length != second.Length)
         {
            return false;
         }
         for (int i = 0; i < first.Length; i++)
         {
            if (first[i] != second[i])
            {
               return false;
            }
         }
         return true;
      }

      private static X509Certificate2 GetRequiredITASCertificate()
      {
         X509Certificate2 certificate = GetITASCertificate();
         if (certificate == null)
         {
            throw new InvalidOperationException(String.Format("The certificate '{0}' is not installed in LocalMachine\\My.", ITAS_CERTIFICATE_SUBJECT));
         }
         return certificate;
      }

      #endregion

      /// <summary>
      /// Asymmetric decryption with an RSA key held in a named key container of the machine key store.
      /// </summary>
      public static class Asymetric
      {
         /// <summary>
         /// Decrypt data that was encrypted with the public key (RSA, OAEP padding) of the certificate
         /// whose private key is held in the given key container.
         /// </summary>
         /// <param name="keyContainerName">The name of the RSA key container in the machine key store.</param>
         /// <param name="cipher">The encrypted data.</param>
         /// <returns>The decrypted data.</returns>
         /// <exception cref="CryptographicException">The key container does not exist or the data was not encrypted with its key.</exception>
         public static byte[] Decrypt(string keyContainerName, byte[] cipher)
         {
            CspParameters parameters = new CspParameters()
            {
               KeyContainerName = keyContainerName,
               Flags = CspProviderFlags.UseMachineKeyStore | CspProviderFlags.UseExistingKey
            };
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(parameters))
            {
               return provider.Decrypt(cipher, true);
            }
         }

         /// <summary>
         /// Decrypt Base64 encoded data that was encrypted with the public key (RSA, OAEP padding) of
         /// the certificate whose private key is held in the given key container.
         /// </summary>
         /// <param name="keyContainerName">The name of the RSA key container in the machine key store.</param>
         /// <param name="cipher">The encrypted data, Base64 encoded.</param>
         /// <returns>The decrypted data.</returns>
         public static byte[] Decrypt(string keyContainerName, string cipher)
         {
            return Decrypt(keyContainerName, Convert.FromBase64String(cipher));
         }
      }
   }
}
