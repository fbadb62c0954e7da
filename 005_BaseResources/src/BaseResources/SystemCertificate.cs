/*
 * Registers customer systems and reports their registration state. Get looks up the service
 * instance for SystemID and, when CustomerID is given, checks it against the customer's service
 * order to set Status or reject the request. Put validates the input, requires a registered
 * customer, inserts a new instance in PendingValidation state and mails the contacts. Status
 * values come from CloudAdminUtil.ServiceInstanceStatus, and storage goes through
 * ProductionStorageUtil and ServiceOrderHandler.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.BaseResources.Properties;
using Weltador.Cloud.Production;
using System;
using System.Security.Cryptography.X509Certificates;
using Weltador.Cloud.ObjectModel.Exceptions;
using System.Text.RegularExpressions;

namespace Weltador.Cloud.BaseResources
{
   public class SystemCertificate : Weltador.Cloud.ObjectModel.Resource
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
         return string.Format(Resources.ERROR_MANDATORY_FIELD, name);
      }

      public override ObjectModel.ResourceList Get(int pageSize, int page)
      {
         ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(SystemID);
         // An unknown system is an error only when no customer is named. With a customer named,
         // the call returns a status instead: CustomerNotRegistered when there is no order,
         // NotRegistered when there is one.
         if (instance == null)
         {
            if (!String.IsNullOrEmpty(CustomerID))
            {
               ServiceOrder order = ServiceOrderHandler.GetOrder(CustomerID);

               if (order == null)
               {
                  Status = CloudAdminUtil.ServiceInstanceStatus.CustomerNotRegistered;
               }
               else
               {
                  Status = CloudAdminUtil.ServiceInstanceStatus.NotRegistered;
               }
            }
            else
            {
               throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.RequestAuthorizationFailedException, String.Format(Resources.ERROR_SYSTEM_DOES_NOT_EXIST, SystemID));
            }
         }
         else
         {
            if (!String.IsNullOrEmpty(CustomerID))
            {
               ServiceOrder order = ServiceOrderHandler.GetOrder(CustomerID);
               // A system registered under a different service order is refused, and so is a
               // customer without an order. Status is set before the throw, but the resource is
               // not returned.
               if (order == null || order.service_order_id != instance.service_order_id)
               {
                  Status = CloudAdminUtil.ServiceInstanceStatus.SystemForOtherCustomer;
                  string error = String.Format(Resources.ERROR_SYSTEM_FOR_OTHER_CUSTOMER, SystemID);
                  throw new CloudResourceException(CloudResourceException.ErrorType.ValidationError, error);
               }
            }
            Certificate = instance.uplink_certificate;
            // For a system that passes the customer check, Status is derived from the stored
            // instance by CloudAdminUtil.
            Status = CloudAdminUtil.GetStatus(instance);
         }
         return new ResourceList(this);
      }

      public override ObjectModel.ResourceList Put()
      {
         string message = null;
         // These checks only record a message; nothing is thrown until every check, including the
         // format check, has run.
         if (Certificate == null)
         {
            message = MandatoryFieldError("Certificate");
         }
         if (String.IsNullOrEmpty(SystemID))
         {
            message = MandatoryFieldError("SystemID");
         }
         if (String.IsNullOrEmpty(CustomerID))
         {
            message = MandatoryFieldError("CustomerID");
         }
         if (String.IsNullOrEmpty(InstallationID))
         {
            message = MandatoryFieldError("InstallationID");
         }
         ////Check that system id is format: [installation_id].[short_name].[cloud_url]
         Regex valid = new Regex("^\\w+\\.\\w+\\.\\w+.");
         // A null SystemID is matched as an empty string, so the regex never sees null. For
         // example, "inst.short.cloud.net" matches and "inst.short" does not.
         var match = valid.Match(SystemID ?? string.Empty);
         if (!match.Success)
         {
            message = String.Format(Resources.ERROR_SYSTEM_ID_FORMAT, SystemID);
         }
         if (!String.IsNullOrEmpty(message))
         {
            throw new CloudResourceException(CloudResourceException.ErrorType.ValidationError, message);
         }
         
         ServiceOrder order = ServiceOrderHandler.GetOrder(CustomerID);
         // An unknown customer is not an error: Put returns with Status CustomerNotRegistered and
         // stores nothing.
         if (order == null)
         {
            Status = CloudAdminUtil.ServiceInstanceStatus.CustomerNotRegistered;
            return new ResourceList(this);
         }
         ServiceInstanceDataSource sds = new ServiceInstanceDataSource();
         
         ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(SystemID);
         if (instance == null)
         {            
            // The new row links the system to the customer's service order and starts in
            // PendingValidation with rowversion 1.
            instance = new ServiceInstance()
            {
                service_order_id = order.service_order_id,
                cloud_installation_id = SystemID,
                weltador_installation_id = InstallationID,
                uplink_certificate = Certificate,
                service_instance_status = CloudAdminUtil.ServiceInstanceStatus.PendingValidation.ToString(),
                rowversion = 1
            };
            sds.Insert(instance);
            // The insert has already happened at this point, so a mail failure is only traced and
            // the registration still succeeds.
            try
            {
               Status = CloudAdminUtil.ServiceInstanceStatus.PendingValidation;
               var mh = new MailHelper();
               mh.SendSystemRegistrationMail(SystemID, order.cust_tech_contact_name, order.cust_tech_contact_email, order.weltador_tech_contact_email);           
            }
            catch (Exception e)
            {
               System.Diagnostics.Trace.TraceError(e.Message + (e.InnerException != null ? ", " + e.InnerException.Message : ""));
            }         
         }
         else
         {
            // An existing system is never overwritten, so registering the same SystemID twice
            // fails.
            throw new CloudResourceException(CloudResourceException.ErrorType.ValidationError, string.Format(Resources.ERROR_SYSTEM_EXIST, SystemID));
         }
         return new ResourceList(this);
      }      
   }
}
