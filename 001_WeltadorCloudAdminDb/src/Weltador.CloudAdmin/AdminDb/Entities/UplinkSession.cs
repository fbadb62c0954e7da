/*
 * Maps one UplinkSession row for the Entity Framework's ObjectContext, keyed by the SystemID
 * string, with a required Token and StartedUtc. The factory method sets all three properties,
 * since none of them is nullable. Every setter calls ReportPropertyChanging before storing the
 * value and ReportPropertyChanged after it, which lets the change tracker record original and new
 * values, with partial hooks around both calls. Only SystemID skips the sequence when the value is
 * unchanged.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="UplinkSession")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class UplinkSession : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new UplinkSession object.
        /// </summary>
        /// <param name="SystemID">Initial value of the SystemID property.</param>
        /// <param name="Token">Initial value of the Token property.</param>
        /// <param name="StartedUtc">Initial value of the StartedUtc property.</param>
        public static UplinkSession CreateUplinkSession(global::System.String SystemID, global::System.String Token, global::System.DateTime StartedUtc)
        {
            // Because the properties are set through their setters, a null Token throws a
            // ConstraintException here. A null SystemID is the exception: it matches the new
            // object's null field, so its guard skips validation.
            UplinkSession uplinkSession = new UplinkSession();
            uplinkSession.SystemID = SystemID;
            uplinkSession.Token = Token;
            uplinkSession.StartedUtc = StartedUtc;
            return uplinkSession;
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
                // An ordinal string comparison stops a same-value key assignment before it reaches
                // ReportPropertyChanging.
                if (_SystemID != value)
                {
                    OnSystemIDChanging(value);
                    ReportPropertyChanging("SystemID");
                    _SystemID = StructuralObject.SetValidValue(value, false, "SystemID");
                    ReportPropertyChanged("SystemID");
                    OnSystemIDChanged();
                }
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
        public global::System.String Token
        {
            get
            {
                return _Token;
            }
            set
            {
                OnTokenChanging(value);
                ReportPropertyChanging("Token");
                // Passing false rejects null with a ConstraintException, leaving the old token in
                // place. With no equality guard, writing the same token still reports a change.
                _Token = StructuralObject.SetValidValue(value, false, "Token");
                ReportPropertyChanged("Token");
                OnTokenChanged();
            }
        }
        private global::System.String _Token;
        partial void OnTokenChanging(global::System.String value);
        partial void OnTokenChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime StartedUtc
        {
            get
            {
                return _StartedUtc;
            }
            set
            {
                OnStartedUtcChanging(value);
                ReportPropertyChanging("StartedUtc");
                // Non-nullable DateTime: it is stored as given and defaults to DateTime.MinValue
                // until assigned.
                _StartedUtc = StructuralObject.SetValidValue(value, "StartedUtc");
                ReportPropertyChanged("StartedUtc");
                OnStartedUtcChanged();
            }
        }
        private global::System.DateTime _StartedUtc;
        partial void OnStartedUtcChanging(global::System.DateTime value);
        partial void OnStartedUtcChanged();

        #endregion

    }
}
