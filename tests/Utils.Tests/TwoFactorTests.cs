/*
 * Each test registers a TOTP key together with a PIN through KeyServices, encrypted with a key and
 * IV derived from fixed values plus the user name. Signing in derives both again, decrypts the
 * data, and lets the authenticator taken from it check the code, which is the PIN followed by the
 * current password. The remaining tests check generated passwords against the standard's test
 * vectors and Base32 encoding.
 */
using System;
using System.Text;
using Weltador.Cloud.Utils;
using Xunit;

namespace Weltador.Cloud.Utils.Tests
{
   /// <summary>
   /// Registration as 013 TfaRegistry.Put stores it, sign-in as 008 ProductionStorageUtil.AuthenticateCode checks it.
   /// </summary>
   public class TwoFactorTests
   {
      private const string PIN = "4711";

      private static byte[] Register(TotpAuthenticator totp, byte[] key, string userName)
      {
         // GetData packs the authenticator, its key and the PIN into the data that gets encrypted.
         byte[] data = KeyServices.GetData(totp, key, PIN);
         return KeyServices.Encrypt(data, KeyServices.DeriveKey(7, "TestApp", userName, "device-1"), KeyServices.DeriveIV(7, "TestApp", userName, "device-1"));
      }

      private static bool SignIn(byte[] cipher, string userName, string code)
      {
         var iv = KeyServices.DeriveIV(7, "TestApp", userName, "device-1");
         var key = KeyServices.DeriveKey(7, "TestApp", userName, "device-1");
         var data = KeyServices.Decrypt(cipher, key, iv);
         var auth = KeyServices.ExtractAuthenticator(data);
         // The 7, app, user and device arguments must match those used in Register; any change
         // derives another key and IV.
         return auth.CheckCode(data, code, 7, "TestApp", userName, "device-1");
      }

      [Fact]
      public void CodeOfAuthenticatorIsAccepted()
      {
         TotpAuthenticator totp = new TotpAuthenticator(HashMethod.SHA256, 0, 0, 0, false);
         byte[] key = totp.GenerateKey();
         byte[] cipher = Register(totp, key, "ALICE");

         // With SHA256 the generated key is 32 bytes.
         Assert.Equal(32, totp.KeyLength);
         Assert.True(SignIn(cipher, "ALICE", PIN + totp.GetPassword(key, DateTime.UtcNow)));
      }

      [Fact]
      public void WrongExpiredOrPinlessCodeIsRefused()
      {
         TotpAuthenticator totp = new TotpAuthenticator(HashMethod.SHA1, 30, 6, 0, false);
         byte[] key = totp.GenerateKey();
         byte[] cipher = Register(totp, key, "BOB");
         string password = totp.GetPassword(key, DateTime.UtcNow);
         // The wrong code adds 1 to the last digit modulo 10 (for example "123459" becomes
         // "123450"), so it differs in that one digit only; this relies on the 6-digit passwords
         // that this constructor produces.
         string wrong = password.Substring(0, 5) + (char)('0' + (password[5] - '0' + 1) % 10);

         Assert.False(SignIn(cipher, "BOB", PIN + wrong));
         // A password from two 30-second steps ago is refused, as is the bare password without the
         // PIN.
         Assert.False(SignIn(cipher, "BOB", PIN + totp.GetPassword(key, DateTime.UtcNow.AddSeconds(-2 * 30))));
         Assert.False(SignIn(cipher, "BOB", password));
      }

      [Fact]
      public void OneTimeCodeIsAcceptedOnlyOnce()
      {
         TotpAuthenticator totp = new TotpAuthenticator(HashMethod.SHA512, 0, 8, 0, true);
         byte[] key = totp.GenerateKey();
         byte[] cipher = Register(totp, key, "CAROL");
         string code = PIN + totp.GetPassword(key, DateTime.UtcNow);

         Assert.True(SignIn(cipher, "CAROL", code));
         // The identical code is refused the second time.
         Assert.False(SignIn(cipher, "CAROL", code));
      }

      [Theory]
      [InlineData(HashMethod.SHA1, "12345678901234567890", "94287082")]
      [InlineData(HashMethod.SHA256, "12345678901234567890123456789012", "46119246")]
      [InlineData(HashMethod.SHA512, "1234567890123456789012345678901234567890123456789012345678901234", "90693936")]
      public void PasswordsMatchRfc6238TestVectors(HashMethod hash, string seed, string expected)
      {
         TotpAuthenticator totp = new TotpAuthenticator(hash, 30, 8, 0, false);

         // 59 seconds after the epoch with 30-second steps gives counter 1. The seeds are 20, 32
         // and 64 bytes, one for each hash.
         Assert.Equal(expected, totp.GetPassword(Encoding.ASCII.GetBytes(seed), new DateTime(1970, 1, 1, 0, 0, 59, DateTimeKind.Utc)));
      }

      [Fact]
      public void SecretIsBase32AsInRfc4648()
      {
         // The 6 bytes of "foobar" are 48 bits, which take 10 Base32 characters; the expected text
         // has no '=' padding.
         Assert.Equal("MZXW6YTBOI", Base32Encoder.GetString(Encoding.ASCII.GetBytes("foobar")));
      }
   }
}
