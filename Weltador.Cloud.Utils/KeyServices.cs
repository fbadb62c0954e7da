using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Weltador.Cloud.Utils
{
   /// <summary>
   /// Storage of two-factor registrations: the authenticator settings, shared secret and PIN of a
   /// registration are packed into one block (<see cref="GetData"/>), which is kept encrypted with AES
   /// under a key and IV derived from this server's two-factor secret (the setting TwoFactorSecret) and the
   /// registration's system, app, user and device.
   /// </summary>
   public static class KeyServices
   {
      #region [Constants]

      /// <summary>
      /// Version of the registration data layout.
      /// </summary>
      private const byte DATA_VERSION = 1;

      /// <summary>
      /// The setting that holds this server's two-factor secret.
      /// </summary>
      private const string SECRET_SETTING = "TwoFactorSecret";

      private const int DERIVE_ITERATIONS = 10000;
      private static readonly byte[] KEY_SALT = Encoding.UTF8.GetBytes("Weltador.Cloud.Utils.KeyServices.Key");
      private static readonly byte[] IV_SALT = Encoding.UTF8.GetBytes("Weltador.Cloud.Utils.KeyServices.IV");

      #endregion

      #region [Methods]

      /// <summary>
      /// Pack a two-factor registration: the authenticator's settings, the shared secret and the PIN.
      /// </summary>
      /// <param name="authenticator">The authenticator the codes are made with.</param>
      /// <param name="key">The shared secret.</param>
      /// <param name="pin">The PIN the user enters before the one-time password, or null for none.</param>
      /// <returns>The registration data.</returns>
      public static byte[] GetData(TotpAuthenticator authenticator, byte[] key, string pin)
      {
         using (MemoryStream stream = new MemoryStream())
         {
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
               writer.Write(DATA_VERSION);
               writer.Write((int)authenticator.Hash);
               writer.Write(authenticator.Step);
               writer.Write(authenticator.Digits);
               writer.Write(authenticator.KeyLength);
               writer.Write(authenticator.OneTime);
               writer.Write(key.Length);
               writer.Write(key);
               writer.Write(pin ?? String.Empty);
            }
            return stream.ToArray();
         }
      }

      /// <summary>
      /// Rebuild the authenticator of a registration from its data.
      /// </summary>
      /// <param name="data">The registration data made by <see cref="GetData"/>.</param>
      /// <returns>The authenticator, which checks codes with <see cref="TotpAuthenticator.CheckCode"/>.</returns>
      public static TotpAuthenticator ExtractAuthenticator(byte[] data)
      {
         using (BinaryReader reader = OpenData(data))
         {
            HashMethod hash = (HashMethod)reader.ReadInt32();
            int step = reader.ReadInt32();
            int digits = reader.ReadInt32();
            int keyLength = reader.ReadInt32();
            bool oneTime = reader.ReadBoolean();
            return new TotpAuthenticator(hash, step, digits, keyLength, oneTime);
         }
      }

      /// <summary>
      /// Read the shared secret and PIN of a registration from its data.
      /// </summary>
      internal static void ReadSecret(byte[] data, out byte[] key, out string pin)
      {
         using (BinaryReader reader = OpenData(data))
         {
            // settings, read by ExtractAuthenticator
            reader.ReadBytes(4 * sizeof(int) + sizeof(bool));
            key = reader.ReadBytes(reader.ReadInt32());
            pin = reader.ReadString();
         }
      }

      /// <summary>
      /// Encrypt registration data with AES (CBC, PKCS7 padding).
      /// </summary>
      /// <param name="data">The data.</param>
      /// <param name="key">The key made by <see cref="DeriveKey"/>.</param>
      /// <param name="iv">The IV made by <see cref="DeriveIV"/>.</param>
      /// <returns>The cipher.</returns>
      public static byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
      {
         using (Aes aes = Aes.Create())
         using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
         {
            return encryptor.TransformFinalBlock(data, 0, data.Length);
         }
      }

      /// <summary>
      /// Decrypt registration data encrypted by <see cref="Encrypt"/>.
      /// </summary>
      /// <param name="cipher">The cipher.</param>
      /// <param name="key">The key made by <see cref="DeriveKey"/>.</param>
      /// <param name="iv">The IV made by <see cref="DeriveIV"/>.</param>
      /// <returns>The data.</returns>
      /// <exception cref="CryptographicException">The cipher was not made with this key and IV.</exception>
      public static byte[] Decrypt(byte[] cipher, byte[] key, byte[] iv)
      {
         using (Aes aes = Aes.Create())
         using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
         {
            return decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
         }
      }

      /// <summary>
      /// Derive the 256 bit AES key of a registration (PBKDF2 over the server's two-factor secret, the system, app,
      /// user and device).
      /// </summary>
      /// <param name="serviceInstanceID">The system.</param>
      /// <param name="appName">The app.</param>
      /// <param name="userName">The user.</param>
      /// <param name="deviceID">The device.</param>
      /// <returns>The key.</returns>
      public static byte[] DeriveKey(int serviceInstanceID, string appName, string userName, string deviceID)
      {
         return Derive(KEY_SALT, 32, serviceInstanceID, appName, userName, deviceID);
      }

      /// <summary>
      /// Derive the 128 bit AES IV of a registration (PBKDF2 over the server's two-factor secret, the system, app,
      /// user and device).
      /// </summary>
      /// <param name="serviceInstanceID">The system.</param>
      /// <param name="appName">The app.</param>
      /// <param name="userName">The user.</param>
      /// <param name="deviceID">The device.</param>
      /// <returns>The IV.</returns>
      public static byte[] DeriveIV(int serviceInstanceID, string appName, string userName, string deviceID)
      {
         return Derive(IV_SALT, 16, serviceInstanceID, appName, userName, deviceID);
      }

      private static byte[] Derive(byte[] salt, int length, int serviceInstanceID, string appName, string userName, string deviceID)
      {
         string secret = ConfigurationManager.AppSettings[SECRET_SETTING];
         if (String.IsNullOrEmpty(secret))
         {
            throw new ConfigurationErrorsException(String.Format("The setting {0} is missing.", SECRET_SETTING));
         }
         byte[] password = Encoding.UTF8.GetBytes(String.Join("\n", secret, serviceInstanceID, appName, userName, deviceID));
         using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt, DERIVE_ITERATIONS))
         {
            return pbkdf2.GetBytes(length);
         }
      }

      private static BinaryReader OpenData(byte[] data)
      {
         BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
         byte version = reader.ReadByte();
         if (version != DATA_VERSION)
         {
            reader.Dispose();
            throw new CryptographicException(String.Format("Unknown two-factor registration data version {0}.", version));
         }
         return reader;
      }

      #endregion
   }
}
