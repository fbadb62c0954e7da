/*
 * Defines an Entity Framework entity for a session record: a session ID as key, a system ID, a
 * user name, a UTC start time and an integer Factors value. CreateClientSession sets all five
 * members, each of which is declared non-nullable. Each setter wraps the field write in
 * ReportPropertyChanging and ReportPropertyChanged so that the owning ObjectContext records the
 * change.
 */
namespace Weltador.Cloud.AdminDb
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    [Serializable]
    [DataContract(IsReference=true)]
    [EdmEntityType(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="ClientSession")]
    public class ClientSession : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ClientSession object.
        /// </summary>
        /// <param name="sessionID">Initial value of the SessionID property.</param>
        /// <param name="systemID">Initial value of the SystemID property.</param>
        /// <param name="userName">Initial value of the UserName property.</param>
        /// <param name="startedUtc">Initial value of the StartedUtc property.</param>
        /// <param name="factors">Initial value of the Factors property.</param>
        public static ClientSession CreateClientSession(global::System.String sessionID, global::System.String systemID, global::System.String userName, global::System.DateTime startedUtc, global::System.Int32 factors)
        {
            // The string setters throw on null while the object is being filled. A null argument
            // therefore surfaces as an exception, and the caller never receives a partly built
            // object.
            ClientSession clientSession = new ClientSession();
            clientSession.SessionID = sessionID;
            clientSession.SystemID = systemID;
            clientSession.UserName = userName;
            clientSession.StartedUtc = startedUtc;
            clientSession.Factors = factors;
            return clientSession;
        }

        #endregion

        #region Primitive Properties
    
        private string _SessionID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public string SessionID
        {
            get
            {
                return _SessionID;
            }
            set
            {
                // SessionID is the entity key, so the setter reports only when the value differs.
                // Reassigning the same ID to an attached entity is then a no-op instead of a
                // key-modification error.
                if (_SessionID != value)
                {
                    ReportPropertyChanging("SessionID");
                    _SessionID = StructuralObject.SetValidValue(value, false, "SessionID");
                    ReportPropertyChanged("SessionID");
                }
            }
        }
    
        private string _SystemID;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string SystemID
        {
            get
            {
                return _SystemID;
            }
            set
            {
                // Non-key setters report unconditionally, so assigning an identical SystemID still
                // flags the property as modified in the state manager.
                ReportPropertyChanging("SystemID");
                // The false argument rejects null with a ConstraintException, matching
                // IsNullable=false on the attribute. An empty string passes.
                _SystemID = StructuralObject.SetValidValue(value, false, "SystemID");
                ReportPropertyChanged("SystemID");
            }
        }
    
        private string _UserName;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                ReportPropertyChanging("UserName");
                _UserName = StructuralObject.SetValidValue(value, false, "UserName");
                ReportPropertyChanged("UserName");
            }
        }
    
        private global::System.DateTime _StartedUtc;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.DateTime StartedUtc
        {
            get
            {
                return _StartedUtc;
            }
            set
            {
                // The DateTime overload of SetValidValue has no nullability flag because DateTime
                // is a value type. The value is stored as given, and its Kind is neither checked
                // nor converted to UTC here.
                ReportPropertyChanging("StartedUtc");
                _StartedUtc = StructuralObject.SetValidValue(value, "StartedUtc");
                ReportPropertyChanged("StartedUtc");
            }
        }
    
        private global::System.Int32 _Factors;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Int32 Factors
        {
            get
            {
                return _Factors;
            }
            set
            {
                // No range check is applied, so any Int32, including zero or a negative number, is
                // accepted and stored.
                ReportPropertyChanging("Factors");
                _Factors = StructuralObject.SetValidValue(value, "Factors");
                ReportPropertyChanged("Factors");
            }
        }

        #endregion   
    }
}
