using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Weltador.Cloud.Utils
{
   /// <summary>
   /// Time-based one-time passwords (TOTP, RFC 6238) for two-factor authentication.
   /// The code a user enters is the PIN given at registration (if any) followed by the one-time password
   /// that an authenticator app computes from the shared secret.
   /// </summary>
   public class TotpAuthenticator
   {
      #region [Constants]

      private const int DEFAULT_STEP = 30;
      private const int DEFAULT_DIGITS = 6;
      private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

      #endregion

      #region [Fields]

      /// <summary>
      /// The last time step whose code was accepted, per user and device, for one-time authenticators.
      /// </summary>
      private static readonly Dictionary<string, long> mLastAcceptedSteps = new Dictionary<string, long>();

      #endregion

      #region [Constructors]

      /// <summary>
      /// Create an authenticator. A step, digit count or key length of 0 or less takes the default:
      /// 30 seconds, 6 digits, and the output length of the hash function as key length (RFC 4226 and 6238).
      /// </summary>
      /// <param name="hash">The HMAC hash function.</param>
      /// <param name="step">The time step in seconds.</param>
      /// <param name="digits">The number of digits of a one-time password.</param>
      /// <param name="keyLength">The length of a generated key in bytes.</param>
      /// <param name="oneTime">True if a one-time password may be accepted only once.</param>
      public TotpAuthenticator(HashMethod hash, int step, int digits, int keyLength, bool oneTime)
      {
         Hash = hash;
         Step = step > 0 ? step : DEFAULT_STEP;
         Digits = digits > 0 ? digits : DEFAULT_DIGITS;
         KeyLength = keyLength > 0 ? keyLength : DefaultKeyLength(hash);
         OneTime = oneTime;
      }

      #endregion

      #region [Properties]

      /// <summary>
      /// The HMAC hash function.
      /// </summary>
      public HashMethod Hash { get; private set; }

      /// <summary>
      /// The time step in seconds.
      /// </summary>
      public int Step { get; private set; }

      /// <summary>
      /// The number of digits of a one-time password.
      /// </summary>
      public int Digits { get; private set; }

      /// <summary>
      /// The length of a generated key in bytes.
      /// </summary>
      public int KeyLength { get; private set; }

      /// <summary>
      /// True if a one-time password may be accepted only once.
      /// </summary>
      internal bool OneTime { get; private set; }

      #endregion

      #region [Methods]

      /// <summary>
      /// Generate a new random shared secret of <see cref="KeyLength"/> bytes.
      /// </summary>
      /// <returns>The secret.</returns>
      public byte[] GenerateKey()
      {
         byte[] key = new byte[KeyLength];
         using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
         {
            rng.GetBytes(key);
         }
         return key;
      }

      /// <summary>
      /// Check a code entered by a user against the registration data made by <see cref="KeyServices.GetData"/>.
      /// The code is the registered PIN followed by the one-time password of the current time step or of the
      /// one before it (RFC 6238 allows one step of delay). For a one-time authenticator a code is accepted
      /// only once per user and device, and never one of an earlier step than the last accepted one.
      /// </summary>
      /// <param name="data">The decrypted registration data.</param>
      /// <param name="code">The code entered by the user.</param>
      /// <param name="serviceInstanceID">The system the user signs in to.</param>
      /// <param name="appName">The app the user signs in with.</param>
      /// <param name="userName">The user.</param>
      /// <param name="deviceID">The user's device.</param>
      /// <returns>True if the code is valid.</returns>
      public bool CheckCode(byte[] data, string code, int serviceInstanceID, string appName, string userName, string deviceID)
      {
         byte[] key;
         string pin;
         KeyServices.ReadSecret(data, out key, out pin);
         if (code == null || !code.StartsWith(pin, StringComparison.Ordinal))
         {
            return false;
         }
         string password = code.Substring(pin.Length);

         long currentStep = GetTimeStep(DateTime.UtcNow);
         for (long step = currentStep; step >= currentStep - 1; step--)
         {
            if (FixedTimeEquals(ComputePassword(key, step), password))
            {
               return !OneTime || Consume(String.Join("\n", serviceInstanceID, appName, userName, deviceID), step);
            }
         }
         return false;
      }

      /// <summary>
      /// The one-time password for a key at a given time, as an authenticator app computes it.
      /// </summary>
      /// <param name="key">The shared secret.</param>
      /// <param name="utcTime">The time.</param>
      /// <returns>The password, <see cref="Digits"/> digits long.</returns>
      internal string GetPassword(byte[] key, DateTime utcTime)
      {
         return ComputePassword(key, GetTimeStep(utcTime));
      }

      private long GetTimeStep(DateTime utcTime)
      {
         return (long)Math.Floor((utcTime - UNIX_EPOCH).TotalSeconds / Step);
      }

      /// <summary>
      /// HOTP (RFC 4226) of the time step counter: HMAC of the big-endian counter, dynamic truncation,
      /// modulo 10^Digits.
      /// </summary>
      private string ComputePassword(byte[] key, long counter)
      {
         byte[] message = new byte[8];
         for (int i = 7; i >= 0; i--)
         {
            message[i] = (byte)(counter & 0xFF);
            counter >>= 8;
         }
         byte[] hmac;
         using (HMAC algorithm = CreateHmac(Hash, key))
         {
            hmac = algorithm.ComputeHash(message);
         }
         int offset = hmac[hmac.Length - 1] & 0x0F;
         long binary = ((hmac[offset] & 0x7F) << 24) | (hmac[offset + 1] << 16) | (hmac[offset + 2] << 8) | hmac[offset + 3];
         long modulo = 1;
         for (int i = 0; i < Digits; i++)
         {
            modulo *= 10;
         }
         return (binary % modulo).ToString().PadLeft(Digits, '0');
      }

      /// <summary>
      /// The output length of the hash function in bytes, the key length RFC 4226 recommends.
      /// </summary>
      private static int DefaultKeyLength(HashMethod hash)
      {
         using (HMAC algorithm = CreateHmac(hash, new byte[0]))
         {
            return algorithm.HashSize / 8;
         }
      }

      private static HMAC CreateHmac(HashMethod hash, byte[] key)
      {
         switch (hash)
         {
            case HashMethod.SHA256:
               return new HMACSHA256(key);
            case HashMethod.SHA512:
               return new HMACSHA512(key);
            default:
               return new HMACSHA1(key);
         }
      }

      private static bool FixedTimeEquals(string expected, string actual)
      {
         byte[] first = Encoding.ASCII.GetBytes(expected);
         byte[] second = Encoding.ASCII.GetBytes(actual);
         int difference = first.Length ^ second.Length;
         for (int i = 0; i < first.Length && i < second.Length; i++)
         {
            difference |= first[i] ^ second[i];
         }
         return difference == 0;
      }

      /// <summary>
      /// Record that the code of a time step was used by a user and device; false if a code of this
      /// or a later step was accepted before.
      /// </summary>
      private static bool Consume(string identity, long step)
      {
         lock (mLastAcceptedSteps)
         {
            long lastStep;
            if (mLastAcceptedSteps.TryGetValue(identity, out lastStep) && step <= lastStep)
            {
               return false;
            }
            mLastAcceptedSteps[identity] = step;
            return true;
         }
      }

      #endregion
   }
}
