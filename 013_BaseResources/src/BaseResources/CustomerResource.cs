/*
 * Looks up a service instance by its short name and returns the uplink certificate stored for it,
 * together with that certificate's public key. A missing instance is reported inside the result
 * through CloudError instead of by throwing, so callers need to check that field to tell failure
 * from success.
 */
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.AppBase;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Production;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    Plain customer resource
    /// </summary>
    /// <remarks>
    /// <para>FNDMOB 3.0</para>
    /// <para>Method: GET</para>
    /// <para>Example usage on URL:</para>
    /// <code>localhost:49224/resource/BaseResources/CustomerResource/?IH_Util_Culture={cultureName}&amp;ShortName={shortName}&amp;Certificate={certificate}&amp;PublicKey={publicKey}</code>
    /// </remarks>
    /// <internal>
    /// Api_URL 'localhost:49224/resource/BaseResources/CustomerResource/?IH_Util_Culture={cultureName}&amp;ShortName={shortName}&amp;Certificate={certificate}&amp;PublicKey={publicKey}'
    /// Api_URL 'https://{hostname}/{instance}/resource/BaseResources/CustomerResource/?IH_Util_Culture={cultureName}&amp;ShortName={shortName}&amp;Certificate={certificate}&amp;PublicKey={publicKey}'
    /// Remote_URL 'remote_system/BaseResources/CustomerResource/?IH_Util_Culture={cultureName}&amp;ShortName={shortName}&amp;Certificate={certificate}&amp;PublicKey={publicKey}'
    /// </internal>
    public class CustomerResource : Resource
    {
        /// <summary>
        /// Lookup key for the service instance; it is an input and is echoed back in the returned
        /// resource.
        /// </summary>
        [FieldAttribute]
        public string ShortName { get; set; }
        [FieldAttribute]
        public byte[] Certificate { get; set; }
        [FieldAttribute]
        public byte[] PublicKey { get; set; }

        /// <summary>
        ///    Status for a cloud error
        /// </summary>
        /// <ParameterType IsCloudStatus="true">Weltador.Cloud.ObjectModel.CloudStatusResource</ParameterType>
        [FieldAttribute(IgnoreInServerCalls = true, IgnoreInAttr = true)]
        public CloudStatusResource CloudError { get; set; }

        public override ResourceList Get(int pageSize, int page)
        {
            AdminDb.ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(ShortName);
            
            // With no instance, the certificate fields stay as they came in and the resource is
            // returned with CloudError set.
            if (instance == null)
            {
                CloudError = new CloudStatusResource(this, "ApplicationError", string.Format(Properties.Resources.ERROR_SYSTEM_DOES_NOT_EXIST, ShortName));

                return new ResourceList(this);
            }
            // The stored bytes are parsed as an X.509 certificate; malformed bytes throw a
            // CryptographicException before either output field is set.
            var cert = new X509Certificate2(instance.uplink_certificate);
            // GetPublicKey returns only the raw public key bytes, not the whole certificate.
            PublicKey = cert.GetPublicKey();
            Certificate = instance.uplink_certificate;

            return new ResourceList(this);
        }
    }
}
