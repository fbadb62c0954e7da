/*
 * Maps one Upload row for the Entity Framework's ObjectContext, keyed by the UploadID string. Its
 * due and completed times are required, while its start time and completion id may be null. The
 * factory method sets the three non-nullable properties: the key, DueUtc and CompletedUtc. Every
 * setter brackets the assignment with ReportPropertyChanging and ReportPropertyChanged, so the
 * change tracker can record the original value before the new one is stored, and partial hooks
 * surround both calls. Only the key setter skips unchanged values.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="Upload")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Upload : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Upload object.
        /// </summary>
        /// <param name="UploadID">Initial value of the UploadID property.</param>
        /// <param name="DueUtc">Initial value of the DueUtc property.</param>
        /// <param name="CompletedUtc">Initial value of the CompletedUtc property.</param>
        public static Upload CreateUpload(global::System.String UploadID, global::System.DateTime DueUtc, global::System.DateTime CompletedUtc)
        {
            // The factory requires a CompletedUtc value because that column is non-nullable, while
            // StartedUtc and CompletedID stay null until set.
            Upload upload = new Upload();
            upload.UploadID = UploadID;
            upload.DueUtc = DueUtc;
            upload.CompletedUtc = CompletedUtc;
            return upload;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String UploadID
        {
            get
            {
                return _UploadID;
            }
            set
            {
                // Reassigning the same id string does nothing; a different one goes through
                // validation. For a new object, null equals the null field, so it skips the check.
                if (_UploadID != value)
                {
                    OnUploadIDChanging(value);
                    ReportPropertyChanging("UploadID");
                    // A non-null id replaces the old one. A null id assigned over an existing one
                    // makes SetValidValue throw a ConstraintException.
                    _UploadID = StructuralObject.SetValidValue(value, false, "UploadID");
                    ReportPropertyChanged("UploadID");
                    OnUploadIDChanged();
                }
            }
        }
        private global::System.String _UploadID;
        partial void OnUploadIDChanging(global::System.String value);
        partial void OnUploadIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime DueUtc
        {
            get
            {
                return _DueUtc;
            }
            set
            {
                OnDueUtcChanging(value);
                ReportPropertyChanging("DueUtc");
                // Any DateTime is accepted; the setter does not compare it with StartedUtc or
                // CompletedUtc.
                _DueUtc = StructuralObject.SetValidValue(value, "DueUtc");
                ReportPropertyChanged("DueUtc");
                OnDueUtcChanged();
            }
        }
        private global::System.DateTime _DueUtc;
        partial void OnDueUtcChanging(global::System.DateTime value);
        partial void OnDueUtcChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime CompletedUtc
        {
            get
            {
                return _CompletedUtc;
            }
            set
            {
                OnCompletedUtcChanging(value);
                ReportPropertyChanging("CompletedUtc");
                // Being non-nullable, this property cannot hold null, so it has a DateTime value
                // even before any completion time is assigned: DateTime.MinValue by default, or
                // whatever the factory was given.
                _CompletedUtc = StructuralObject.SetValidValue(value, "CompletedUtc");
                ReportPropertyChanged("CompletedUtc");
                OnCompletedUtcChanged();
            }
        }
        private global::System.DateTime _CompletedUtc;
        partial void OnCompletedUtcChanging(global::System.DateTime value);
        partial void OnCompletedUtcChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> StartedUtc
        {
            get
            {
                return _StartedUtc;
            }
            set
            {
                OnStartedUtcChanging(value);
                ReportPropertyChanging("StartedUtc");
                // Nullable, so assigning null clears a recorded start; unlike DueUtc it may stay
                // unset.
                _StartedUtc = StructuralObject.SetValidValue(value, "StartedUtc");
                ReportPropertyChanged("StartedUtc");
                OnStartedUtcChanged();
            }
        }
        private Nullable<global::System.DateTime> _StartedUtc;
        partial void OnStartedUtcChanging(Nullable<global::System.DateTime> value);
        partial void OnStartedUtcChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> CompletedID
        {
            get
            {
                return _CompletedID;
            }
            set
            {
                OnCompletedIDChanging(value);
                ReportPropertyChanging("CompletedID");
                // The nullable Int32 overload stores null or any integer as given. Nothing in this
                // setter ties it to CompletedUtc.
                _CompletedID = StructuralObject.SetValidValue(value, "CompletedID");
                ReportPropertyChanged("CompletedID");
                OnCompletedIDChanged();
            }
        }
        private Nullable<global::System.Int32> _CompletedID;
        partial void OnCompletedIDChanging(Nullable<global::System.Int32> value);
        partial void OnCompletedIDChanged();

        #endregion

    }
}
