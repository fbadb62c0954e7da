/*
 * Maps one TransactionOrder row for the Entity Framework's ObjectContext, keyed by the integer
 * tx_order_id. It also links the row to a ServiceOrder through the
 * FK_transaction_order_tab_service_order_tab association. The factory method sets the five
 * non-nullable scalars and leaves start_date null and the ServiceOrder link unset. Every scalar
 * setter runs the Changing hook, ReportPropertyChanging, SetValidValue, ReportPropertyChanged and
 * the Changed hook, in that order. The navigation members read and write that link through the
 * entity's RelationshipManager. The service_order_id scalar and the service_order_tab reference
 * are separate members, each set by its own code.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="TransactionOrder")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class TransactionOrder : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new TransactionOrder object.
        /// </summary>
        /// <param name="tx_order_id">Initial value of the tx_order_id property.</param>
        /// <param name="service_order_id">Initial value of the service_order_id property.</param>
        /// <param name="ordered_quantity">Initial value of the ordered_quantity property.</param>
        /// <param name="remaining_quantity">Initial value of the remaining_quantity property.</param>
        /// <param name="expire_date">Initial value of the expire_date property.</param>
        public static TransactionOrder CreateTransactionOrder(global::System.Int32 tx_order_id, global::System.Int32 service_order_id, global::System.Int32 ordered_quantity, global::System.Int32 remaining_quantity, global::System.DateTime expire_date)
        {
            // Setting the quantities in this order has no effect on their values; the setters do
            // not check any one quantity against another.
            TransactionOrder transactionOrder = new TransactionOrder();
            transactionOrder.tx_order_id = tx_order_id;
            transactionOrder.service_order_id = service_order_id;
            transactionOrder.ordered_quantity = ordered_quantity;
            transactionOrder.remaining_quantity = remaining_quantity;
            transactionOrder.expire_date = expire_date;
            return transactionOrder;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 tx_order_id
        {
            get
            {
                return _tx_order_id;
            }
            set
            {
                // Integer equality makes reassigning, say, 42 over 42 a no-op, so an unchanged key
                // value does not reach ReportPropertyChanging.
                if (_tx_order_id != value)
                {
                    Ontx_order_idChanging(value);
                    ReportPropertyChanging("tx_order_id");
                    // The Int32 overload accepts any value, so 0 or a negative id passes through
                    // unchanged.
                    _tx_order_id = StructuralObject.SetValidValue(value, "tx_order_id");
                    ReportPropertyChanged("tx_order_id");
                    Ontx_order_idChanged();
                }
            }
        }
        private global::System.Int32 _tx_order_id;
        partial void Ontx_order_idChanging(global::System.Int32 value);
        partial void Ontx_order_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 service_order_id
        {
            get
            {
                return _service_order_id;
            }
            set
            {
                // Unguarded, so each assignment reports a change even if the number is the same.
                // Changing this number does not change the related object returned by
                // service_order_tab.
                Onservice_order_idChanging(value);
                ReportPropertyChanging("service_order_id");
                _service_order_id = StructuralObject.SetValidValue(value, "service_order_id");
                ReportPropertyChanged("service_order_id");
                Onservice_order_idChanged();
            }
        }
        private global::System.Int32 _service_order_id;
        partial void Onservice_order_idChanging(global::System.Int32 value);
        partial void Onservice_order_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ordered_quantity
        {
            get
            {
                return _ordered_quantity;
            }
            set
            {
                Onordered_quantityChanging(value);
                ReportPropertyChanging("ordered_quantity");
                // Any Int32 is stored; no lower bound is enforced here.
                _ordered_quantity = StructuralObject.SetValidValue(value, "ordered_quantity");
                ReportPropertyChanged("ordered_quantity");
                Onordered_quantityChanged();
            }
        }
        private global::System.Int32 _ordered_quantity;
        partial void Onordered_quantityChanging(global::System.Int32 value);
        partial void Onordered_quantityChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 remaining_quantity
        {
            get
            {
                return _remaining_quantity;
            }
            set
            {
                Onremaining_quantityChanging(value);
                ReportPropertyChanging("remaining_quantity");
                // No comparison with ordered_quantity is made, so, for example, ordered 10 with
                // remaining 15, or a negative remainder, is accepted by this setter.
                _remaining_quantity = StructuralObject.SetValidValue(value, "remaining_quantity");
                ReportPropertyChanged("remaining_quantity");
                Onremaining_quantityChanged();
            }
        }
        private global::System.Int32 _remaining_quantity;
        partial void Onremaining_quantityChanging(global::System.Int32 value);
        partial void Onremaining_quantityChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> start_date
        {
            get
            {
                return _start_date;
            }
            set
            {
                Onstart_dateChanging(value);
                ReportPropertyChanging("start_date");
                // The nullable overload stores null as given, which clears a previously set start.
                _start_date = StructuralObject.SetValidValue(value, "start_date");
                ReportPropertyChanged("start_date");
                Onstart_dateChanged();
            }
        }
        private Nullable<global::System.DateTime> _start_date;
        partial void Onstart_dateChanging(Nullable<global::System.DateTime> value);
        partial void Onstart_dateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime expire_date
        {
            get
            {
                return _expire_date;
            }
            set
            {
                Onexpire_dateChanging(value);
                ReportPropertyChanging("expire_date");
                // Non-nullable, so if it is never assigned it holds DateTime.MinValue. The setter
                // applies no ordering check against start_date.
                _expire_date = StructuralObject.SetValidValue(value, "expire_date");
                ReportPropertyChanged("expire_date");
                Onexpire_dateChanged();
            }
        }
        private global::System.DateTime _expire_date;
        partial void Onexpire_dateChanging(global::System.DateTime value);
        partial void Onexpire_dateChanged();

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "FK_transaction_order_tab_service_order_tab", "service_order_tab")]
        public ServiceOrder service_order_tab
        {
            get
            {
                // Reads the Value of the same EntityReference that service_order_tabReference
                // exposes. It is null when no related ServiceOrder has been loaded or attached for
                // this association.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceOrder>("Weltador.Cloud.AdminDb.cloudadminModel.FK_transaction_order_tab_service_order_tab", "service_order_tab").Value;
            }
            // Assigning a ServiceOrder sets the relationship through the RelationshipManager, and
            // assigning null removes it. The association and role strings must match those in the
            // model and in the getter.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceOrder>("Weltador.Cloud.AdminDb.cloudadminModel.FK_transaction_order_tab_service_order_tab", "service_order_tab").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ServiceOrder> service_order_tabReference
        {
            get
            {
                // Returns the reference object itself, which carries the related entity's key and
                // lets callers load the ServiceOrder explicitly without touching the entity.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceOrder>("Weltador.Cloud.AdminDb.cloudadminModel.FK_transaction_order_tab_service_order_tab", "service_order_tab");
            }
            set
            {
                // A null value is ignored, so the setter cannot clear the reference. A non-null
                // one is handed to InitializeRelatedReference, which lets a deserialized reference
                // be connected to this entity.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ServiceOrder>("Weltador.Cloud.AdminDb.cloudadminModel.FK_transaction_order_tab_service_order_tab", "service_order_tab", value);
                }
            }
        }

        #endregion

    }
}
