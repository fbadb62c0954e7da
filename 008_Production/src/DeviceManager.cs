/*
 * Enforces per-app device approval for a system. ValidateDevice returns normally when the device
 * may proceed and throws CloudAuthorizationException when it is pending or rejected. A client's
 * first attempt creates a pending device register record and can send a registration mail. Later
 * attempts can resend that mail while the record is pending, and a rejected device gets a
 * rejection mail once. Approve and Reject let an administrator change the stored status.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Base.Properties;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using System;

namespace Weltador.Cloud.Production
{
   public static class DeviceManager
   {

      /// <summary>
      /// Recorded in created_by and updated_by for changes made by this class rather than by a
      /// user.
      /// </summary>
      private static string SystemUser
      {
         get
         {
            return "System";
         }
      }

      private static void SendRegistrationMail(string systemID)
      {
         var deviceRegisterMailHandler = new DeviceRegisterMailHandler();
         deviceRegisterMailHandler.SendAppDevicePendingApprovalMail(systemID);
      }

      /// <summary>
      /// Returns without checking when the system has no approval configuration for the app or
      /// approval is not required. The device register is keyed by service instance, app name,
      /// device id and user, so the same device used by another user needs its own approval.
      /// </summary>
      private static void ValidateAppBased(ServiceInstance serviceInstance, ClientInfo clientInfo, string userID)
      {
         string systemID = serviceInstance.cloud_installation_id;

         InstanceAppApprovalConfiguration insAppApprovalCon = ProductionStorageUtil.GetInstanceAppApprovalConfiguration(serviceInstance.service_instance_id, clientInfo.AppName);
         if (insAppApprovalCon == null || !insAppApprovalCon.approval_required)
            return;

         InstanceAppDeviceRegister insAppDeviceRegister = ProductionStorageUtil.GetInstanceAppDeviceRegister(serviceInstance.service_instance_id, clientInfo.AppName, clientInfo.ApplicationId, userID);
         // First attempt: the record is saved as pending before any mail goes out, so it exists
         // even if mailing fails. It is saved a second time with the mail timestamp only when the
         // instance is set to send registration mails. This call always ends in an exception.
         if (insAppDeviceRegister == null)
         {
            bool mailSend = ProductionStorageUtil.SendDeviceRegistrationMail(serviceInstance.service_instance_id);
            insAppDeviceRegister = new InstanceAppDeviceRegister { service_instance_id = serviceInstance.service_instance_id, app_name = clientInfo.AppName, device_id = clientInfo.ApplicationId, user_id = userID, created = CloudadminDataSource.NowUtc, created_by = SystemUser, status = DeviceApprovalStatus.PendingApproval.ToString(), client_platform = clientInfo.OS, client_information = string.Format("OS: {0} - {1}. Client Version: {2}." , clientInfo.OS , clientInfo.OSversion ,clientInfo.AppVersion) };
            ProductionStorageUtil.SaveInstanceAppDeviceRegister(insAppDeviceRegister);
            if (mailSend)
            {
               SendRegistrationMail(systemID);
               insAppDeviceRegister.registration_mail_sent = CloudadminDataSource.NowUtc;
               ProductionStorageUtil.SaveInstanceAppDeviceRegister(insAppDeviceRegister);
            }
            throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.AppPendingApproval, Resources.APP_DEVICE_REGISTRATION_REQUEST_SENT);
         }

         // Only Approved returns normally among the listed statuses. Any status not listed also
         // falls through and lets the call return.
         switch (insAppDeviceRegister.GetApprovalStatus())
         {
            case DeviceApprovalStatus.PendingApproval:
               PendingApprovalResponse(insAppDeviceRegister, systemID);               
               break;
            case DeviceApprovalStatus.Approved:
               break;
            case DeviceApprovalStatus.Rejected:
               RejectedResponse(insAppDeviceRegister, systemID);
               break;
         }
      }

      /// <summary>
      /// Resends the registration mail on each attempt while pending, as long as the instance is
      /// set to send mails, and always throws afterwards.
      /// </summary>
      private static void PendingApprovalResponse(InstanceAppDeviceRegister instanceAppDeviceRegister, string systemID)
      {
         if (ProductionStorageUtil.SendDeviceRegistrationMail(instanceAppDeviceRegister.service_instance_id))
         {
            SendRegistrationMail(systemID);
            instanceAppDeviceRegister.registration_mail_sent = CloudadminDataSource.NowUtc;
            ProductionStorageUtil.SaveInstanceAppDeviceRegister(instanceAppDeviceRegister);
         }
         throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.AppPendingApprovalMailSent, Resources.APP_DEVICE_PENDING_APPROVAL);
      }

      private static void RejectedResponse(InstanceAppDeviceRegister instanceAppDeviceRegister, string systemID)
      {
         // A null rejection_mail_sent means no rejection mail has gone out yet. Setting it here
         // ensures the mail is sent only once, while every attempt still gets the exception.
         if (instanceAppDeviceRegister.rejection_mail_sent == null)
         {
            var deviceRegisterMailHandler = new DeviceRegisterMailHandler();
            deviceRegisterMailHandler.SendAppDeviceRejectedMail(systemID, instanceAppDeviceRegister);

            DateTime updated = CloudadminDataSource.NowUtc;
            instanceAppDeviceRegister.updated = updated;
            instanceAppDeviceRegister.updated_by = SystemUser;
            instanceAppDeviceRegister.rejection_mail_sent = updated;
            ProductionStorageUtil.SaveInstanceAppDeviceRegister(instanceAppDeviceRegister);
         }
         throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.DeviceRejected, Resources.ERROR_APP_DEVICE_REJECTED);
      }

      /// <summary>
      /// Clients with a null or empty app name skip device approval completely.
      /// </summary>
      private static bool IsExcemptedClient(ClientInfo clientInfo)
      {
         return string.IsNullOrEmpty(clientInfo.AppName);
      }

      public static void ValidateDevice(string systemID, ClientInfo clientInfo, string userID)
      {
         if (IsExcemptedClient(clientInfo))
            return;

         // The approval check applies only when the instance uses AppBased approval; any other
         // mode returns without checking.
         ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(systemID);

         DeviceApprovalUsage deviceApprovalUsage = serviceInstance.GetDeviceApproval();

         if (deviceApprovalUsage == DeviceApprovalUsage.AppBased)
            ValidateAppBased(serviceInstance, clientInfo, userID);
         
      }

      /// <summary>
      /// Does nothing when the device is already approved, so updated and updated_by keep their
      /// earlier values.
      /// </summary>
      public static void Approve(InstanceAppDeviceRegister instanceAppDeviceRegister)
      {
         if (instanceAppDeviceRegister.GetApprovalStatus() == DeviceApprovalStatus.Approved)
            return;
         instanceAppDeviceRegister.updated = CloudadminDataSource.NowUtc;
         instanceAppDeviceRegister.updated_by = SystemUser;
         instanceAppDeviceRegister.status = DeviceApprovalStatus.Approved.ToString();
         ProductionStorageUtil.SaveInstanceAppDeviceRegister(instanceAppDeviceRegister);
      }

      /// <summary>
      /// Does nothing when the device is already rejected. Rejecting sets the status only; the
      /// rejection mail is sent on the device's next validation attempt.
      /// </summary>
      public static void Reject(InstanceAppDeviceRegister instanceAppDeviceRegister)
      {
         if (instanceAppDeviceRegister.GetApprovalStatus() == DeviceApprovalStatus.Rejected)
            return;
         instanceAppDeviceRegister.updated = CloudadminDataSource.NowUtc;
         instanceAppDeviceRegister.updated_by = SystemUser;
         instanceAppDeviceRegister.status = DeviceApprovalStatus.Rejected.ToString();
         ProductionStorageUtil.SaveInstanceAppDeviceRegister(instanceAppDeviceRegister);
      }
   }
}
