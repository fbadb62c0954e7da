using System;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    Plain app versions
    /// </summary>
    /// <remarks>
    /// <para>BASE 1.1, KENYA SP3</para>
    /// <para>Method: GET</para>
    /// <para>Example usage on URL:</para>
    /// <code>localhost:49224/resource/BaseResources/AppVersion/?AppName={appName}&amp;AssemblyName={assemblyName}&amp;Culture={culture}&amp;Version={version}&amp;AssemblyVersion={assemblyVersion}&amp;FileName={fileName}&amp;FileVersion={fileVersion}&amp;Visibility={visibility}&amp;Vendor={vendor}&amp;Key={key}&amp;Value={value}&amp;Transient=1</code>
    /// </remarks>
    /// <internal>
    /// Api_URL 'localhost:49224/resource/BaseResources/AppVersion/?AppName={appName}&amp;AssemblyName={assemblyName}&amp;Culture={culture}&amp;Version={version}&amp;AssemblyVersion={assemblyVersion}&amp;FileName={fileName}&amp;FileVersion={fileVersion}&amp;Description={description}&amp;Visibility={visibility}&amp;Vendor={vendor}&amp;Key={key}&amp;Value={value}'
    /// Api_URL 'https://{hostname}/{instance}/resource/BaseResources/AppVersion/?AppName={appName}&amp;AssemblyName={assemblyName}&amp;Culture={culture}&amp;Version={version}&amp;AssemblyVersion={assemblyVersion}&amp;FileName={fileName}&amp;FileVersion={fileVersion}&amp;Description={description}&amp;Visibility={visibility}&amp;Vendor={vendor}&amp;Key={key}&amp;Value={value}'
    ///  Type Language/Runtime : base
    /// </internal>
    public class AppVersion : Resource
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
        /// Description
        /// </summary>
        [FieldAttribute]
        public string Description { get; set; }
        /// <summary>
        /// Upload time
        /// </summary>
        [FieldAttribute]
        public DateTime? UploadTime { get; set; }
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
        /// File name
        /// </summary>
        [FieldAttribute]
        public string FileName { get; set; }
        /// <summary>
        /// File version
        /// </summary>
        [FieldAttribute]
        public string FileVersion { get; set; }
        /// <summary>
        /// Culture
        /// </summary>
        [FieldAttribute]
        public string Culture { get; set; }
        /// <summary>
        /// Vendor
        /// </summary>
        [FieldAttribute]
        public string Vendor { get; set; }
        /// <summary>
        /// Visibility, Bitwise [1 - Public, 2 - Personal, 4 - Mobile]
        /// </summary>
        [FieldAttribute]
        public string Visibility { get; set; }
    }
}
