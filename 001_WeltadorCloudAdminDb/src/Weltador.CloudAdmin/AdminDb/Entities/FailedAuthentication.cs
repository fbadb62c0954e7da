/*
 * Maps one FailedAuthentication row onto an Entity Framework EntityObject: an integer FailureID
 * key plus the SystemID, UserName and FailureUtc columns, none of them nullable. Each setter runs
 * a partial Changing hook, ReportPropertyChanging, a validated write, ReportPropertyChanged and a
 * partial Changed hook, which keeps the change tracker informed. Only FailureID skips this
 * sequence when the value is unchanged. The class has no navigation properties.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="FailedAuthentication")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class FailedAuthentication : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new FailedAuthentication object.
        /// </summary>
        /// <param name="FailureID">Initial value of the FailureID property.</param>
        /// <param name="SystemID">Initial value of the SystemID property.</param>
        /// <param name="UserName">Initial value of the UserName property.</param>
        /// <param name="FailureUtc">Initial value of the FailureUtc property.</param>
        public static FailedAuthentication CreateFailedAuthentication(global::System.Int32 FailureID, global::System.String SystemID, global::System.String UserName, global::System.DateTime FailureUtc)
        {
            // Fills every non-nullable column. A null SystemID or UserName throws in its setter,
            // and a FailureID of 0 leaves the key at its default without calling the hooks.
            FailedAuthentication failedAuthentication = new FailedAuthentication();
            failedAuthentication.FailureID = FailureID;
            failedAuthentication.SystemID = SystemID;
            failedAuthentication.UserName = UserName;
            failedAuthentication.FailureUtc = FailureUtc;
            return failedAuthentication;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 FailureID
        {
            get
            {
                return _FailureID;
            }
            set
            {
                // This guard makes assigning the current key a no-op. A real key change on an
                // attached, non-Added entity is rejected by the framework in
                // ReportPropertyChanging.
                if (_FailureID != value)
                {
                    OnFailureIDChanging(value);
                    ReportPropertyChanging("FailureID");
                    _FailureID = StructuralObject.SetValidValue(value, "FailureID");
                    ReportPropertyChanged("FailureID");
                    OnFailureIDChanged();
                }
            }
        }
        private global::System.Int32 _FailureID;
        partial void OnFailureIDChanging(global::System.Int32 value);
        partial void OnFailureIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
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
                // The false argument rejects null with a ConstraintException; an empty SystemID is
                // accepted.
                _SystemID = StructuralObject.SetValidValue(value, false, "SystemID");
                ReportPropertyChanged("SystemID");
                OnSystemIDChanged();
            }
        }
        private global::System.String _SystemID;
        partial void OnSystemIDChanging(global::System.String value);
        partial void OnSystemIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                OnUserNameChanging(value);
                ReportPropertyChanging("UserName");
                // Same non-null rule as SystemID; the name is stored exactly as given, with no
                // trimming or case change.
                _UserName = StructuralObject.SetValidValue(value, false, "UserName");
                ReportPropertyChanged("UserName");
                OnUserNameChanged();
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
        public global::System.DateTime FailureUtc
        {
            get
            {
                return _FailureUtc;
            }
            set
            {
                OnFailureUtcChanging(value);
                ReportPropertyChanging("FailureUtc");
                // SetValidValue does no DateTime.Kind conversion, so callers must supply the UTC
                // value themselves.
                _FailureUtc = StructuralObject.SetValidValue(value, "FailureUtc");
                ReportPropertyChanged("FailureUtc");
                OnFailureUtcChanged();
            }
        }
        private global::System.DateTime _FailureUtc;
        /// <summary>
        /// Optional partial hooks for FailureUtc; calling them has no effect unless another part of
        /// the class implements them.
        /// </summary>
        partial void OnFailureUtcChanging(global::System.DateTime value);
        partial void OnFailureUtcChanged();

        #endregion

    }
}
