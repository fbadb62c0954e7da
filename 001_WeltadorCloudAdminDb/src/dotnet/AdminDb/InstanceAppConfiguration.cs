/*
 * Maps a per-instance app configuration row with a composite key of app_name, version and
 * service_instance_id. It uses the same change-tracking setters as the other entities and holds
 * references to a ServiceInstance and a CloudAppVersion. It also splits version into dotted
 * numbers, caches them as major, minor and revision, and uses them in the nested comparer and in
 * CompareTo to order configurations with the newest version first. The split runs lazily on the
 * first read of Major, Minor or Revision, so version must hold a non-null string by then.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.Generic;


namespace Weltador.Cloud.AdminDb
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="InstanceAppConfiguration")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class InstanceAppConfiguration : EntityObject, IComparable
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new InstanceAppConfiguration object.
        /// </summary>
        /// <param name="app_name">Initial value of the app_name property.</param>
        /// <param name="version">Initial value of the version property.</param>
        /// <param name="service_instance_id">Initial value of the service_instance_id property.</param>
        /// <param name="updated">Initial value of the updated property.</param>
        /// <param name="admin_enabled">Initial value of the admin_enabled property.</param>
        /// <param name="mandatory_tfa">Initial value of the mandatory_tfa property.</param>
        public static InstanceAppConfiguration CreateInstanceAppConfiguration(string app_name, string version, int service_instance_id, global::System.DateTime updated, global::System.Boolean admin_enabled, global::System.Boolean mandatory_tfa)
        {
            // Sets the three key parts and the other required values; enabled stays false and
            // configuration stays null until assigned.
            InstanceAppConfiguration instanceappconfiguration = new InstanceAppConfiguration();
            instanceappconfiguration.app_name = app_name;
            instanceappconfiguration.version = version;
            instanceappconfiguration.service_instance_id = service_instance_id;
            instanceappconfiguration.updated = updated;
            instanceappconfiguration.admin_enabled = admin_enabled;
            instanceappconfiguration.mandatory_tfa = mandatory_tfa;
            return instanceappconfiguration;
        }
        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String app_name
        {
            get
            {
                return _app_name;
            }
            set
            {
                // Each of the three key setters skips all notifications when the new value equals
                // the current one.
                if (_app_name != value)
                {
                    Onapp_nameChanging(value);
                    ReportPropertyChanging("app_name");
                    // Passing false rejects null: none of the composite key parts may be null.
                    _app_name = StructuralObject.SetValidValue(value, false, "app_name");
                    ReportPropertyChanged("app_name");
                    Onapp_nameChanged();
                }
            }
        }
        private global::System.String _app_name;
        partial void Onapp_nameChanging(global::System.String value);
        partial void Onapp_nameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String version
        {
            get
            {
                return _version;
            }
            set
            {
                if (_version != value)
                {
                    OnversionChanging(value);
                    ReportPropertyChanging("version");
                    _version = StructuralObject.SetValidValue(value, false, "version");
                    ReportPropertyChanged("version");
                    OnversionChanged();
                }
            }
        }
        private global::System.String _version;
        partial void OnversionChanging(global::System.String value);
        partial void OnversionChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 service_instance_id
        {
            get
            {
                return _service_instance_id;
            }
            set
            {
                if (_service_instance_id != value)
                {
                    Onservice_instance_idChanging(value);
                    ReportPropertyChanging("service_instance_id");
                    // The Int32 overload of SetValidValue takes no nullability flag, because a
                    // value type cannot be null.
                    _service_instance_id = StructuralObject.SetValidValue(value, "service_instance_id");
                    ReportPropertyChanged("service_instance_id");
                    Onservice_instance_idChanged();
                }
            }
        }
        private global::System.Int32 _service_instance_id;
        partial void Onservice_instance_idChanging(global::System.Int32 value);
        partial void Onservice_instance_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String configuration
        {
            get
            {
                return _configuration;
            }
            set
            {
                OnconfigurationChanging(value);
                ReportPropertyChanging("configuration");
                // configuration is the only nullable string on this entity; passing true lets null
                // through so the column can be cleared.
                _configuration = StructuralObject.SetValidValue(value, true, "configuration");
                ReportPropertyChanged("configuration");
                OnconfigurationChanged();
            }
        }
        private global::System.String _configuration;
        partial void OnconfigurationChanging(global::System.String value);
        partial void OnconfigurationChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime updated
        {
            get
            {
                return _updated;
            }
            set
            {
                OnupdatedChanging(value);
                ReportPropertyChanging("updated");
                // There is no equality check and no null option; on an object not built by the
                // factory, updated stays at DateTime.MinValue until assigned.
                _updated = StructuralObject.SetValidValue(value, "updated");
                ReportPropertyChanged("updated");
                OnupdatedChanged();
            }
        }
        private global::System.DateTime _updated;
        partial void OnupdatedChanging(global::System.DateTime value);
        partial void OnupdatedChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                OnenabledChanging(value);
                ReportPropertyChanging("enabled");
                // The factory does not set enabled, so a new configuration reads false until this
                // setter runs.
                _enabled = StructuralObject.SetValidValue(value, "enabled");
                ReportPropertyChanged("enabled");
                OnenabledChanged();
            }
        }
        private global::System.Boolean _enabled;
        partial void OnenabledChanging(global::System.Boolean value);
        partial void OnenabledChanged();

        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean admin_enabled
        {
            get
            {
                return _admin_enabled;
            }
            set
            {
                Onadmin_enabledChanging(value);
                ReportPropertyChanging("admin_enabled");
                _admin_enabled = StructuralObject.SetValidValue(value, "admin_enabled");
                ReportPropertyChanged("admin_enabled");
                Onadmin_enabledChanged();
            }
        }
        private global::System.Boolean _admin_enabled;
        partial void Onadmin_enabledChanging(global::System.Boolean value);
        partial void Onadmin_enabledChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean mandatory_tfa
        {
            get
            {
                return _mandatory_tfa;
            }
            set
            {
                Onmandatory_tfaChanging(value);
                ReportPropertyChanging("mandatory_tfa");
                _mandatory_tfa = StructuralObject.SetValidValue(value, "mandatory_tfa");
                ReportPropertyChanged("mandatory_tfa");
                Onmandatory_tfaChanged();
            }
        }
        private global::System.Boolean _mandatory_tfa;
        partial void Onmandatory_tfaChanging(global::System.Boolean value);
        partial void Onmandatory_tfaChanged();

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "FK_instance_app_configuration_tab_service_instance_tab", "service_instance_tab")]
        public ServiceInstance service_instance_tab
        {
            get
            {
                // Returns the related ServiceInstance, or null when no relationship exists; on an
                // attached entity with lazy loading on, the first read loads it.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.FK_instance_app_configuration_tab_service_instance_tab", "service_instance_tab").Value;
            }
            // Sets the reference's Value; assigning null removes the relationship and does not
            // delete the ServiceInstance row.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.FK_instance_app_configuration_tab_service_instance_tab", "service_instance_tab").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ServiceInstance> service_instance_tabReference
        {
            get
            {
                // Exposes the EntityReference itself so callers can check IsLoaded, call Load or
                // read the related EntityKey without loading the object.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.FK_instance_app_configuration_tab_service_instance_tab", "service_instance_tab");
            }
            set
            {
                // Assigning null is ignored; a non-null reference is attached as this entity's end
                // of the association.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.FK_instance_app_configuration_tab_service_instance_tab", "service_instance_tab", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "InstanceAppConfigurationCloudAppVersion", "CloudAppVersion")]
        public CloudAppVersion CloudAppVersion
        {
            get
            {
                // Uses the same accessor pattern over the InstanceAppConfigurationCloudAppVersion
                // association and yields the CloudAppVersion this row points to.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudAppVersion>("Weltador.Cloud.AdminDb.cloudadminModel.InstanceAppConfigurationCloudAppVersion", "CloudAppVersion").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudAppVersion>("Weltador.Cloud.AdminDb.cloudadminModel.InstanceAppConfigurationCloudAppVersion", "CloudAppVersion").Value = value;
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
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudAppVersion>("Weltador.Cloud.AdminDb.cloudadminModel.InstanceAppConfigurationCloudAppVersion", "CloudAppVersion");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<CloudAppVersion>("Weltador.Cloud.AdminDb.cloudadminModel.InstanceAppConfigurationCloudAppVersion", "CloudAppVersion", value);
                }
            }
        }

        #endregion

        #region Comparing & Sorting of version numbers

        /// <summary>
        /// Cache for the first dotted part of version. null means not yet parsed; after parsing it
        /// holds that number, or 0 if the part is not numeric.
        /// </summary>
        public int? major;

        /// <summary>
        /// Cache for the second dotted part; it stays null when version has no second part.
        /// </summary>
        public int? minor;

        /// <summary>
        /// Cache for the third dotted part; it stays null when version has fewer than three parts.
        /// </summary>
        public int? revision;

        /// <summary>
        /// Parses on the first read and returns the cached value after that. Example: version
        /// "3.1.4" gives Major 3.
        /// </summary>
        public int Major
        {
            get
            {
                if (major == null)
                {
                    ParseVerionsNumbers();
                }
                return major ?? 0;
            }
        }

        /// <summary>
        /// Parses only while major is still unset, then returns minor, or 0 when there is no second
        /// part. Example: "4" parses to major 4, leaves minor null, and Minor returns 0.
        /// </summary>
        public int Minor
        {
            get
            {
                if (major == null)
                {
                    ParseVerionsNumbers();
                }
                return minor ?? 0;
            }
        }

        /// <summary>
        /// Parses again whenever revision is still null. For a two-part version such as "1.2",
        /// every read repeats the split and returns 0.
        /// </summary>
        public int Revision
        {
            get
            {
                if (revision == null)
                {
                    ParseVerionsNumbers();
                }
                return revision ?? 0;
            }
        }

        /// <summary>
        /// Compares only the parsed version numbers and ignores app_name and service_instance_id,
        /// so two different apps with equal versions compare as 0. Null arguments throw when Major
        /// is read.
        /// </summary>
        public class InstanceAppConfigurationComparer : IComparer<InstanceAppConfiguration>
        {
            // Orders by major, then minor, then revision number, highest version first.
            public int Compare(InstanceAppConfiguration x, InstanceAppConfiguration y)
            {
                // The signs are inverted to give descending order. Example: 2.0.0 against 1.9.9
                // differs at major, 2 > 1 returns -1, so 2.0.0 sorts first. 1.10.0 sorts ahead of
                // 1.9.0 because the minor step compares 10 > 9 as numbers.
                if (x.Major != y.Major)
                {
                    if (x.Major > y.Major) return -1;
                    else return 1;
                }
                if (x.Minor != y.Minor)
                {
                    if (x.Minor > y.Minor) return -1;
                    else return 1;
                }
                if (x.Revision != y.Revision)
                {
                    if (x.Revision > y.Revision) return -1;
                    else return 1;
                }
                // Reached only when all three parts are equal. Missing parts count as 0, so "1.2"
                // and "1.2.0" compare equal.
                return 0;
            }
        }

        /// <summary>
        /// Lets List.Sort or Array.Sort without an explicit comparer put configurations in
        /// newest-first order by delegating to the nested comparer.
        /// </summary>
        public int CompareTo(object obj)
        {
            // The exact type test accepts only InstanceAppConfiguration itself; a subclass or any
            // other type throws NotImplementedException, and a null obj throws
            // NullReferenceException at GetType.
            if (obj.GetType() == typeof(InstanceAppConfiguration))
            {
                return new InstanceAppConfigurationComparer().Compare(this, obj as InstanceAppConfiguration);
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }

        private void ParseVerionsNumbers()
        {
            var items = version.Split('.');
            // num is reused for all three parts; TryParse overwrites it every time and sets it to
            // 0 on failure.
            int num = 0;
            // Split always returns at least one element, so major is always set once parsing
            // succeeds in getting this far.
            if (items.Length > 0)
            {
                // The TryParse result is discarded, so a non-numeric part is stored as 0. Example:
                // "2.x.5" parses as 2, 0, 5.
                Int32.TryParse(items[0], out num);
                major = num;
            }
            if (items.Length > 1)
            {
                Int32.TryParse(items[1], out num);
                minor = num;
            }
            if (items.Length > 2)
            {
                Int32.TryParse(items[2], out num);
                revision = num;
            }
        }
        #endregion

    }
}
