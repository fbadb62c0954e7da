/*
 * Lets a caller holding the server app secret switch a mobile app version on or off, or read
 * whether it is active. Put and Get both check AppSecret first, then pass the app name and a
 * version to MobileApplicationUtil. Each returns a one-item ResourceList holding this same object.
 * Put looks the app up through the injected AppManagerBase to build a Major.Minor version string,
 * while Get queries with AppVersion exactly as supplied.
 */
using System;
using System.Linq;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.AdminDb;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Base;
using Weltador.Cloud.AppBase;
using Weltador.Cloud.Scripting;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    Activate or deactivate app version from mobile 
    /// </summary>
    /// <remarks>
    /// <para>FndMobileApp level 3.0</para>
    /// <para>Method: Create</para>
    /// <para>Example usage on URL:</para>
    /// <code>localhost:49224/resource/BaseResources/AppActivation</code>
    /// </remarks>   
    /// <internal>
    /// Api_URL 'localhost:49224/resource/BaseResources/AppActivation'
    /// Api_URL 'https://{hostname}/{instance}/resource/BaseResources/AppActivation'
    /// </internal>
    public class AppActivation : Resource
    {
        /// <summary>
        /// The five string fields are request inputs flagged IgnoreInResult; Active is the only
        /// field here without that flag.
        /// </summary>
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
        /// In Put, true selects activation and false deactivation; in Get, the value is overwritten
        /// with the looked-up state.
        /// </summary>
        [FieldAttribute("active")]
        public bool Active { get; set; }

        /// <summary>
        /// Set once by the constructor; only Put uses it, to read the app's Major and Minor
        /// numbers.
        /// </summary>
        private AppManagerBase m_appManager;

        public AppActivation(AppManagerBase appManager)
        {
            m_appManager = appManager;
        }
        
        public override ResourceList Put()
        {
            // Throws unless AppSecret equals AppManagerBase.FNDSvrAppSecret, so a null secret and
            // a different secret both stop the call with the same message before any lookup or
            // change.
            if ((AppSecret == null) || (AppSecret != null) && (AppSecret.Equals(AppManagerBase.FNDSvrAppSecret) == false))
            {
                throw new CloudAppException(CloudAppException.ErrorType.APPLICATION_ERROR, "App Secret must be specified");
            }
            var app = m_appManager.GetApp(AppName, AppVersion);
            
            // For an app with Major 3 and Minor 2 this yields "3.2"; only these two numbers reach
            // the activation calls.
            string version = string.Format("{0}.{1}", app.Major, app.Minor);
            
            if (Active)
            {
                MobileApplicationUtil.GetInstance(this).ActivateAppVersion(AppName, version);
            }
            else
            {
                MobileApplicationUtil.GetInstance(this).DeactivateAppVersion(AppName, version);
            }            
           
            // The returned list holds this object itself, so the caller sees Active as it was
            // sent.
            ResourceList results = new ResourceList();           
            results.Add(this);                        

            return results;
        }

        public override ResourceList Get(int pageSize, int page)
        {
            if ((AppSecret == null) || (AppSecret != null) && (AppSecret.Equals(AppManagerBase.FNDSvrAppSecret) == false))
            {
                throw new CloudAppException(CloudAppException.ErrorType.APPLICATION_ERROR, "App Secret must be specified");
            }

            // Unlike Put, this passes AppVersion as supplied rather than the Major.Minor string.
            Active = MobileApplicationUtil.GetInstance(this).IsAppActive(AppName, AppVersion);

            ResourceList results = new ResourceList();
            results.Add(this);

            return results;
        }
    }
}
