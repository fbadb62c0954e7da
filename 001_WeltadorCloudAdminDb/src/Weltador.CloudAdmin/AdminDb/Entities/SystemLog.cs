/*
 * Maps one system log row to an Entity Framework object with an integer key, a date, two required
 * strings and three optional strings. The factory fills the four required columns through their
 * setters. Each setter runs, in order, a partial hook, a change-tracker notice, validation and
 * storage, a second notice and a closing hook. Required strings fail on null inside the setter,
 * while the optional columns accept null and start there.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="SystemLog")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class SystemLog : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SystemLog object.
        /// </summary>
        /// <param name="LogID">Initial value of the LogID property.</param>
        /// <param name="LogDate">Initial value of the LogDate property.</param>
        /// <param name="Category">Initial value of the Category property.</param>
        /// <param name="Source">Initial value of the Source property.</param>
        public static SystemLog CreateSystemLog(global::System.Int32 LogID, global::System.DateTime LogDate, global::System.String Category, global::System.String Source)
        {
            // Only the four required columns are set, so Message, WeltadorCustomerID and SystemID
            // stay null. A null Category or Source throws inside this call, and the caller gets
            // the exception instead of an object.
            SystemLog systemLog = new SystemLog();
            // Passing 0 leaves the key untouched and raises no notice, because the new object
            // already holds 0 and the key setter compares first.
            systemLog.LogID = LogID;
            systemLog.LogDate = LogDate;
            systemLog.Category = Category;
            systemLog.Source = Source;
            return systemLog;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 LogID
        {
            get
            {
                return _LogID;
            }
            set
            {
                // The equality check keeps a same-value assignment from reporting a key change,
                // which Entity Framework refuses on an entity attached to a context. A different
                // value still proceeds.
                if (_LogID != value)
                {
                    OnLogIDChanging(value);
                    ReportPropertyChanging("LogID");
                    _LogID = StructuralObject.SetValidValue(value, "LogID");
                    ReportPropertyChanged("LogID");
                    OnLogIDChanged();
                }
            }
        }
        /// <summary>
        /// Holds 0 on a new object, and the guard above compares against it.
        /// </summary>
        private global::System.Int32 _LogID;
        partial void OnLogIDChanging(global::System.Int32 value);
        partial void OnLogIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime LogDate
        {
            get
            {
                return _LogDate;
            }
            set
            {
                OnLogDateChanging(value);
                ReportPropertyChanging("LogDate");
                // The DateTime is stored as given, with no check on range or kind. An object made
                // with new rather than the factory keeps DateTime.MinValue until this is set.
                _LogDate = StructuralObject.SetValidValue(value, "LogDate");
                ReportPropertyChanged("LogDate");
                OnLogDateChanged();
            }
        }
        private global::System.DateTime _LogDate;
        partial void OnLogDateChanging(global::System.DateTime value);
        partial void OnLogDateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Category
        {
            get
            {
                return _Category;
            }
            set
            {
                // Runs before validation, so an implemented hook can receive a null that the next
                // lines then reject.
                OnCategoryChanging(value);
                ReportPropertyChanging("Category");
                // With false, a null Category throws a ConstraintException after the changing
                // notice and leaves the old value in place. This setter has no equality check, so
                // re-assigning the same text still reports a change.
                _Category = StructuralObject.SetValidValue(value, false, "Category");
                ReportPropertyChanged("Category");
                OnCategoryChanged();
            }
        }
        private global::System.String _Category;
        partial void OnCategoryChanging(global::System.String value);
        partial void OnCategoryChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Source
        {
            get
            {
                return _Source;
            }
            set
            {
                OnSourceChanging(value);
                ReportPropertyChanging("Source");
                // Source follows the same rule: null is refused here, not at save time.
                _Source = StructuralObject.SetValidValue(value, false, "Source");
                ReportPropertyChanged("Source");
                OnSourceChanged();
            }
        }
        private global::System.String _Source;
        partial void OnSourceChanging(global::System.String value);
        partial void OnSourceChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Message
        {
            get
            {
                return _Message;
            }
            set
            {
                OnMessageChanging(value);
                ReportPropertyChanging("Message");
                // Passing true accepts null, so a log entry may leave its message unset.
                _Message = StructuralObject.SetValidValue(value, true, "Message");
                ReportPropertyChanged("Message");
                OnMessageChanged();
            }
        }
        private global::System.String _Message;
        partial void OnMessageChanging(global::System.String value);
        partial void OnMessageChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String WeltadorCustomerID
        {
            get
            {
                return _WeltadorCustomerID;
            }
            set
            {
                OnWeltadorCustomerIDChanging(value);
                ReportPropertyChanging("WeltadorCustomerID");
                // Optional like Message: any string, including null, is stored without further
                // checks.
                _WeltadorCustomerID = StructuralObject.SetValidValue(value, true, "WeltadorCustomerID");
                ReportPropertyChanged("WeltadorCustomerID");
                OnWeltadorCustomerIDChanged();
            }
        }
        private global::System.String _WeltadorCustomerID;
        partial void OnWeltadorCustomerIDChanging(global::System.String value);
        partial void OnWeltadorCustomerIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String SystemID
        {
            get
            {
                return _SystemID;
            }
            set
            {
                OnSystemIDChanging(value);
                ReportPropertyChanging("SystemID");
                // The last optional column. Null is stored as is, and the changed notices still
                // fire.
                _SystemID = StructuralObject.SetValidValue(value, true, "SystemID");
                ReportPropertyChanged("SystemID");
                OnSystemIDChanged();
            }
        }
        private global::System.String _SystemID;
        partial void OnSystemIDChanging(global::System.String value);
        partial void OnSystemIDChanged();

        #endregion

    }
}
