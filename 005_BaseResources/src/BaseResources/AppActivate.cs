/*
 * Reads or sets whether an app version is active. Put activates or deactivates it according to
 * Active, and Get loads the current state into Active. Both first reject a missing or wrong
 * AppSecret with a validation error, then return a list holding only this instance.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Fnd.Data;

namespace Weltador.Cloud.BaseResources
{
   public class AppActivation: Resource
   {
      /// <summary>
      /// Set by the constructor; Put uses it to look up the app and build the version string.
      /// </summary>
      Weltador.Cloud.Base.AppManagerBase m_appManager;
      
      [Field("app_name", IgnoreInResult = true)]
      public string AppName { get; set; }
      [Field("app_version", IgnoreInResult = true)]
      public string AppVersion { get; set; }
      [Field("system_id", IgnoreInResult = true)]
      public string SystemId { get; set; }
      [Field("app_secret", IgnoreInResult = true)]
      public string AppSecret { get; set; }
      [Field("prefix", IgnoreInResult = true)]
      public string Prefix { get; set; }
      [Field("active")]
      public bool Active { get; set; }

      public AppActivation(Weltador.Cloud.Base.AppManagerBase appManager)
      {
          m_appManager = appManager;
      }

      public override ResourceList Put()
      {
         // Null is checked before Equals so a missing secret cannot cause a null call, and any
         // mismatch stops the request before state changes.
         if (AppSecret == null || !AppSecret.Equals(Weltador.Cloud.Base.AppManagerBase.FNDSvrAppSecret))
            throw new Weltador.Cloud.ObjectModel.Exceptions.CloudAppException(ObjectModel.Exceptions.CloudAppException.ErrorType.ValidationError, "App Secret must be specified");
         var app = m_appManager.GetApp(AppName, AppVersion);
         // Builds a Major.Minor string; for example, Major 2 and Minor 5 give "2.5". This value,
         // not the raw AppVersion, is what gets activated or deactivated.
         var version = string.Format("{0}.{1}", app.Major, app.Minor);
         if (Active)
         {
            Weltador.Cloud.AppBase.MobileApplicationUtil.GetInstance(this).ActivateAppVersion(AppName, version);
         }
         else
         {
            Weltador.Cloud.AppBase.MobileApplicationUtil.GetInstance(this).DeactivateAppVersion(AppName, version);
         }
         var rl = new ResourceList();
         rl.Add(this);
         return rl;
      }

      public override ResourceList Get(int pageSize, int page)
      {
         if (AppSecret == null || !AppSecret.Equals(Weltador.Cloud.Base.AppManagerBase.FNDSvrAppSecret))
            throw new Weltador.Cloud.ObjectModel.Exceptions.CloudAppException(ObjectModel.Exceptions.CloudAppException.ErrorType.ValidationError, "App Secret must be specified");
         // Passes AppVersion as supplied, not the Major.Minor form that Put builds.
         bool active = Weltador.Cloud.AppBase.MobileApplicationUtil.GetInstance(this).IsAppActive(AppName, AppVersion);
         Active = active;
         var rl = new ResourceList();
         rl.Add(this);
         return rl;
      }

   }
}
