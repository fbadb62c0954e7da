/*
 * Checks the two encryption paths that share one RSA key. A password stored with the TAS
 * certificate helpers decrypts back, non-ASCII characters included. A client-style OAEP encryption
 * with the certificate's public key decrypts through the key container that the shared fixture
 * fills with the same private key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Weltador.Cloud.Utils;
using Xunit;

namespace Weltador.Cloud.Utils.Tests
{
   public class EncryptionUtilsTests : IClassFixture<TasCertificateFixture>
   {
      private readonly TasCertificateFixture mFixture;

      public EncryptionUtilsTests(TasCertificateFixture fixture)
      {
         mFixture = fixture;
      }

      [Fact]
      public void StoredPasswordEncryptedWithTasCertificateDecryptsBack()
      {
         // 014 ServiceInstanceDetail / 015 installer store it, 008 OnPremiseUplink reads it back
         string cipher = EncryptionUtils.EncryptStringWithTASCert("Sécret^42");

         // The cipher must differ from the plain text, and the round trip must restore every
         // character, including the accented one.
         Assert.NotEqual("Sécret^42", cipher);
         Assert.Equal("Sécret^42", EncryptionUtils.DecryptStringWithTASCert(cipher));
      }

      [Fact]
      public void PasswordEncryptedByClientDecryptsWithServerKeyContainer()
      {
         // 006 CloudConnection.CreateAuthenticationToken encrypts with the system certificate ...
         byte[] utf8 = Encoding.UTF8.GetBytes("Sécret^42");
         // Encrypts the UTF-8 bytes with OAEP (true), then Base64-encodes them, as a client token
         // is built.
         string token = Convert.ToBase64String(((RSACryptoServiceProvider)mFixture.Certificate.PublicKey.Key).Encrypt(utf8, true));

         // ... 012 FndConnectionFactory.DecryptPassword decrypts with the key container of the system
         byte[] password = EncryptionUtils.Asymetric.Decrypt(mFixture.KeyContainerName, token);

         Assert.Equal("Sécret^42", Encoding.UTF8.GetString(password));
      }
   }
}
