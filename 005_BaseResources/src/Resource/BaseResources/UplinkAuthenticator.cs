/*
 * Handles the second step of an uplink handshake, after a challenge has been issued by
 * UplinkAuthenticatorToken.Get, which caches it under the same CustomerShortName key read here.
 * Put looks up the customer's service instance and requires an uplink certificate. It then checks
 * the submitted AuthenticationCode against the cached plaintext challenge. On a match it creates a
 * fresh AES-256 key and IV and stores them, with the uplink URL, version and UTC connection time,
 * on the service instance. It returns both values encrypted with the certificate's RSA public key,
 * along with a new SessionID.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Production;
using Weltador.Cloud.Production.Cache;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Weltador.Cloud.BaseResources
{
    public class UplinkAuthenticator : Resource
    {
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

        public override ResourceList Put()
        {
            AdminDb.ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(CustomerShortName);

            if (serviceInstance == null)
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.ERROR_SYSTEM_DOES_NOT_EXIST, string.Format(Properties.Resources.ERROR_SYSTEM_DOES_NOT_EXIST, CustomerShortName));
            }

            if (serviceInstance.uplink_certificate == null)
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.AUTH_FAIL_INVALID_CERTIFICATE, Properties.Resources.ERROR_INVALID_CERTIFICATE);
            }

            //Validate Token
            UplinkAuthenticatorToken cachedToken = Weltador.Cloud.Production.Cache.CacheManager.DefaultCache.Get<UplinkAuthenticatorToken>(CustomerShortName);

            // A null cached token also fails here, so Put only succeeds after the token resource
            // has been fetched for this customer and is still in the cache.
            if (!ValidateToken(cachedToken))
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.AUTH_FAIL_INVALID_CERTIFICATE, Properties.Resources.ERROR_INVALID_TOKEN);
            }

            // Create session key
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
            // KeySize is set before GenerateKey so the generated key is 32 bytes; GenerateIV
            // produces a 16-byte IV, matching AES's 128-bit block size.
            aes.KeySize = 256;
            aes.GenerateKey();
            aes.GenerateIV();
            

            //Save session key
            serviceInstance.session_key = aes.Key;
            serviceInstance.session_iv = aes.IV;
            serviceInstance.uplink_url = UplinkURL;
            serviceInstance.uplink_version = UplinkVersion;
            serviceInstance.uplink_connection_time = DateTime.UtcNow;
            // The instance is saved before the key is encrypted, so the stored key and IV are the
            // same values returned to the caller.
            ProductionStorageUtil.SaveServiceInstance(serviceInstance);

            X509Certificate2 cert = new X509Certificate2(serviceInstance.uplink_certificate);
            RSACryptoServiceProvider customerPublicKey = (RSACryptoServiceProvider)cert.PublicKey.Key;

            //Return Session information
            SessionID = Guid.NewGuid().ToString();
            // Passing true selects OAEP padding, so only the holder of the certificate's private
            // key can recover the session key and IV.
            SessionKey = customerPublicKey.Encrypt(aes.Key, true);
            IV = customerPublicKey.Encrypt(aes.IV, true);
            customerPublicKey.Dispose();

            return new ResourceList(this);
        }

        /// <summary>
        /// Compares byte by byte and returns false on a null token, a null plaintext, a null code,
        /// a length mismatch or the first differing byte. For example, a 63-byte code against the
        /// 64-byte challenge fails at the length check.
        /// </summary>
        private bool ValidateToken(UplinkAuthenticatorToken uplinkAuthenticatorToken)
        {
            if (uplinkAuthenticatorToken == null || uplinkAuthenticatorToken.OriginalToken == null || AuthenticationCode == null)
            {
                return false;
            }

            if (AuthenticationCode.Length != uplinkAuthenticatorToken.OriginalToken.Length)
            {
                return false;
            }

            for (int i = 0; i < AuthenticationCode.Length; i++)
            {
                if (AuthenticationCode[i] != uplinkAuthenticatorToken.OriginalToken[i])
                {
                    return false;
                }
            }
            return true;
        }

    }
}
