/*
 * Sends a push notification for one app version to the devices matching a tag. Put rejects a
 * missing Content or an empty AppName, Version, TargetOs or Tag. It then builds a ClientInfo from
 * these fields, gets a push client for that client and the current system from the app manager
 * given to the constructor, and copies the send counts back onto the resource.
 */
using Weltador.Cloud.AppBase;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using System;
using Weltador.Cloud.BaseResources.Properties;

namespace Weltador.Cloud.BaseResources
{
   public class PushNotification : Resource
   {
      private AppManagerBase m_appManager;
      
      [Field]
      public PushContent Content { get; set; }
      [Field]
      public string AppName { get; set; }
      [Field]
      public string Version { get; set; }
      [Field]
      public string TargetOs { get; set; }
      [Field]
      public string Tag { get; set; }
      /// <summary>
      /// These counts come from the send result. They keep their incoming values when the push
      /// client returns no result.
      /// </summary>
      [Field]
      public long Failure { get; set; }
      [Field]
      public long Success { get; set; }
      
      
      public override ResourceList Put()
      {
         if (Content == null)
            throw new CloudResourceException(CloudResourceException.ErrorType.ValidationError, string.Format(Resources.ERROR_MANDATORY_FIELD, "Content"));
         if (String.IsNullOrEmpty(AppName))
             throw new CloudResourceException(CloudResourceException.ErrorType.ValidationError, string.Format(Resources.ERROR_MANDATORY_FIELD, "AppName"));
         if (String.IsNullOrEmpty(Version))
             throw new CloudResourceException(CloudResourceException.ErrorType.ValidationError, string.Format(Resources.ERROR_MANDATORY_FIELD, "Version"));
         if (String.IsNullOrEmpty(TargetOs))
             throw new CloudResourceException(CloudResourceException.ErrorType.ValidationError, string.Format(Resources.ERROR_MANDATORY_FIELD, "TargetOs"));
         if (String.IsNullOrEmpty(Tag))
            throw new CloudResourceException(CloudResourceException.ErrorType.ValidationError, string.Format(Resources.ERROR_MANDATORY_FIELD, "Tag"));
         // Version fills both AppVersion and ProtocolVersion of the client description used to
         // pick the push client.
         var bs = new ClientInfo { AppName = AppName, AppVersion = Version, OS = TargetOs, ProtocolVersion = Version};
         var nr = m_appManager.GetPushClient(bs, SystemName).SendNotification(Content, TargetOs, Tag);
         if (nr != null)
         {
            Failure = nr.Failure;
            Success = nr.Success;
         }
         return new ResourceList(this);
      }

      public PushNotification(AppManagerBase appManager)
      {
         // The manager is required up front because Put depends on it to obtain the push client.
         if (appManager == null)
            throw new ArgumentNullException("appManager");
         m_appManager = appManager;
      }
   }
}
