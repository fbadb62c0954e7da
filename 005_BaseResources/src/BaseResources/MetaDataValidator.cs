/*
 * Validates an app's extracted metadata and reports any problems in Errors. Get first rejects a
 * missing or wrong AppSecret. It then requires the FNDMOB component at major version 3 or later;
 * without it, the only error returned is a notice asking for that version. Otherwise metadata is
 * extracted without app events and handed to MetaDataValidatorUtil, and a thrown MetaException
 * supplies the result list.
 */
using System.Collections.Generic;
using Weltador.Cloud.BaseResources.Properties;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.AppBase;
using Weltador.Fnd.Data;
using Weltador.Cloud.Base;
using Weltador.Cloud.Scripting;
using Newtonsoft.Json;

namespace Weltador.Cloud.BaseResources
{
   public class MetaDataValidator : Resource
   {
      AppManagerBase m_appManager;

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

      /// <summary>
      /// Null means either no problems were reported or no metadata was extracted; a list holds
      /// either the MetaException results or the version notice.
      /// </summary>
      [Field("erros")]
      public List<MetaValidationResult> Errors { get; set; }

      public MetaDataValidator(AppManagerBase appManager)
      {
         m_appManager = appManager;
      }

      public override ResourceList Get(int pageSize, int page)
      {
         // Same secret check as the other resources, but raised as APPLICATION_ERROR instead of
         // ValidationError.
         if (AppSecret == null || !AppSecret.Equals(AppManagerBase.FNDSvrAppSecret))
            throw new CloudAppException(ObjectModel.Exceptions.CloudAppException.ErrorType.APPLICATION_ERROR, "App Secret must be specified");

         bool isValidOSMetaServerVersion = false;
         var fndMobComp = base.GetComponentInfo("FNDMOB");
         // A missing FNDMOB component leaves the flag false, so it is handled like a version below
         // 3.
         if(fndMobComp != null)
         {
             isValidOSMetaServerVersion = fndMobComp.MajorVersion >= 3;
         }

         if (!isValidOSMetaServerVersion)
         {
             Errors = new List<MetaValidationResult>();
             Errors.Add(new MetaValidationResult("FNDMOB 3.0.0 or later needs to be installed to run this app.", ValidationType.ERROR));
             return new ResourceList(this);
         }

         // Passes false for the app-events flag, so validation runs on metadata extracted without
         // app events.
         FndDataRow result = MetaDataExtractUtil.GetMeta(m_appManager, AppName, AppVersion, SystemId, Prefix, false);
         if (result != null)
         {
            try
            {
               MetaDataValidatorUtil.GetInstance(this).ValidateMeta(result);
               // Cleared explicitly so a successful validation reports null even if Errors already
               // held a value.
               Errors = null;
            }
            catch (MetaException ex)
            {
               this.Errors = ex.Result;
            }
         }
         else
         {
            Errors = null;
         }
         var rl = new ResourceList();
         rl.Add(this);
         return rl;
      }
   }
}
