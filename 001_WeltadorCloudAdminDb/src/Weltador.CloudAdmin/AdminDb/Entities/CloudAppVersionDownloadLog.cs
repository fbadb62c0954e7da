/*
 * Maps one row of the CloudAppVersionDownloadLog entity onto an Entity Framework EntityObject, so
 * an ObjectContext can track, load and save it. Each scalar setter runs the same sequence: a
 * partial Changing hook, then ReportPropertyChanging, then a validated write, then
 * ReportPropertyChanged, then a partial Changed hook. That sequence is how the change tracker
 * learns of every edit. Only the key, id, skips the sequence when the new value equals the old
 * one. The CloudAppVersion navigation properties hold no field of their own; they reach the
 * related version through the relationship manager.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace Weltador.Cloud.AdminDb
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="CloudAppVersionDownloadLog")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class CloudAppVersionDownloadLog : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new CloudAppVersionDownloadLog object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="service_instance_id">Initial value of the service_instance_id property.</param>
        /// <param name="app_name">Initial value of the app_name property.</param>
        /// <param name="version">Initial value of the version property.</param>
        /// <param name="timestamp">Initial value of the timestamp property.</param>
        public static CloudAppVersionDownloadLog CreateCloudAppVersionDownloadLog(global::System.Int32 id, global::System.Int32 service_instance_id, global::System.String app_name, global::System.String version, global::System.DateTime timestamp)
        {
            // Builds a detached instance with every non-nullable scalar filled in. The values pass
            // through the property setters, so a null app_name or version throws here rather than
            // at save time. When id is 0, the key setter sees no change, because the field already
            // holds 0, and neither the hooks nor the notifications run.
            CloudAppVersionDownloadLog cloudAppVersionDownloadLog = new CloudAppVersionDownloadLog();
            cloudAppVersionDownloadLog.id = id;
            cloudAppVersionDownloadLog.service_instance_id = service_instance_id;
            cloudAppVersionDownloadLog.app_name = app_name;
            cloudAppVersionDownloadLog.version = version;
            cloudAppVersionDownloadLog.timestamp = timestamp;
            return cloudAppVersionDownloadLog;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 id
        {
            get
            {
                return _id;
            }
            set
            {
                // This guard makes an assignment of the current key value a no-op. Entity
                // Framework rejects a real key change once the entity is attached in a state other
                // than Added, and it does so inside ReportPropertyChanging.
                if (_id != value)
                {
                    OnidChanging(value);
                    // This must run before the field is written so the tracker can still read the
                    // old value; the matching ReportPropertyChanged comes after the write.
                    ReportPropertyChanging("id");
                    // For an Int32 there is nothing to null-check, so SetValidValue hands the
                    // value back as it is.
                    _id = StructuralObject.SetValidValue(value, "id");
                    ReportPropertyChanged("id");
                    OnidChanged();
                }
            }
        }
        /// <summary>
        /// Backing field for id. Writing it directly would bypass the notifications the setter
        /// raises, and the tracker would miss the change.
        /// </summary>
        private global::System.Int32 _id;
        /// <summary>
        /// Optional hooks that another part of this partial class may implement; when none does,
        /// the calls in the setter have no effect. The Changing hook sees the incoming value while
        /// the field still holds the old one.
        /// </summary>
        partial void OnidChanging(global::System.Int32 value);
        partial void OnidChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 service_instance_id
        {
            get
            {
                return _service_instance_id;
            }
            set
            {
                // Unlike the key, this setter has no equality check, so assigning the same
                // service_instance_id again still raises both notifications and calls both hooks.
                Onservice_instance_idChanging(value);
                ReportPropertyChanging("service_instance_id");
                _service_instance_id = StructuralObject.SetValidValue(value, "service_instance_id");
                ReportPropertyChanged("service_instance_id");
                Onservice_instance_idChanged();
            }
        }
        private global::System.Int32 _service_instance_id;
        partial void Onservice_instance_idChanging(global::System.Int32 value);
        partial void Onservice_instance_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String app_name
        {
            get
            {
                return _app_name;
            }
            set
            {
                Onapp_nameChanging(value);
                ReportPropertyChanging("app_name");
                // The false argument declares the column non-nullable: a null app_name throws a
                // ConstraintException and the field keeps its old value, although
                // ReportPropertyChanging has already run by then.
                _app_name = StructuralObject.SetValidValue(value, false, "app_name");
                ReportPropertyChanged("app_name");
                Onapp_nameChanged();
            }
        }
        private global::System.String _app_name;
        partial void Onapp_nameChanging(global::System.String value);
        partial void Onapp_nameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String version
        {
            get
            {
                return _version;
            }
            set
            {
                OnversionChanging(value);
                ReportPropertyChanging("version");
                // Same rule as app_name: only null is rejected, so an empty string is accepted as
                // a version.
                _version = StructuralObject.SetValidValue(value, false, "version");
                ReportPropertyChanged("version");
                OnversionChanged();
            }
        }
        private global::System.String _version;
        partial void OnversionChanging(global::System.String value);
        partial void OnversionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime timestamp
        {
            get
            {
                return _timestamp;
            }
            set
            {
                OntimestampChanging(value);
                ReportPropertyChanging("timestamp");
                // The DateTime is stored exactly as passed, with no conversion of its Kind, so the
                // caller decides whether timestamp holds local or UTC time.
                _timestamp = StructuralObject.SetValidValue(value, "timestamp");
                ReportPropertyChanged("timestamp");
                OntimestampChanged();
            }
        }
        private global::System.DateTime _timestamp;
        partial void OntimestampChanging(global::System.DateTime value);
        partial void OntimestampChanged();

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAppVersionCloudAppVersionDownloadLog", "CloudAppVersion")]
        public CloudAppVersion CloudAppVersion
        {
            // XmlIgnore and SoapIgnore keep the related version out of XML and SOAP output.
            // DataMember keeps it in DataContract output, where IsReference=true lets shared or
            // cyclic references round-trip.
            get
            {
                // Value is null when no version is linked or when the link has not been loaded.
                // The association and role strings must match those used in
                // CloudAppVersionReference.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudAppVersion>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudAppVersionDownloadLog", "CloudAppVersion").Value;
            }
            // Assigning an entity links this log entry to it, and assigning null clears the link.
            // Both go through the same reference object the getter reads.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudAppVersion>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudAppVersionDownloadLog", "CloudAppVersion").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<CloudAppVersion> CloudAppVersionReference
        {
            get
            {
                // Returns the EntityReference itself, so callers can use Load or IsLoaded instead
                // of only reading Value.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudAppVersion>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudAppVersionDownloadLog", "CloudAppVersion");
            }
            set
            {
                // A null assignment is ignored and the existing reference stays as it is. A
                // non-null one is installed through InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<CloudAppVersion>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudAppVersionDownloadLog", "CloudAppVersion", value);
                }
            }
        }

        #endregion

    }
}
