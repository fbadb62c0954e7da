/*
 * Defines an Entity Framework entity for one version of a CloudApp, keyed jointly by app_name and
 * version. The factory sets both key parts plus the required description. visibility is not a
 * factory argument and starts as "Restricted" from its field initializer. A CloudApp reference, on
 * the CloudAppVersionCloudApp association shared with CloudApp.AppVersions, and a collection of
 * CloudAppVersionDownloadLog entities are reached through the RelationshipManager.
 */
namespace Weltador.Cloud.AdminDb
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    [Serializable]
    [DataContract(IsReference=true)]
    [EdmEntityType(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="CloudAppVersion")]
    public class CloudAppVersion : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new CloudAppVersion object.
        /// </summary>
        /// <param name="app_name">Initial value of the app_name property.</param>
        /// <param name="version">Initial value of the version property.</param>
        /// <param name="description">Initial value of the description property.</param>
        public static CloudAppVersion CreateCloudAppVersion(global::System.String app_name, global::System.String version, global::System.String description)
        {
            // Each setter throws on a null string before the object is returned, so all three
            // arguments are required.
            CloudAppVersion cloudAppVersion = new CloudAppVersion();
            cloudAppVersion.app_name = app_name;
            cloudAppVersion.version = version;
            cloudAppVersion.description = description;
            return cloudAppVersion;
        }

        #endregion

        #region Primitive Properties

        private string _app_name;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public string app_name
        {
            get
            {
                return _app_name;
            }
            set
            {
                // Both key parts use the equality guard, so an unchanged value can be assigned
                // again on an attached entity without a key-modification error. A real change
                // still goes through ReportPropertyChanging.
                if (_app_name != value)
                {
                    ReportPropertyChanging("app_name");
                    _app_name = StructuralObject.SetValidValue(value, false, "app_name");
                    ReportPropertyChanged("app_name");
                }
            }
        }
    
        /// <summary>
        /// With a composite key, two versions of one app differ only here: ("x", "1.0") and ("x",
        /// "1.1") are distinct keys, while a second "1.0" under app_name "x" is the same key.
        /// </summary>
        private string _version;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public string version
        {
            get
            {
                return _version;
            }
            set
            {
                if (_version != value)
                {
                    ReportPropertyChanging("version");
                    _version = StructuralObject.SetValidValue(value, false, "version");
                    ReportPropertyChanged("version");
                }
            }
        }
    
        /// <summary>
        /// The "Restricted" default applies to every new instance. The setter rejects null, so the
        /// value can be replaced but never cleared.
        /// </summary>
        private string _visibility="Restricted";
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                ReportPropertyChanging("visibility");
                // There is no equality guard, so assigning the current visibility still reports a
                // change.
                _visibility = StructuralObject.SetValidValue(value, false, "visibility");
                ReportPropertyChanged("visibility");
            }
        }
    
        private string _description;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                ReportPropertyChanging("description");
                // The false flag rejects only null, so an empty description is accepted.
                _description = StructuralObject.SetValidValue(value, false, "description");
                ReportPropertyChanged("description");
            }
        }

        #endregion

        #region Navigation Properties
    
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAppVersionCloudApp", "CloudApp")]
        public CloudApp CloudApp
        {
            get
            {
                // The app_name scalar and this reference are separate members, and nothing here
                // copies the key from the referenced CloudApp.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudApp", "CloudApp").Value;
            }
            // Assigning a CloudApp sets the relationship on the same EntityReference that
            // CloudAppReference returns, and assigning null clears it.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudApp", "CloudApp").Value = value;
            }
        }
        [BrowsableAttribute(false)]
        [DataMember()]
        public EntityReference<CloudApp> CloudAppReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudApp", "CloudApp");
            }
            set
            {
                // A null assignment is ignored, so the existing reference stays.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudApp", "CloudApp", value);
                }
            }
        }
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAppVersionCloudAppVersionDownloadLog", "CloudAppVersionDownloadLog")]
        public EntityCollection<CloudAppVersionDownloadLog> CloudAppVersionDownloadLog
        {
            get
            {
                // The association and role names both contain CloudAppVersionDownloadLog, and the
                // lookup depends on those exact strings.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CloudAppVersionDownloadLog>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudAppVersionDownloadLog", "CloudAppVersionDownloadLog");
            }
            set
            {
                // Null is ignored, leaving the current download log collection in place.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CloudAppVersionDownloadLog>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudAppVersionDownloadLog", "CloudAppVersionDownloadLog", value);
                }
            }
        }

        #endregion
    
    }
}
