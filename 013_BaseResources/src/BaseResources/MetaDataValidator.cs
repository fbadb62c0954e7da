/*
 * Checks an app's extracted metadata and returns any problems in Errors. After the same AppSecret
 * check as the other resources, it requires the FNDMOB component at major version 3 or above and
 * otherwise answers with a single INVALID_APP error. It then extracts the metadata without app
 * events and runs MetaDataValidatorUtil.ValidateMeta, which reports problems by throwing
 * MetaException. A null Errors means either that validation passed or that no metadata was
 * extracted.
 */
using Weltador.Cloud.ObjectModel;
using System;
using Weltador.Cloud.AdminDb;
using System.Collections.Generic;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.AppBase;
using Weltador.Fnd.Data;
using Weltador.Cloud.Base;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    Metadata validator
    /// </summary>
    /// <remarks>
    /// <para>FNDMOB 3.2</para>
    /// <para>Method: Get</para>
    /// <para>Example usage on URL:</para>
    /// <code>localhost:49224/resource/BaseResources/MetaDataValidator</code>
    /// </remarks>    
    public class MetaDataValidator : Resource
    {
        [FieldAttribute("app_name", IgnoreInResult = true)]
        public string AppName { get; set; }

        [FieldAttribute("app_version", IgnoreInResult = true)]
        public string AppVersion { get; set; }

        [FieldAttribute("system_id", IgnoreInResult = true)]
        public string SystemId { get; set; }

        [FieldAttribute("app_secret", IgnoreInResult = true)]
        public string AppSecret { get; set; }

        [FieldAttribute("prefix", IgnoreInResult = true)]
        public string Prefix { get; set; }

        /// <summary>
        /// Null after a passed validation or when GetMeta returns null; otherwise it holds the
        /// reported problems.
        /// </summary>
        [FieldAttribute("erros")]
        public List<MetaValidationResult> Errors { get; set; }

        private AppManagerBase m_appManager;

        public MetaDataValidator(AppManagerBase appManager)
        {
            m_appManager = appManager;
        }

        public override ResourceList Get(int pageSize, int page)
        {
            if ((AppSecret == null) || (AppSecret != null) && (AppSecret.Equals(AppManagerBase.FNDSvrAppSecret) == false))
            {
                throw new CloudAppException(CloudAppException.ErrorType.APPLICATION_ERROR, "App Secret must be specified");
            }
            
            bool canValidateTranslations = false;
            // A missing component counts as too old, so canValidateTranslations stays false.
            var fndmobComponent = GetComponentInfo("FNDMOB");
            if (fndmobComponent != null)
            {
                // Only the major number counts: 3.0 and 4.1 pass, 2.9 fails.
                canValidateTranslations = (fndmobComponent.MajorVersion >= 3);
            }
            if (!canValidateTranslations)
            {
                Errors = new List<MetaValidationResult>();
                Errors.Add(new MetaValidationResult("FNDMOB 3.0.0 or later needs to be installed to run this app.", ValidationType.INVALID_APP));
                // Returns early without extracting metadata; the one-entry list built here is the
                // whole answer.
                return new ResourceList(this);
            }
            
            // Passes false where MetaDataDeployment passes its CreateAppEvents field.
            var appMeta = MetaDataExtractUtil.GetMeta(m_appManager, AppName, AppVersion, SystemId, Prefix, false);

            if (appMeta != null)
            {
                try
                {
                    
                    MetaDataValidatorUtil.GetInstance(this).ValidateMeta(appMeta);
                    // Reached only if ValidateMeta returns normally.
                    Errors = null;
                }
                catch (MetaException mex)
                {
                    // Only MetaException is caught; any other exception leaves the method.
                    Errors = mex.Result;                    
                }
            }
            else
            {
                Errors = null;
            }            

            ResourceList results = new ResourceList();
            results.Add(this);

            return results;
        }
    }
}
