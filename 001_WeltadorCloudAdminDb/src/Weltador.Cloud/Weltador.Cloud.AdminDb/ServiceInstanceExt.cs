using System;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.AdminDb
{
   /// <summary>
   /// Provides extension methods for <see cref="ServiceInstance"/>.
   /// </summary>
   public static class ServiceInstanceExt
   {
      /// <summary>
      /// Returns the device approval usage provided by the customer.
      /// </summary>
      /// <param name="serviceInstance"></param>
      /// <returns></returns>
      public static DeviceApprovalUsage GetDeviceApproval(this ServiceInstance serviceInstance)
      {
         DeviceApprovalUsage usage = DeviceApprovalUsage.NotUsed;
         if (serviceInstance != null)
         {
            // If device_approval does not parse, TryParse sets usage to the enum's zero value, so
            // NotUsed is certain only for a null instance.
            Enum.TryParse<DeviceApprovalUsage>(serviceInstance.device_approval, out usage);
         }
         return usage;
      }

      /// <summary>
      /// Returns the owning customer id of the specified customer id. If the customer id is zero or no
      /// Organization with the specified 'weltador_customer_id' exists, zero will be returned.
      /// </summary>
      /// <param name="ods"></param>
      /// <param name="customerID"></param>
      /// <returns></returns>
      public static string ObtainOwningCustomerID(this OrganizationDataSource ods, string customerID)
      {
         if (ods == null)
            throw new ArgumentNullException("ods");

         // "0" serves as the no-owner value and is compared exactly. A null customerID is not
         // equal and goes on to the lookup.
         if ("0".Equals(customerID, StringComparison.Ordinal))
            return "0";

         var organization = ods.Get(customerID);
         // An unknown organization also maps to "0". Otherwise the customer is its own owner and
         // the input comes back unchanged.
         if (organization == null)
            return "0";

         return customerID;
      }

      /// <summary>
      /// Returns the service_order_id of the specified 'weltador_customer_id', creating a new one as necessary.
      /// </summary>
      /// <param name="sods"></param>
      /// <param name="customerID"></param>
      /// <returns></returns>
      public static int ObtainServiceOrderID(this ServiceOrderDataSource sods, string customerID)
      {
         if (sods == null)
            throw new ArgumentNullException("sods");

         // Lookup and insert are separate calls. An existing order is returned as is, and only a
         // missing one is created.
         ServiceOrder serviceOrder =sods.Get(customerID);
         if (serviceOrder == null )
         {
            //Create a new service order
             serviceOrder = ServiceOrder.CreateServiceOrder(0, customerID, "admin_contact_name", "admin_contact_email", 1, "customer_name");
             // Resolved through a fresh data source, so the order gets "0" when no organization
             // with this customer id exists.
             serviceOrder.owning_weltador_customer_id = ObtainOwningCustomerID(new OrganizationDataSource(), customerID);
             serviceOrder.service_order_status = "0";
             sods.Insert(serviceOrder);
         }

         // The id 0 given to the factory is not the result. The value is read from the entity
         // after Insert.
         return serviceOrder.service_order_id;
      }

      /// <summary>
      /// Returns the service_instance_id of the specified 'systemID', creating a new one as necessary.
      /// </summary>
      /// <param name="sids"></param>
      /// <param name="serviceOrderID"></param>
      /// <param name="systemID"></param>
      /// <param name="isTest"></param>
      /// <param name="status"></param>
      /// <returns></returns>
      public static int ObtainServiceInstanceID(this ServiceInstanceDataSource sids, int serviceOrderID, string systemID, byte isTest,string status)
      {
         if (sids == null)
            throw new ArgumentNullException("sids");

         // The lookup uses systemID alone, so serviceOrderID only applies to a new instance. An
         // existing instance is returned even if it sits under another order.
         ServiceInstance serviceInstance = sids.Get(systemID);
         if (serviceInstance == null)
         {
            serviceInstance = ServiceInstance.CreateServiceInstance(0, serviceOrderID, "installation_id", systemID, isTest, 1);
            // A null or empty status keeps the status the factory assigned.
            if (!string.IsNullOrEmpty(status))
            {
               serviceInstance.service_instance_status = status;
            }            
            sids.Insert(serviceInstance);
         }

         return serviceInstance.service_instance_id;
      }

      /// <summary>
      /// Returns the vendor_id of the specified Vendor 'vendorId', creating a new one as necessary.
      /// </summary>
      /// <param name="vds"></param>
      /// <param name="vendorId"></param>
      /// <param name="vendorName"></param>
      /// <returns></returns>
      public static string ObtainVendor(this VendorDataSource2 vds, string vendorId, string vendorName)
      {
         if (vds == null)
            throw new ArgumentNullException("vds");

         // vendorName is used only when creating. An existing vendor keeps its stored name.
         Vendor vendor = vds.Get(vendorId);
         if (vendor == null)
         {
            vendor = Vendor.CreateVendor(vendorId,vendorName);
            vds.Insert(vendor);
         }

         return vendor.vendor_id;
      }

      /// <summary>
      /// Creates a default cloud_app if it does not exist.
      /// </summary>
      /// <param name="cads"></param>
      /// <param name="appName"></param>
      /// <returns></returns>
      public static CloudApp ObtainCloudApp(this CloudAppDataSource cads, string appName)
      {
         if (cads == null)
            throw new ArgumentNullException("cads");

         CloudApp cloudApp = cads.Get2(appName);
         if (cloudApp == null)
         {
            // New apps are always attached to vendor id "weltador", which is itself created on
            // first use.
            cloudApp = CloudApp.CreateCloudApp(appName, ObtainVendor(new VendorDataSource2(), "weltador", "WELTADOR Touch Apps"));
            cads.Insert2(cloudApp);
         }
         return cloudApp;
      }

      /// <summary>
      /// Creates a default cloud_app_version if it does not exist.
      /// </summary>
      /// <param name="cavds"></param>
      /// <param name="appName"></param>
      /// <param name="version"></param>
      /// <returns></returns>
      public static CloudAppVersion ObtainCloudAppVersion(this CloudAppVersionDataSource cavds, string appName, string version)
      {
         if (cavds == null)
            throw new ArgumentNullException("cavds");

         CloudAppVersion cloudAppVersion = cavds.Get2(appName, version);
         if (cloudAppVersion == null)
         {
            // Creating a version can in turn create the app and the vendor, each through its own
            // new data source.
            cloudAppVersion = CloudAppVersion.CreateCloudAppVersion(ObtainCloudApp(new CloudAppDataSource(), appName).app_name, version, appName);
            // Only newly created versions get "Public". Existing ones keep their visibility.
            cloudAppVersion.visibility = "Public";
            cavds.Insert2(cloudAppVersion);
         }
         return cloudAppVersion;
      }

      /// <summary>
      /// Creates a default instance_app_configuration if it does not exist.
      /// <para>
      /// If the configuration is not provided in the method call, the default configuration of the application will be used.
      /// </para>
      /// </summary>
      /// <param name="iacds"></param>
      /// <param name="appName"></param>
      /// <param name="version"></param>
      /// <param name="serviceInstanceId"></param>
      /// <param name="acb"></param>
      /// <param name="enabled"></param>
      /// <param name="mandatoryTfa"></param>
      /// <returns></returns>
      public static InstanceAppConfiguration ObtainInstanceAppConfiguration(this InstanceAppConfigurationDataSource iacds, string appName, string version, int serviceInstanceId, AppConfigurationBase acb, bool enabled, bool mandatoryTfa)
      {
         if (iacds == null)
            throw new ArgumentNullException("iacds");

         // An existing configuration is returned untouched, and acb, enabled and mandatoryTfa are
         // then ignored.
         InstanceAppConfiguration instanceAppConfiguration = iacds.Get2(appName, version, serviceInstanceId);
         if (instanceAppConfiguration == null)
         {
            CloudAppVersion cloudAppVersion = ObtainCloudAppVersion(new CloudAppVersionDataSource(), appName, version);
            instanceAppConfiguration = InstanceAppConfiguration.CreateInstanceAppConfiguration(cloudAppVersion.app_name, cloudAppVersion.version, serviceInstanceId, CloudadminDataSource.NowUtc, true, mandatoryTfa);
            instanceAppConfiguration.enabled = enabled;
            // With no acb the configuration column is left as the factory set it.
            if (acb != null)
            {
               instanceAppConfiguration.configuration = acb.Serialize();
            }
            iacds.Insert2(instanceAppConfiguration);
         }
         return instanceAppConfiguration;
      }

      /// <summary>
      /// Creates a vendor application relationship if it does not exist.
      /// </summary>
      /// <param name="cavds"></param>
      /// <param name="serviceOrderId"></param>
      /// <param name="vendorId"></param>
      public static void ObtainCustomerApprovedVendor(this CustomerApprovedVendorDataSource cavds, int serviceOrderId, string vendorId)
      {
         if (cavds == null)
            throw new ArgumentNullException("cavds");

         // Inserts only when the service order and vendor pair is missing, so repeated calls add
         // nothing.
         if (!cavds.Exist(serviceOrderId, vendorId))
         {
            cavds.Insert2(new CustomerApprovedVendor() { service_order_id = serviceOrderId, vendor_id = vendorId });
         }
      }
   }
}
