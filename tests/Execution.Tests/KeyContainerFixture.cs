using System;
using System.Security.Cryptography;
using System.Text;

namespace Weltador.Cloud.Scripting.Execution.Tests
{
   /// <summary>
   /// An RSA key container of its own in the machine key store, as the server holds one per system: the
   /// client encrypts the password with its public key, 012 decrypts it with the container. Removed afterwards.
   /// </summary>
   public sealed class KeyContainerFixture : IDisposable
   {
      private readonly RSAParameters mPublicKey;

      public KeyContainerFixture()
      {
         KeyContainerName = "Execution.Tests." + Guid.NewGuid().ToString("N");
         // The container lives in the machine key store, under a name new to each fixture.
         using (RSACryptoServiceProvider container = new RSACryptoServiceProvider(2048, ContainerParameters()))
         {
            // the key is made by the first use: on Mono, turning persistence on saves the key held at that moment
            mPublicKey = container.ExportParameters(false);
            container.PersistKeyInCsp = true;
         }
      }

      public string KeyContainerName { get; private set; }

      /// <summary>The authentication token a client sends: the password encrypted with the public key (OAEP), Base64.</summary>
      public string Encrypt(string password)
      {
         // This provider holds only the public key. Decrypting needs the named container.
         using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
         {
            rsa.ImportParameters(mPublicKey);
            // With a 2048-bit key and OAEP (SHA-1), a password may be at most 214 bytes of UTF-8
            // (256 - 42).
            return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(password), true));
         }
      }

      public void Dispose()
      {
         using (RSACryptoServiceProvider container = new RSACryptoServiceProvider(ContainerParameters()))
         {
            // Turning persistence off before Clear deletes the container from the machine key
            // store.
            container.PersistKeyInCsp = false;
            container.Clear();
         }
      }

      private CspParameters ContainerParameters()
      {
         return new CspParameters() { KeyContainerName = KeyContainerName, Flags = CspProviderFlags.UseMachineKeyStore };
      }
   }
}
