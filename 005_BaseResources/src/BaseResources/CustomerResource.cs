/*
 * Looks up the service instance registered under ShortName and returns its uplink certificate
 * together with the public key read from that certificate. A missing instance does not throw; it
 * is reported through CloudError, and the resource is still returned.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Production;
using Weltador.Fnd.Data;
using System.Security.Cryptography.X509Certificates;
using Weltador.Cloud.BaseResources.Properties;

namespace Weltador.Cloud.BaseResources
{
   public class CustomerResource : Weltador.Cloud.ObjectModel.Resource
   {
      [Field]
      public string ShortName { get; set; }
      [Field]
      public byte[] Certificate { get; set; }
      [Field]
      public byte[] PublicKey { get; set; }
      /// <summary>
      /// Carries a lookup failure back to the caller and stays null when the system is found.
      /// </summary>
      [Field(IgnoreInServerCalls = true, IgnoreInAttr = true)]
      
      public CloudStatusResource CloudError { get; set; }

      public override ResourceList Get(int pageSize, int page)
      {
         ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(ShortName);
         if (instance == null)
         {
            CloudError = new CloudStatusResource(this,"ApplicationError",string.Format(Resources.ERROR_SYSTEM_DOES_NOT_EXIST, ShortName));
            return new ResourceList(this);
         }
         X509Certificate2 cert = new X509Certificate2(instance.uplink_certificate);
         PublicKey = cert.GetPublicKey();
         Certificate = instance.uplink_certificate;
         return new ResourceList(this);
      }
   }
}
