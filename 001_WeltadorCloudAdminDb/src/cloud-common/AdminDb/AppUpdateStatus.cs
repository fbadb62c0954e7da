/*
 * Defines an Entity Framework entity that stores a UTC timestamp against an instance ID. The
 * factory sets both required members. InstanceID is the entity key, and every property write goes
 * through the base class change-reporting calls so that an ObjectContext tracking the object sees
 * the edit.
 */
namespace Weltador.Cloud.AdminDb
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    /// <summary>
    /// IsReference=true makes the data contract serializer keep object identity, so an entity
    /// reached twice in a graph is written once and referenced after that.
    /// </summary>
    [Serializable]
    [DataContract(IsReference=true)]
    [EdmEntityType(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="AppUpdateStatus")]
    public class AppUpdateStatus : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new AppUpdateStatus object.
        /// </summary>
        /// <param name="instanceID">Initial value of the InstanceID property.</param>
        /// <param name="lastUpdatedUtc">Initial value of the LastUpdatedUtc property.</param>
        public static AppUpdateStatus CreateAppUpdateStatus(global::System.String instanceID, global::System.DateTime lastUpdatedUtc)
        {
            AppUpdateStatus appUpdateStatus = new AppUpdateStatus();
            appUpdateStatus.InstanceID = instanceID;
            appUpdateStatus.LastUpdatedUtc = lastUpdatedUtc;
            return appUpdateStatus;
        }

        #endregion

        #region Primitive Properties
    
        private string _InstanceID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public string InstanceID
        {
            get
            {
                return _InstanceID;
            }
            set
            {
                // Assigning the current key again skips the notifications. EF rejects
                // ReportPropertyChanging on a key member of a tracked entity, so only a real
                // change reaches it.
                if (_InstanceID != value)
                {
                    ReportPropertyChanging("InstanceID");
                    // Passing false as the nullability flag makes SetValidValue throw a
                    // ConstraintException for a null ID.
                    _InstanceID = StructuralObject.SetValidValue(value, false, "InstanceID");
                    ReportPropertyChanged("InstanceID");
                }
            }
        }
    
        private System.DateTime _LastUpdatedUtc;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public System.DateTime LastUpdatedUtc
        {
            get
            {
                return _LastUpdatedUtc;
            }
            set
            {
                // Unlike the key, this setter has no equality check, so writing the same timestamp
                // again still reports a change.
                ReportPropertyChanging("LastUpdatedUtc");
                _LastUpdatedUtc = StructuralObject.SetValidValue(value, "LastUpdatedUtc");
                ReportPropertyChanged("LastUpdatedUtc");
            }
        }

        #endregion

               
    }
}
