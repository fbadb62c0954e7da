/*
 * Opens an uplink session for a service instance. Put checks that the instance exists and has a
 * certificate, and that AuthenticationCode matches the stored uplink token, the same one
 * UplinkAuthenticatorToken hands out. It then generates an AES-256 key and IV and stores them on
 * the instance with the uplink URL, version and connection time. It returns them encrypted with
 * the RSA public key of the instance's certificate, together with a new SessionID.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.AppBase;
using Weltador.Cloud.BaseResources.Properties;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Production;


namespace Weltador.Cloud.BaseResources
{
   public class UplinkAuthenticator : Resource
   {

      #region [Fields]

      [Field]
      public string CustomerShortName { get; set; }

      [Field]
      public byte[] AuthenticationCode { get; set; }

      [Field]
      public string UplinkURL { get; set; }

      [Field]
      public string UplinkVersion { get; set; }
       

      [Field]
      public string SessionID { get; set; }

      [Field]
      public byte[] SessionKey { get; set; }

      [Field]
      public byte[] IV { get; set; }
      #endregion

      public override ResourceList Put()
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

         if (!ValidateToken(uplinkToken))
            throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.InvalidToken, Resources.ERROR_INVALID_TOKEN);


         byte[] key;
         byte[] iv;

         // AesCryptoServiceProvider has a 128-bit block size, so the IV is 16 bytes while the
         // 256-bit key is 32 bytes.
         using (AesCryptoServiceProvider provider = new AesCryptoServiceProvider())
         {
            provider.KeySize = 256;
            provider.GenerateKey();
            provider.GenerateIV();
            key = provider.Key;
            iv = provider.IV;
         }
         
         // The plain session key and IV are saved on the instance before anything is returned, so
         // the stored instance holds the same values the caller receives in encrypted form.
         serviceInstance.session_key = key;
         serviceInstance.session_iv = iv;
         serviceInstance.uplink_url = this.UplinkURL;
         serviceInstance.uplink_version = this.UplinkVersion;
         serviceInstance.uplink_connection_time = AdminDb.CloudadminDataSource.NowUtc;
         ProductionStorageUtil.SaveServiceInstance(serviceInstance);

         X509Certificate2 cert = new X509Certificate2(serviceInstance.uplink_certificate);

         // Passing true to Encrypt selects OAEP padding for both the key and the IV.
         using (RSACryptoServiceProvider provider = (RSACryptoServiceProvider)cert.PublicKey.Key)
         {
            // SessionID is a fresh GUID and is not written to the instance in this method.
            SessionID = Guid.NewGuid().ToString();
            SessionKey = provider.Encrypt(key, true);
            IV = provider.Encrypt(iv, true);                     
         }
                  
         return new ResourceList(this);
      }

      bool ValidateToken(byte[] uplinkToken)
      {
         // A missing stored token, a missing code or any difference in length fails. Otherwise the
         // bytes must match one for one, and the loop stops at the first difference.
         if (uplinkToken == null || AuthenticationCode == null || AuthenticationCode.Length != uplinkToken.Length)
            return false;
         for (int i = 0; i < AuthenticationCode.Length; i++)
         {
            if (AuthenticationCode[i] != uplinkToken[i])
            {
               return false;
            }
         }
         return true;
      }
   }
}
