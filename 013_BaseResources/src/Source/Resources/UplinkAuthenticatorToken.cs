/*
 * Hands out the uplink authentication token for a service instance, encrypted with the RSA public
 * key of the instance's uplink certificate. The token is created and stored on the first request
 * and reused after that. UplinkAuthenticator.Put later compares its AuthenticationCode with this
 * same stored token.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.BaseResources.Properties;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Production;

namespace Weltador.Cloud.BaseResources
{
   public class UplinkAuthenticatorToken : Resource
   {
      [Field]
      public string CustomerShortName { get; set; }

      [Field]
      public byte[] AuthenticationToken { get; set; }

      public byte[] OriginalToken { get; set; }

      public override ResourceList Get(int pageSize, int page)
      {
         ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(CustomerShortName);
         if (serviceInstance == null)
         {
            throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.Unauthorized, String.Format(Resources.ERROR_SYSTEM_DOES_NOT_EXIST, CustomerShortName));
         }
         if (serviceInstance.uplink_certificate == null)
         {
            throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.InvalidToken, Resources.ERROR_CERTIFICATE_NOT_SET);
         }

         byte[] uplinkToken = ProductionStorageUtil.GetUplinkToken(CustomerShortName);
         // A 64-byte random token is made and stored only when GetUplinkToken returns none;
         // otherwise the stored token is encrypted again and returned.
         if (uplinkToken == null)
         {
            uplinkToken = new byte[64];
            using (RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider())
            {
               rngCsp.GetBytes(uplinkToken);
            }
            ProductionStorageUtil.NewUplinkSession(CustomerShortName, uplinkToken);
         }
         X509Certificate2 cert = new X509Certificate2(serviceInstance.uplink_certificate);

         using (RSACryptoServiceProvider provider = (RSACryptoServiceProvider)cert.PublicKey.Key)
         {
            // A new instance is returned rather than this. It carries the token encrypted with
            // OAEP padding and the plain token in OriginalToken, which, unlike the other two
            // properties, has no [Field] attribute.
            UplinkAuthenticatorToken authenticatorToken = new UplinkAuthenticatorToken()
            {
               CustomerShortName = this.CustomerShortName,
               AuthenticationToken = provider.Encrypt(uplinkToken, true),
               OriginalToken = uplinkToken
            };
            return new ResourceList(authenticatorToken);
         }         
      }
   }
}
