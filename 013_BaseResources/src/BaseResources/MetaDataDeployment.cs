/*
 * Reports whether an app's extracted metadata is deployed, or deploys it together with the app's
 * translations. Get and Put both require AppSecret to equal AppManagerBase.FNDSvrAppSecret, then
 * build the metadata with MetaDataExtractUtil.GetMeta from the request fields and the injected
 * AppManagerBase. Get checks the deployed state against the full version text of the app's
 * assembly. Put sends the metadata to MobileApplicationUtil and then runs TranslationsDeployUtil.
 * Each returns a one-item ResourceList holding this object.
 */
using Weltador.Cloud.ObjectModel;
using System;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.AppBase;
using Weltador.Fnd.Data;
using Weltador.Cloud.Base;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    Metadata deployment
    /// </summary>
    /// <remarks>
    /// <para>FNDMOB 3.2</para>
    /// <para>Method: Get</para>
    /// <para>Example usage on URL:</para>
    /// <code>localhost:49224/resource/BaseResources/MetaDataDeployment</code>
    /// </remarks>    
    public class MetaDataDeployment : Resource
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
        /// Passed straight to GetMeta in both Get and Put; nothing else in this class reads it.
        /// </summary>
        [FieldAttribute("create_app_events", IgnoreInResult = true)]
        public bool CreateAppEvents { get; set; }

        /// <summary>
        /// Output of Get; Put never assigns it, so a Put result carries whatever value the field
        /// already had.
        /// </summary>
        [FieldAttribute("deployed")]
        public bool Deployed { get; set; }

        private AppManagerBase m_appManager;

        public MetaDataDeployment(AppManagerBase appManager)
        {
            m_appManager = appManager;
        }

        public override ResourceList Get(int pageSize, int page)
        {
            if ((AppSecret == null) || (AppSecret != null) && (AppSecret.Equals(AppManagerBase.FNDSvrAppSecret) == false))
            {
                throw new CloudAppException(CloudAppException.ErrorType.APPLICATION_ERROR, "App Secret must be specified");
            }

            // Get builds the metadata only to test it for null; a null result forces Deployed to
            // false.
            var appMeta = MetaDataExtractUtil.GetMeta(m_appManager, AppName, AppVersion, SystemId, Prefix, CreateAppEvents);

            var app = m_appManager.GetApp(AppName, AppVersion);

            string version = app.Assembly.GetName().Version.ToString();
            
            // The && short-circuits, so IsAppMetaDeployed is not called when no metadata was
            // extracted.
            Deployed = ((appMeta != null) && (MobileApplicationUtil.GetInstance(this).IsAppMetaDeployed(AppName, version)));

            ResourceList results = new ResourceList();
            results.Add(this);

            return results;
        }

        public override ResourceList Put()
        {
            if ((AppSecret == null) || (AppSecret != null) && (AppSecret.Equals(AppManagerBase.FNDSvrAppSecret) == false))
            {
                throw new CloudAppException(CloudAppException.ErrorType.APPLICATION_ERROR, "App Secret must be specified");
            }

            var appMeta = MetaDataExtractUtil.GetMeta(m_appManager, AppName, AppVersion, SystemId, Prefix, CreateAppEvents);

            // With no metadata nothing is deployed, yet the call still succeeds and returns this
            // object.
            if (appMeta != null)
            {
                MobileApplicationUtil.GetInstance(this).DeployAppMeta(appMeta);
                // Translations deploy only after DeployAppMeta returns; an exception from it
                // propagates and skips this step.
                TranslationsDeployUtil.GetInstance(this).Deploy(m_appManager, AppName, AppVersion);
            }
            ResourceList results = new ResourceList();
            results.Add(this);

            return results;                
        }
    }
}
