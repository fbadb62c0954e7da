/*
 * Defines an Entity Framework entity keyed by SystemID and UserName together, with a StartUtc
 * time. CreateUserAuthenticating fills the three values through the public setters, so each one is
 * reported to the change tracker like any other assignment. Each setter runs a partial hook,
 * reports the change, stores the checked value, reports again and runs a second hook. The key
 * setters do all of this only when the value really differs.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="UserAuthenticating")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class UserAuthenticating : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new UserAuthenticating object.
        /// </summary>
        /// <param name="SystemID">Initial value of the SystemID property.</param>
        /// <param name="UserName">Initial value of the UserName property.</param>
        /// <param name="StartUtc">Initial value of the StartUtc property.</param>
        public static UserAuthenticating CreateUserAuthenticating(global::System.String SystemID, global::System.String UserName, global::System.DateTime StartUtc)
        {
            // The factory uses the setters rather than the fields, so the null checks and change
            // notifications apply here too; a null SystemID or UserName is rejected at once.
            UserAuthenticating userAuthenticating = new UserAuthenticating();
            userAuthenticating.SystemID = SystemID;
            userAuthenticating.UserName = UserName;
            userAuthenticating.StartUtc = StartUtc;
            return userAuthenticating;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String SystemID
        {
            get
            {
                return _SystemID;
            }
            set
            {
                // Strings compare by value here, so assigning equal text raises no notifications
                // and leaves the entity unmodified.
                if (_SystemID != value)
                {
                    // Order matters: ReportPropertyChanging must run before the field is written
                    // so the old value can still be read, and ReportPropertyChanged only after it.
                    OnSystemIDChanging(value);
                    ReportPropertyChanging("SystemID");
                    // The false argument marks the column as not nullable, so a null value is
                    // rejected before the field is written.
                    _SystemID = StructuralObject.SetValidValue(value, false, "SystemID");
                    ReportPropertyChanged("SystemID");
                    OnSystemIDChanged();
                }
            }
        }
        private global::System.String _SystemID;
        /// <summary>
        /// These hooks do nothing unless another part of this partial class implements them;
        /// OnSystemIDChanging gets the new value while the field still holds the old one.
        /// </summary>
        partial void OnSystemIDChanging(global::System.String value);
        partial void OnSystemIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                if (_UserName != value)
                {
                    OnUserNameChanging(value);
                    ReportPropertyChanging("UserName");
                    _UserName = StructuralObject.SetValidValue(value, false, "UserName");
                    ReportPropertyChanged("UserName");
                    OnUserNameChanged();
                }
            }
        }
        private global::System.String _UserName;
        partial void OnUserNameChanging(global::System.String value);
        partial void OnUserNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime StartUtc
        {
            get
            {
                return _StartUtc;
            }
            set
            {
                // Unlike the key setters there is no equality check, so assigning the same
                // DateTime still runs both hooks and both notifications.
                OnStartUtcChanging(value);
                ReportPropertyChanging("StartUtc");
                _StartUtc = StructuralObject.SetValidValue(value, "StartUtc");
                ReportPropertyChanged("StartUtc");
                OnStartUtcChanged();
            }
        }
        /// <summary>
        /// Nothing checks DateTime.Kind; the value is stored as given even if it is not in UTC.
        /// </summary>
        private global::System.DateTime _StartUtc;
        partial void OnStartUtcChanging(global::System.DateTime value);
        partial void OnStartUtcChanged();

        #endregion

    }
}
