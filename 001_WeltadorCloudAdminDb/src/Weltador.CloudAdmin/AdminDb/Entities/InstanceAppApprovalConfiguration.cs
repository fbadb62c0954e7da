/*
 * Maps one InstanceAppApprovalConfiguration row onto an Entity Framework EntityObject. The row is
 * keyed by service_instance_id together with app_name, and it carries one approval_required flag.
 * The key setters act only on a real change, while the flag setter reports every assignment; all
 * of them run the partial-hook and ReportPropertyChanging/Changed sequence the change tracker
 * relies on. The CloudApp navigation properties reach the related CloudApp through the
 * relationship manager, using the CloudAppInstanceAppApprovalConfiguration association.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="InstanceAppApprovalConfiguration")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class InstanceAppApprovalConfiguration : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new InstanceAppApprovalConfiguration object.
        /// </summary>
        /// <param name="service_instance_id">Initial value of the service_instance_id property.</param>
        /// <param name="app_name">Initial value of the app_name property.</param>
        /// <param name="approval_required">Initial value of the approval_required property.</param>
        public static InstanceAppApprovalConfiguration CreateInstanceAppApprovalConfiguration(global::System.Int32 service_instance_id, global::System.String app_name, global::System.Boolean approval_required)
        {
            // Sets the full composite key and the flag. A null app_name throws in its setter, and
            // a service_instance_id of 0 matches the field default, so its hooks are not called.
            InstanceAppApprovalConfiguration instanceAppApprovalConfiguration = new InstanceAppApprovalConfiguration();
            instanceAppApprovalConfiguration.service_instance_id = service_instance_id;
            instanceAppApprovalConfiguration.app_name = app_name;
            instanceAppApprovalConfiguration.approval_required = approval_required;
            return instanceAppApprovalConfiguration;
        }
        #endregion
        #region Primitive Properties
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
                // Identity depends on both key parts. For example, instance 7 with "crm" and
                // instance 7 with "erp" are separate entities, so each app has at most one
                // configuration per instance.
                if (_service_instance_id != value)
                {
                    Onservice_instance_idChanging(value);
                    ReportPropertyChanging("service_instance_id");
                    // Reached only for a real change; on an attached entity in a state other than
                    // Added, the framework refuses to alter a key part.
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
                // String != compares ordinally and case-sensitively, so "CRM" and "crm" are
                // treated as different app_name values.
                if (_app_name != value)
                {
                    Onapp_nameChanging(value);
                    ReportPropertyChanging("app_name");
                    // The false argument makes a null app_name throw a ConstraintException before
                    // the field is overwritten.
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
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean approval_required
        {
            get
            {
                return _approval_required;
            }
            set
            {
                // There is no equality guard, so setting approval_required to its current value
                // still raises both notifications and calls both hooks.
                Onapproval_requiredChanging(value);
                ReportPropertyChanging("approval_required");
                _approval_required = StructuralObject.SetValidValue(value, "approval_required");
                ReportPropertyChanged("approval_required");
                Onapproval_requiredChanged();
            }
        }
        private global::System.Boolean _approval_required;
        partial void Onapproval_requiredChanging(global::System.Boolean value);
        partial void Onapproval_requiredChanged();

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAppInstanceAppApprovalConfiguration", "CloudApp")]
        public CloudApp CloudApp
        {
            // XmlIgnore and SoapIgnore leave the CloudApp out of XML and SOAP output, while
            // DataMember keeps it in DataContract output.
            get
            {
                // Value is null when no CloudApp is linked or the link is not loaded. The
                // association and role strings must match those used in CloudAppReference.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppApprovalConfiguration", "CloudApp").Value;
            }
            // Assigning a CloudApp links it and assigning null clears the link, both through the
            // same reference object the getter reads.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppApprovalConfiguration", "CloudApp").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<CloudApp> CloudAppReference
        {
            get
            {
                // Returns the EntityReference itself, so callers can use Load or IsLoaded rather
                // than only reading Value.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppApprovalConfiguration", "CloudApp");
            }
            set
            {
                // A null assignment is ignored and the existing reference stays as it is; a
                // non-null one is installed through InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppApprovalConfiguration", "CloudApp", value);
                }
            }
        }

        #endregion

    }
}
