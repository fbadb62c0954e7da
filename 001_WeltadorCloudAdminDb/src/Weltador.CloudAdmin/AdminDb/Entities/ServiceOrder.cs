/*
 * Maps one service order row to an Entity Framework object. The static factory fills the columns
 * that cannot be null. Every property setter runs the same steps in order: a partial hook, a
 * change-tracker notice, validation and storage, a second notice and a closing hook. Non-nullable
 * string columns reject null at the moment they are assigned, so a bad value fails in the setter
 * and not at save time. An order reaches its service instances through a collection owned by the
 * relationship manager. Data contract serialization keeps object references, so the order and its
 * instances can point at each other.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="ServiceOrder")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class ServiceOrder : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ServiceOrder object.
        /// </summary>
        /// <param name="service_order_id">Initial value of the service_order_id property.</param>
        /// <param name="weltador_customer_id">Initial value of the weltador_customer_id property.</param>
        /// <param name="admin_contact_name">Initial value of the admin_contact_name property.</param>
        /// <param name="admin_contact_email">Initial value of the admin_contact_email property.</param>
        /// <param name="rowversion">Initial value of the rowversion property.</param>
        /// <param name="weltador_customer_name">Initial value of the weltador_customer_name property.</param>
        public static ServiceOrder CreateServiceOrder(global::System.Int32 service_order_id, global::System.String weltador_customer_id, global::System.String admin_contact_name, global::System.String admin_contact_email, global::System.Int32 rowversion, global::System.String weltador_customer_name)
        {
            // Builds an order from the six columns that cannot be null. Every nullable column
            // stays null and the instance collection stays empty. Each value goes through its
            // property setter, so a null customer id, contact name, contact email or customer name
            // throws inside this call. By then the earlier arguments are already stored on an
            // object the caller never receives.
            ServiceOrder serviceOrder = new ServiceOrder();
            // The new object already holds 0 here. Passing 0 therefore makes the key setter skip
            // all of its steps, while passing 7 runs the full notification sequence before storing
            // 7.
            serviceOrder.service_order_id = service_order_id;
            serviceOrder.weltador_customer_id = weltador_customer_id;
            serviceOrder.admin_contact_name = admin_contact_name;
            serviceOrder.admin_contact_email = admin_contact_email;
            serviceOrder.rowversion = rowversion;
            serviceOrder.weltador_customer_name = weltador_customer_name;
            // No context is involved in this method, so the caller must add the returned object to
            // one before it can be tracked or saved.
            return serviceOrder;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 service_order_id
        {
            get
            {
                return _service_order_id;
            }
            set
            {
                // Only the key setter compares before acting. Entity Framework refuses a key
                // change on an entity attached to a context once the changing notice is reported.
                // This guard lets code re-assign the same key, for example 42 over 42, with no
                // events and no tracker call. A different value still goes through and can be
                // refused for an attached object.
                if (_service_order_id != value)
                {
                    // This partial hook does nothing unless another part of this partial class
                    // implements it. An implementation sees the new value while the field still
                    // holds the old one, and it can throw to stop the assignment before any notice
                    // is sent.
                    Onservice_order_idChanging(value);
                    // Tells the change tracker and PropertyChanging listeners that this property
                    // is about to change. It must come before the store so the tracker can record
                    // the original value.
                    ReportPropertyChanging("service_order_id");
                    // For an Int32 this overload has nothing to reject and returns the value as
                    // given.
                    _service_order_id = StructuralObject.SetValidValue(value, "service_order_id");
                    // Completes the pair begun by ReportPropertyChanging with the same name. On a
                    // tracked entity, this call marks the property as modified for the next save.
                    ReportPropertyChanged("service_order_id");
                    // The second partial hook, reached only after the new value is stored and
                    // announced.
                    Onservice_order_idChanged();
                }
            }
        }
        /// <summary>
        /// Holds 0 until the setter first stores a different value. The key guard above compares
        /// against it.
        /// </summary>
        private global::System.Int32 _service_order_id;
        partial void Onservice_order_idChanging(global::System.Int32 value);
        partial void Onservice_order_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String weltador_customer_id
        {
            get
            {
                return _weltador_customer_id;
            }
            set
            {
                // Unlike the key setter, this one has no equality check. Assigning the value
                // already held still runs every step and is reported to the tracker as a change.
                Onweltador_customer_idChanging(value);
                ReportPropertyChanging("weltador_customer_id");
                // Passing false makes a null value throw a ConstraintException. By then the
                // Changing hook and ReportPropertyChanging have already run. The field keeps its
                // old value and the Changed notices are never raised.
                _weltador_customer_id = StructuralObject.SetValidValue(value, false, "weltador_customer_id");
                ReportPropertyChanged("weltador_customer_id");
                Onweltador_customer_idChanged();
            }
        }
        private global::System.String _weltador_customer_id;
        partial void Onweltador_customer_idChanging(global::System.String value);
        partial void Onweltador_customer_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String admin_contact_name
        {
            get
            {
                return _admin_contact_name;
            }
            set
            {
                Onadmin_contact_nameChanging(value);
                ReportPropertyChanging("admin_contact_name");
                // The contact name, and the contact email below, follow the same null rule, so
                // both must be supplied for every order.
                _admin_contact_name = StructuralObject.SetValidValue(value, false, "admin_contact_name");
                ReportPropertyChanged("admin_contact_name");
                Onadmin_contact_nameChanged();
            }
        }
        private global::System.String _admin_contact_name;
        partial void Onadmin_contact_nameChanging(global::System.String value);
        partial void Onadmin_contact_nameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String admin_contact_email
        {
            get
            {
                return _admin_contact_email;
            }
            set
            {
                Onadmin_contact_emailChanging(value);
                ReportPropertyChanging("admin_contact_email");
                _admin_contact_email = StructuralObject.SetValidValue(value, false, "admin_contact_email");
                ReportPropertyChanged("admin_contact_email");
                Onadmin_contact_emailChanged();
            }
        }
        private global::System.String _admin_contact_email;
        partial void Onadmin_contact_emailChanging(global::System.String value);
        partial void Onadmin_contact_emailChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 rowversion
        {
            get
            {
                return _rowversion;
            }
            set
            {
                OnrowversionChanging(value);
                ReportPropertyChanging("rowversion");
                // Any Int32 is accepted, including 0 and negative values. The factory demands a
                // value, but nothing here checks it.
                _rowversion = StructuralObject.SetValidValue(value, "rowversion");
                ReportPropertyChanged("rowversion");
                OnrowversionChanged();
            }
        }
        private global::System.Int32 _rowversion;
        partial void OnrowversionChanging(global::System.Int32 value);
        partial void OnrowversionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String weltador_customer_name
        {
            get
            {
                return _weltador_customer_name;
            }
            set
            {
                Onweltador_customer_nameChanging(value);
                ReportPropertyChanging("weltador_customer_name");
                // A null customer name is refused the same way, so this column must hold a string
                // even when the owning customer id below is left unset.
                _weltador_customer_name = StructuralObject.SetValidValue(value, false, "weltador_customer_name");
                ReportPropertyChanged("weltador_customer_name");
                Onweltador_customer_nameChanged();
            }
        }
        private global::System.String _weltador_customer_name;
        partial void Onweltador_customer_nameChanging(global::System.String value);
        partial void Onweltador_customer_nameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String owning_weltador_customer_id
        {
            get
            {
                return _owning_weltador_customer_id;
            }
            set
            {
                Onowning_weltador_customer_idChanging(value);
                ReportPropertyChanging("owning_weltador_customer_id");
                // Passing true lets null through. Null is also the state this column starts in on
                // an order built by the factory.
                _owning_weltador_customer_id = StructuralObject.SetValidValue(value, true, "owning_weltador_customer_id");
                ReportPropertyChanged("owning_weltador_customer_id");
                Onowning_weltador_customer_idChanged();
            }
        }
        private global::System.String _owning_weltador_customer_id;
        partial void Onowning_weltador_customer_idChanging(global::System.String value);
        partial void Onowning_weltador_customer_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String cust_tech_contact_name
        {
            get
            {
                return _cust_tech_contact_name;
            }
            set
            {
                Oncust_tech_contact_nameChanging(value);
                ReportPropertyChanging("cust_tech_contact_name");
                // Both customer technical contact columns, and the two Weltador ones after them,
                // are optional. Each is stored on its own, and no pairing of name with email is
                // checked.
                _cust_tech_contact_name = StructuralObject.SetValidValue(value, true, "cust_tech_contact_name");
                ReportPropertyChanged("cust_tech_contact_name");
                Oncust_tech_contact_nameChanged();
            }
        }
        private global::System.String _cust_tech_contact_name;
        partial void Oncust_tech_contact_nameChanging(global::System.String value);
        partial void Oncust_tech_contact_nameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String cust_tech_contact_email
        {
            get
            {
                return _cust_tech_contact_email;
            }
            set
            {
                Oncust_tech_contact_emailChanging(value);
                ReportPropertyChanging("cust_tech_contact_email");
                _cust_tech_contact_email = StructuralObject.SetValidValue(value, true, "cust_tech_contact_email");
                ReportPropertyChanged("cust_tech_contact_email");
                Oncust_tech_contact_emailChanged();
            }
        }
        private global::System.String _cust_tech_contact_email;
        partial void Oncust_tech_contact_emailChanging(global::System.String value);
        partial void Oncust_tech_contact_emailChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String weltador_tech_contact_name
        {
            get
            {
                return _weltador_tech_contact_name;
            }
            set
            {
                Onweltador_tech_contact_nameChanging(value);
                ReportPropertyChanging("weltador_tech_contact_name");
                _weltador_tech_contact_name = StructuralObject.SetValidValue(value, true, "weltador_tech_contact_name");
                ReportPropertyChanged("weltador_tech_contact_name");
                Onweltador_tech_contact_nameChanged();
            }
        }
        private global::System.String _weltador_tech_contact_name;
        partial void Onweltador_tech_contact_nameChanging(global::System.String value);
        partial void Onweltador_tech_contact_nameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String weltador_tech_contact_email
        {
            get
            {
                return _weltador_tech_contact_email;
            }
            set
            {
                Onweltador_tech_contact_emailChanging(value);
                ReportPropertyChanging("weltador_tech_contact_email");
                _weltador_tech_contact_email = StructuralObject.SetValidValue(value, true, "weltador_tech_contact_email");
                ReportPropertyChanged("weltador_tech_contact_email");
                Onweltador_tech_contact_emailChanged();
            }
        }
        private global::System.String _weltador_tech_contact_email;
        partial void Onweltador_tech_contact_emailChanging(global::System.String value);
        partial void Onweltador_tech_contact_emailChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String service_order_status
        {
            get
            {
                return _service_order_status;
            }
            set
            {
                Onservice_order_statusChanging(value);
                ReportPropertyChanging("service_order_status");
                // The status is free text. Any string or null is stored, and this class checks no
                // set of allowed states and no order of transitions.
                _service_order_status = StructuralObject.SetValidValue(value, true, "service_order_status");
                ReportPropertyChanged("service_order_status");
                Onservice_order_statusChanged();
            }
        }
        private global::System.String _service_order_status;
        partial void Onservice_order_statusChanging(global::System.String value);
        partial void Onservice_order_statusChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> valid_from
        {
            get
            {
                return _valid_from;
            }
            set
            {
                Onvalid_fromChanging(value);
                ReportPropertyChanging("valid_from");
                // Nullable dates pass through unchecked: null and any DateTime value are stored as
                // given.
                _valid_from = StructuralObject.SetValidValue(value, "valid_from");
                ReportPropertyChanged("valid_from");
                Onvalid_fromChanged();
            }
        }
        private Nullable<global::System.DateTime> _valid_from;
        partial void Onvalid_fromChanging(Nullable<global::System.DateTime> value);
        partial void Onvalid_fromChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> valid_to
        {
            get
            {
                return _valid_to;
            }
            set
            {
                Onvalid_toChanging(value);
                ReportPropertyChanging("valid_to");
                // Stored independently of valid_from, with no ordering between the two dates
                // enforced in this class.
                _valid_to = StructuralObject.SetValidValue(value, "valid_to");
                ReportPropertyChanged("valid_to");
                Onvalid_toChanged();
            }
        }
        private Nullable<global::System.DateTime> _valid_to;
        partial void Onvalid_toChanging(Nullable<global::System.DateTime> value);
        partial void Onvalid_toChanged();

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "FK_service_instance_tab_service_order_tab", "service_instance_tab")]
        public EntityCollection<ServiceInstance> service_instance_tab
        {
            // XmlIgnore and SoapIgnore keep this collection out of XML and SOAP output, while
            // DataMember keeps it in data contract output.
            get
            {
                // Each read asks the relationship manager for the collection, by relationship name
                // and by the role at the other end. The collection therefore lives in the manager,
                // not in a field of this class. Both strings must match the relationship named in
                // the attribute above.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.FK_service_instance_tab_service_order_tab", "service_instance_tab");
            }
            set
            {
                // A null assignment is ignored and leaves the current collection in place. A
                // non-null collection is handed to the manager to become this order's collection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.FK_service_instance_tab_service_order_tab", "service_instance_tab", value);
                }
            }
        }

        #endregion

    }
}
