/*
 * Maps one TransactionLogSummary row for the Entity Framework's ObjectContext, whose entity key is
 * the pair of application_name and weltador_customer_id. The factory method sets the two key
 * strings and transaction_count, and leaves the three nullable strings null. Every property setter
 * follows the same order: the partial Changing hook, ReportPropertyChanging, validation and
 * assignment through StructuralObject.SetValidValue, ReportPropertyChanged, then the partial
 * Changed hook. The two Report calls feed the change tracker and raise the property-change events.
 * Only the key setters skip all of this when the new value equals the stored one.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="TransactionLogSummary")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class TransactionLogSummary : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new TransactionLogSummary object.
        /// </summary>
        /// <param name="application_name">Initial value of the application_name property.</param>
        /// <param name="weltador_customer_id">Initial value of the weltador_customer_id property.</param>
        /// <param name="transaction_count">Initial value of the transaction_count property.</param>
        public static TransactionLogSummary CreateTransactionLogSummary(global::System.String application_name, global::System.String weltador_customer_id, global::System.Int32 transaction_count)
        {
            // The values pass through the public setters, so the null checks and key guards apply.
            // For example, a null application_name equals the new object's null field, so the
            // guarded block is skipped and no ConstraintException is raised at creation.
            TransactionLogSummary transactionLogSummary = new TransactionLogSummary();
            transactionLogSummary.application_name = application_name;
            transactionLogSummary.weltador_customer_id = weltador_customer_id;
            transactionLogSummary.transaction_count = transaction_count;
            return transactionLogSummary;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String application_name
        {
            get
            {
                return _application_name;
            }
            set
            {
                // String != compares values ordinally, so assigning "Billing" over "Billing" is a
                // no-op, but "billing" over "Billing" counts as a change. Skipping equal values
                // keeps an unchanged key assignment away from the change tracker, which guards key
                // members of tracked entities.
                if (_application_name != value)
                {
                    Onapplication_nameChanging(value);
                    // This must come before the field is overwritten, so the change tracker can
                    // capture the original value for the later update.
                    ReportPropertyChanging("application_name");
                    // Passing false marks the column non-nullable, so a null value makes
                    // SetValidValue throw a ConstraintException and the field keeps its old value.
                    _application_name = StructuralObject.SetValidValue(value, false, "application_name");
                    ReportPropertyChanged("application_name");
                    Onapplication_nameChanged();
                }
            }
        }
        /// <summary>
        /// Backing field for the first half of the composite key; it is null until assigned.
        /// </summary>
        private global::System.String _application_name;
        /// <summary>
        /// If no other part of this partial class implements these hooks, the language drops both
        /// the declarations and their calls.
        /// </summary>
        partial void Onapplication_nameChanging(global::System.String value);
        partial void Onapplication_nameChanged();
    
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
                // Second half of the key. Rows ("App", "C1") and ("App", "C2") are separate
                // entities, while two rows both ("App", "C1") would collide in the ObjectContext.
                if (_weltador_customer_id != value)
                {
                    Onweltador_customer_idChanging(value);
                    ReportPropertyChanging("weltador_customer_id");
                    _weltador_customer_id = StructuralObject.SetValidValue(value, false, "weltador_customer_id");
                    ReportPropertyChanged("weltador_customer_id");
                    Onweltador_customer_idChanged();
                }
            }
        }
        private global::System.String _weltador_customer_id;
        partial void Onweltador_customer_idChanging(global::System.String value);
        partial void Onweltador_customer_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String weltador_customer_name
        {
            get
            {
                return _weltador_customer_name;
            }
            set
            {
                // Non-key setters have no equality guard, so even reassigning the same name raises
                // both notifications and reports the property to the tracker.
                Onweltador_customer_nameChanging(value);
                ReportPropertyChanging("weltador_customer_name");
                // Passing true lets null through, which clears the customer name.
                _weltador_customer_name = StructuralObject.SetValidValue(value, true, "weltador_customer_name");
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
        public global::System.String vendor_id
        {
            get
            {
                return _vendor_id;
            }
            set
            {
                Onvendor_idChanging(value);
                ReportPropertyChanging("vendor_id");
                // Nullable like the customer name; null is stored as given.
                _vendor_id = StructuralObject.SetValidValue(value, true, "vendor_id");
                ReportPropertyChanged("vendor_id");
                Onvendor_idChanged();
            }
        }
        private global::System.String _vendor_id;
        partial void Onvendor_idChanging(global::System.String value);
        partial void Onvendor_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String client_vendor_id
        {
            get
            {
                return _client_vendor_id;
            }
            set
            {
                Onclient_vendor_idChanging(value);
                ReportPropertyChanging("client_vendor_id");
                // Same nullable handling as vendor_id. The two ids are independent fields, and
                // nothing here links their values.
                _client_vendor_id = StructuralObject.SetValidValue(value, true, "client_vendor_id");
                ReportPropertyChanged("client_vendor_id");
                Onclient_vendor_idChanged();
            }
        }
        private global::System.String _client_vendor_id;
        partial void Onclient_vendor_idChanging(global::System.String value);
        partial void Onclient_vendor_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 transaction_count
        {
            get
            {
                return _transaction_count;
            }
            set
            {
                Ontransaction_countChanging(value);
                ReportPropertyChanging("transaction_count");
                // The Int32 overload has no null case to check, so any value, including zero or a
                // negative count, is stored as given.
                _transaction_count = StructuralObject.SetValidValue(value, "transaction_count");
                ReportPropertyChanged("transaction_count");
                Ontransaction_countChanged();
            }
        }
        /// <summary>
        /// Holds 0 until the factory or the setter assigns a count.
        /// </summary>
        private global::System.Int32 _transaction_count;
        partial void Ontransaction_countChanging(global::System.Int32 value);
        partial void Ontransaction_countChanged();

        #endregion

    }
}
