/*
 * Issues a per-customer authentication challenge: 64 random bytes encrypted with the RSA public
 * key from the customer's uplink certificate. The token is cached under CustomerShortName, with
 * the plaintext kept in OriginalToken, which, unlike AuthenticationToken, carries no [Field]
 * attribute. While the cache still holds that entry, repeated Get calls return the same token
 * instead of minting a new one. UplinkAuthenticator.Put later reads the same cache entry to check
 * the client's decrypted reply.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Production;
using Weltador.Cloud.Production.Cache;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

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
            AdminDb.ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(CustomerShortName);

            if (serviceInstance == null)
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.ERROR_SYSTEM_DOES_NOT_EXIST, string.Format(Properties.Resources.ERROR_SYSTEM_DOES_NOT_EXIST, CustomerShortName));
            }

            if (serviceInstance.uplink_certificate == null)
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.AUTH_FAIL_INVALID_CERTIFICATE, Properties.Resources.ERROR_INVALID_CERTIFICATE);
            }

            UplinkAuthenticatorToken cachedToken = Weltador.Cloud.Production.Cache.CacheManager.DefaultCache.Get<UplinkAuthenticatorToken>(CustomerShortName);

            // A new challenge is created only when none is cached, so a client asking twice
            // receives the same encrypted bytes both times.
            if (cachedToken == null)
            {
                byte[] randomData = new byte[64];
                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
                rng.GetBytes(randomData);


                // The certificate is built from a copy of the stored bytes, not the array held on
                // the service instance.
                X509Certificate2 cert = new X509Certificate2(serviceInstance.uplink_certificate.Clone() as byte[]);
                RSACryptoServiceProvider customerPublicKey = (RSACryptoServiceProvider)cert.PublicKey.Key;

                cachedToken = new UplinkAuthenticatorToken();
                cachedToken.CustomerShortName = CustomerShortName;
                // OAEP padding (true) is used; the client must decrypt with its private key and
                // send the 64 bytes back as AuthenticationCode.
                cachedToken.AuthenticationToken = customerPublicKey.Encrypt(randomData, true);
                cachedToken.OriginalToken = randomData;
                Weltador.Cloud.Production.Cache.CacheManager.DefaultCache.Put<UplinkAuthenticatorToken>(CustomerShortName, cachedToken);

                customerPublicKey.Dispose();
            }


            return new ResourceList(cachedToken);
        }

        /// <summary>
        /// Looks up the certificate through ServiceInstanceDataSource and returns an empty array
        /// when it is null or has zero length; otherwise it returns the OAEP-encrypted token.
        /// </summary>
        private byte[] EncryptAuthenticationToken(string customerShortName, byte[] randomToken)
        {
            ServiceInstanceDataSource serviceInstanceSource = new ServiceInstanceDataSource();
            byte[] certByteArray = serviceInstanceSource.Get(customerShortName).uplink_certificate;

            if (certByteArray == null)
            {
                return new byte[0];
            }

            if (certByteArray.Length == 0)
            {
                return new byte[0];
            }

            X509Certificate2 cert = new X509Certificate2(certByteArray.Clone() as byte[]);
            RSACryptoServiceProvider customerPublicKey = (RSACryptoServiceProvider)cert.PublicKey.Key;

            randomToken = customerPublicKey.Encrypt(randomToken, true);
            customerPublicKey.Dispose();
            return randomToken;
        }
    }
}
