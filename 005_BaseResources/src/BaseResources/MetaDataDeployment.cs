/*
 * Reports and performs deployment of an app's metadata. Get and Put both reject an AppSecret that
 * differs from AppManagerBase.FNDSvrAppSecret. Each then extracts metadata with
 * MetaDataExtractUtil.GetMeta, using the name, version, system id, prefix and CreateAppEvents
 * flag. Put deploys that metadata and then the app's translations. Get sets Deployed from whether
 * metadata was found and is recorded as deployed.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.AppBase;
using Weltador.Fnd.Data;
using Weltador.Cloud.Base;

namespace Weltador.Cloud.BaseResources
{
   public class MetaDataDeployment : Resource
   {
      /// <summary>
      /// Set at construction and passed to GetMeta and to translation deployment; Get also uses it
      /// to reach the app's assembly.
      /// </summary>
      private AppManagerBase m_appManager;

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
      [Field("create_app_events", IgnoreInResult = true)]
      public bool CreateAppEvents { get; set; }
      [Field("deployed")]
      public bool Deployed { get; set; }  

      public MetaDataDeployment(AppManagerBase appManager)
      {
         m_appManager = appManager;
      }

      public override ResourceList Get(int pageSize, int page)
      {
         if (AppSecret == null || !AppSecret.Equals(AppManagerBase.FNDSvrAppSecret))
            throw new CloudAppException(ObjectModel.Exceptions.CloudAppException.ErrorType.ValidationError, "App Secret must be specified");
         FndDataRow result = MetaDataExtractUtil.GetMeta(m_appManager, AppName, AppVersion, SystemId, Prefix, CreateAppEvents);
         App appInfo = m_appManager.GetApp(AppName, AppVersion);
         var version = appInfo.Assembly.GetName().Version.ToString();

         // Short-circuits: when GetMeta returns null, Deployed is false and the deployed check is
         // never called.
         Deployed = result != null && MobileApplicationUtil.GetInstance(this).IsAppMetaDeployed(AppName, version);
         var rl = new ResourceList();
         rl.Add(this);
         return rl;
      }

      public override ResourceList Put()
      {
         if (AppSecret == null || !AppSecret.Equals(AppManagerBase.FNDSvrAppSecret))
            throw new CloudAppException(ObjectModel.Exceptions.CloudAppException.ErrorType.ValidationError, "App Secret must be specified");
         FndDataRow result = MetaDataExtractUtil.GetMeta(m_appManager, AppName, AppVersion, SystemId, Prefix, CreateAppEvents);
         // With no extracted metadata nothing is deployed, but the call still returns this
         // instance without raising an error.
         if (result != null)
         {
            MobileApplicationUtil.GetInstance(this).DeployAppMeta(result);
            // Runs only after the metadata deployment call has returned.
            TranslationsDeployUtil.GetInstance(this).Deploy(m_appManager, AppName, AppVersion);
         }            
         var rl = new ResourceList();
         rl.Add(this);
         return rl;
      }       

   }
}
