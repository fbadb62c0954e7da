/*
 * Represents one row that pairs a customer id with a user id as an Entity Framework entity, keyed
 * on both strings together and linked to one Organization. Values arrive through
 * CreateOrganizationUser or the setters. A setter acts only when the new value differs: it
 * notifies the change tracker, validates the value as non-null, stores it, then notifies again.
 * The organization link has no field of its own. organization_tab and organization_tabReference
 * both ask the relationship manager for the same relationship name and role, so they read and
 * write one shared reference.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="OrganizationUser")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class OrganizationUser : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new OrganizationUser object.
        /// </summary>
        /// <param name="weltador_customer_id">Initial value of the weltador_customer_id property.</param>
        /// <param name="user_id">Initial value of the user_id property.</param>
        public static OrganizationUser CreateOrganizationUser(global::System.String weltador_customer_id, global::System.String user_id)
        {
            // Sets only the two key columns, and the organization link stays empty until
            // organization_tab or organization_tabReference is assigned. A null argument equals
            // the field's initial null, so the setter's guard skips its body and no validation
            // error is raised at this point.
            OrganizationUser organizationUser = new OrganizationUser();
            organizationUser.weltador_customer_id = weltador_customer_id;
            organizationUser.user_id = user_id;
            return organizationUser;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String weltador_customer_id
        {
            get
            {
                return _weltador_customer_id;
            }
            set
            {
                // Assigning the value already held sends no notifications and runs no hooks, so
                // only a real change reaches the change tracker.
                if (_weltador_customer_id != value)
                {
                    Onweltador_customer_idChanging(value);
                    // The changing notice has to come before the write so the tracker can keep the
                    // original value; the changed notice after it marks the property modified.
                    ReportPropertyChanging("weltador_customer_id");
                    // Passing false makes SetValidValue throw on null, so replacing a non-null id
                    // with null fails here, after the changing notice has already gone out.
                    _weltador_customer_id = StructuralObject.SetValidValue(value, false, "weltador_customer_id");
                    ReportPropertyChanged("weltador_customer_id");
                    Onweltador_customer_idChanged();
                }
            }
        }
        private global::System.String _weltador_customer_id;
        /// <summary>
        /// These are partial hooks that another part of this class can implement to act before and
        /// after a change; if nothing implements them, the calls are dropped.
        /// </summary>
        partial void Onweltador_customer_idChanging(global::System.String value);
        partial void Onweltador_customer_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String user_id
        {
            get
            {
                return _user_id;
            }
            set
            {
                if (_user_id != value)
                {
                    Onuser_idChanging(value);
                    ReportPropertyChanging("user_id");
                    _user_id = StructuralObject.SetValidValue(value, false, "user_id");
                    ReportPropertyChanged("user_id");
                    Onuser_idChanged();
                }
            }
        }
        private global::System.String _user_id;
        partial void Onuser_idChanging(global::System.String value);
        partial void Onuser_idChanged();

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "FK_OrganizationOrganizationUser", "organization_tab")]
        public Organization organization_tab
        {
            get
            {
                // Returns the Organization held by the shared reference, or null when nothing is
                // attached to it.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Organization>("Weltador.Cloud.AdminDb.cloudadminModel.FK_OrganizationOrganizationUser", "organization_tab").Value;
            }
            // Assigning replaces the related Organization on that reference, and assigning null
            // removes the link.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Organization>("Weltador.Cloud.AdminDb.cloudadminModel.FK_OrganizationOrganizationUser", "organization_tab").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Organization> organization_tabReference
        {
            get
            {
                // Hands out the reference object itself, so callers can load or inspect the link
                // without going through the Organization.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Organization>("Weltador.Cloud.AdminDb.cloudadminModel.FK_OrganizationOrganizationUser", "organization_tab");
            }
            set
            {
                // A null assignment is ignored and the current reference stays in place; a
                // non-null one is passed to InitializeRelatedReference to set up this end of the
                // relationship.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Organization>("Weltador.Cloud.AdminDb.cloudadminModel.FK_OrganizationOrganizationUser", "organization_tab", value);
                }
            }
        }

        #endregion

    }
}
