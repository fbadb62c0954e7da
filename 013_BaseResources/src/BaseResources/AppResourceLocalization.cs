using System;
using System.Data.SqlClient;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Fnd.Data;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    Plain localization resource.
    /// </summary>
    /// <remarks>
    /// <para>BASE 1.1, KENYA SP3</para>
    /// <para>Method: GET</para>
    /// <para>Example usage on URL:</para>
    /// <code>localhost:49224/resource/BaseResources/AppResourceLocalization/?Key={ApplicationId}&amp;AppName={appName}&amp;AppVersion={appVersion}&amp;AssemblyName={assemblyName}&amp;AssemblyVersion={assemblyVersion}&amp;Culture={culture}</code>
    /// </remarks>
    /// <internal>
    /// Api_URL 'localhost:49224/resource/BaseResources/AppResourceLocalization/?Key={ApplicationId}&amp;AppName={appName}&amp;AppVersion={appVersion}&amp;AssemblyName={assemblyName}&amp;AssemblyVersion={assemblyVersion}&amp;Culture={culture}'
    /// Api_URL 'https://{hostname}/{instance}/resource/BaseResources/AppResourceLocalization/?Key={ApplicationId}&amp;AppName={appName}&amp;AppVersion={appVersion}&amp;AssemblyName={assemblyName}&amp;AssemblyVersion={assemblyVersion}&amp;Culture={culture}'
    /// Remote_URL 'remote_system/BaseResources/AppResourceLocalization/?Key={ApplicationId}&amp;AppName={appName}&amp;AppVersion={appVersion}&amp;AssemblyName={assemblyName}&amp;AssemblyVersion={assemblyVersion}&amp;Culture={culture}'
    /// Type Language
    /// </internal>
    public class AppResourceLocalization : Resource
    {
        /// <summary>
        /// System ID
        /// </summary>
        [FieldAttribute]
        public string SystemID { get; set; }
        /// <summary>
        /// Application name
        /// </summary>
        [FieldAttribute]
        public string AppName { get; set; }
        /// <summary>
        /// Application version
        /// </summary>
        [FieldAttribute]
        public string Version { get; set; }
        /// <summary>
        /// Assembly name
        /// </summary>
        [FieldAttribute]
        public string AssemblyName { get; set; }
        /// <summary>
        /// Assembly version
        /// </summary>
        [FieldAttribute]
        public string AssemblyVersion { get; set; }
        /// <summary>
        /// Localization file name.
        /// </summary>
        [FieldAttribute]
        public string FileName { get; set; }
        /// <summary>
        /// Localization culture
        /// </summary>
        [FieldAttribute]
        public string Culture { get; set; }
    }
}
