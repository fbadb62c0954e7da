/*
 * Looks up and registers systems, stored as service instances, for customers. Get reads the
 * service instance stored for SystemID and, when CustomerID is given, checks it against that
 * customer. It then returns the instance's uplink certificate and status, and reports a missing
 * system or customer through Status or an exception, depending on the case. Put validates the
 * mandatory fields and the SystemID format and requires that the customer exists. It inserts a new
 * instance in the RegPending state and sends a registration mail, and it refuses any SystemID that
 * already has an instance.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.AppBase;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Production;
using System;
using Weltador.Cloud.BaseResources.Properties;
using System.Text.RegularExpressions;

namespace Weltador.Cloud.BaseResources
{
   public class SystemCertificate : Resource
   {    
      [Field]
      public string SystemID { get; set; }

      [Field]
      public byte[] Certificate { get; set; }

      [Field]
      public string CustomerID { get; set; }

      [Field]
      public string InstallationID { get; set; }

      [Field]
      public CloudAdminUtil.ServiceInstanceStatus Status { get; set; }

      private string MandatoryFieldError(string name)
      {
         return String.Format(Resources.ERROR_MANDATORY_FIELD, name);
      }

      public override ResourceList Get(int pageSize, int page)
      {
         ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(SystemID);
         // With no instance, a caller who gave CustomerID gets a Status instead of an error:
         // CustomerDoesNotExist if that customer is unknown, otherwise SystemDoesNotExist, and
         // Certificate stays unset. Without CustomerID the call fails as unauthorized.
         if (serviceInstance == null)
         {
            if (!String.IsNullOrEmpty(CustomerID))
            {
               ServiceOrderDataSource dataSource = new ServiceOrderDataSource();
               var customer = dataSource.Get(CustomerID);
               if (customer == null)
                  Status = CloudAdminUtil.ServiceInstanceStatus.CustomerDoesNotExist;
               else
                  Status = CloudAdminUtil.ServiceInstanceStatus.SystemDoesNotExist;
            }
            else
            {
               throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.Unauthorized, String.Format(Resources.ERROR_SYSTEM_DOES_NOT_EXIST, SystemID));
            }
         }
         else
         {
            if (!String.IsNullOrEmpty(CustomerID))
            {
               ServiceOrderDataSource dataSource = new ServiceOrderDataSource();
               // Here the order is looked up by the instance's service_order_id, and its
               // weltador_customer_id must equal CustomerID. Status is set to
               // SystemForOtherCustomer before the exception is thrown.
               var customer = dataSource.Get(serviceInstance.service_order_id);
               if (customer == null || customer.weltador_customer_id != CustomerID)
               {
                  Status = CloudAdminUtil.ServiceInstanceStatus.SystemForOtherCustomer;
                  string msg = String.Format(Resources.ERROR_SYSTEM_FOR_OTHER_CUSTOMER, SystemID);
                  throw new CloudResourceException(CloudResourceException.ErrorType.UnprocessableEntity, msg);
               }
            }
            // Reached when the instance exists and either no CustomerID was given or it matched.
            Certificate = serviceInstance.uplink_certificate;
            Status =  CloudAdminUtil.GetStatus(serviceInstance);
         }
         return new ResourceList(this);
      }

      public override ResourceList Put()
      {
         string msg = null;
         // Each failing check overwrites msg, so when several fail only the last one's message is
         // thrown. For example, a missing Certificate and a missing InstallationID report only
         // InstallationID.
         if (Certificate == null)
         {
            msg = MandatoryFieldError("Certificate");           
         }
         if (String.IsNullOrEmpty(SystemID))
            msg = MandatoryFieldError("SystemID");
         if (String.IsNullOrEmpty(CustomerID))
            msg = MandatoryFieldError("CustomerID");
         if (String.IsNullOrEmpty(InstallationID))
            msg = MandatoryFieldError("InstallationID");

         // Requires three runs of word characters joined by dots, followed by at least one more
         // character. So "plant.line.unit1" passes and "a.b" fails; an empty SystemID is left to
         // the mandatory check above.
         Regex systemIDRegex = new Regex(@"^\w+\.\w+\.\w+.");
         if (!String.IsNullOrEmpty(SystemID) && !systemIDRegex.Match(SystemID).Success)
         {
            msg = String.Format(Resources.ERROR_SYSTEM_ID_FORMAT, SystemID);
         }

         if (!String.IsNullOrEmpty(msg))
         {
            throw new CloudResourceException(CloudResourceException.ErrorType.UnprocessableEntity, msg);
         }
         
         // Validate that this customer is in DB
         ServiceOrderDataSource soDataSource = new ServiceOrderDataSource();
         var customer = soDataSource.Get(CustomerID);
         // An unknown customer is not an error here: Put returns with Status CustomerDoesNotExist
         // and stores nothing.
         if (customer == null)
         {
            Status = CloudAdminUtil.ServiceInstanceStatus.CustomerDoesNotExist;
            return new ResourceList(this);
         }
               
         ServiceInstanceDataSource dataSource = new ServiceInstanceDataSource();
         ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(SystemID);
         if (serviceInstance == null)
         {
            // The new instance takes the customer's service_order_id, uses SystemID as
            // cloud_installation_id, and starts at RegPending with rowversion 1.
            serviceInstance = new ServiceInstance()
            {
               service_order_id = customer.service_order_id,
               cloud_installation_id = SystemID,
               weltador_installation_id = InstallationID,
               uplink_certificate = Certificate,
               service_instance_status = CloudAdminUtil.ServiceInstanceStatus.RegPending.ToString(),
               rowversion = 1
            };
            dataSource.Insert(serviceInstance);
            // Insert has already run, so a failed mail is only traced, and the stored instance and
            // the RegPending status still stand.
            try
            {
               Status = CloudAdminUtil.ServiceInstanceStatus.RegPending;
               MailHelper mailHelper = new MailHelper();
               mailHelper.SendSystemRegistrationMail(SystemID, customer.cust_tech_contact_name, customer.cust_tech_contact_email, customer.weltador_tech_contact_email);
            }
            catch (Exception e)
            {
               System.Diagnostics.Trace.TraceError(e.Message + (e.InnerException != null ? ", " + e.InnerException.Message : ""));
            }
         }
         else
         {
            // A SystemID that already has an instance is rejected, so Put never replaces a stored
            // certificate.
            throw new CloudResourceException(CloudResourceException.ErrorType.UnprocessableEntity, String.Format(Resources.ERROR_SYSTEM_EXIST, SystemID));
         }
              
         return new ResourceList(this);
      }      
   }
}
