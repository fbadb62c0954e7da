// Stand-in for the types Entity Framework 4 (System.Data.Entity.dll) declares in namespace System.Data:
// EntityState, EntityKey, EntityKeyMember and the exceptions SaveChanges throws.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace System.Data
{
    /// <summary>
    /// The state of an entity object in an object context.
    /// </summary>
    [Flags]
    public enum EntityState
    {
        Detached = 1,
        Unchanged = 2,
        Added = 4,
        Deleted = 8,
        Modified = 16
    }

    /// <summary>
    /// One key property name and value of an <see cref="EntityKey"/>.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityKeyMember
    {
        public EntityKeyMember()
        {
        }

        public EntityKeyMember(string keyName, object keyValue)
        {
            Key = keyName;
            Value = keyValue;
        }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public object Value { get; set; }

        public override string ToString()
        {
            return string.Format("[{0}, {1}]", Key, Value);
        }
    }

    /// <summary>
    /// Identifies an entity: its entity set and the values of its key properties.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public sealed class EntityKey : IEquatable<EntityKey>
    {
        public EntityKey()
        {
        }

        public EntityKey(string qualifiedEntitySetName, IEnumerable<KeyValuePair<string, object>> entityKeyValues)
        {
            int dot = qualifiedEntitySetName.IndexOf('.');
            EntityContainerName = dot < 0 ? null : qualifiedEntitySetName.Substring(0, dot);
            EntitySetName = dot < 0 ? qualifiedEntitySetName : qualifiedEntitySetName.Substring(dot + 1);
            EntityKeyValues = entityKeyValues.Select(kv => new EntityKeyMember(kv.Key, kv.Value)).ToArray();
        }

        [DataMember]
        public string EntitySetName { get; set; }

        [DataMember]
        public string EntityContainerName { get; set; }

        [DataMember]
        public EntityKeyMember[] EntityKeyValues { get; set; }

        /// <summary>
        /// True for the key of an added entity before SaveChanges gave it its store values.
        /// </summary>
        public bool IsTemporary
        {
            get { return EntityKeyValues == null; }
        }

        public bool Equals(EntityKey other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (IsTemporary || other.IsTemporary)
                return false;
            if (EntitySetName != other.EntitySetName || EntityKeyValues.Length != other.EntityKeyValues.Length)
                return false;
            for (int i = 0; i < EntityKeyValues.Length; i++)
            {
                if (EntityKeyValues[i].Key != other.EntityKeyValues[i].Key || !Equals(EntityKeyValues[i].Value, other.EntityKeyValues[i].Value))
                    return false;
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EntityKey);
        }

        public override int GetHashCode()
        {
            if (IsTemporary)
                return base.GetHashCode();
            int hash = (EntitySetName ?? "").GetHashCode();
            foreach (var member in EntityKeyValues)
                hash = hash * 31 + (member.Value == null ? 0 : member.Value.GetHashCode());
            return hash;
        }

        public static bool operator ==(EntityKey a, EntityKey b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(EntityKey a, EntityKey b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return EntitySetName + (IsTemporary ? "(temporary)" : "(" + string.Join(", ", EntityKeyValues.Select(m => m.ToString())) + ")");
        }
    }

    /// <summary>
    /// Thrown by SaveChanges when the store refuses a change (duplicate key, missing value of a non-nullable column).
    /// </summary>
    [Serializable]
    public class UpdateException : DataException
    {
        public UpdateException()
        {
        }

        public UpdateException(string message) : base(message)
        {
        }

        public UpdateException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected UpdateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Thrown by SaveChanges when an update or delete found no row with the entity's key in the store.
    /// </summary>
    [Serializable]
    public sealed class OptimisticConcurrencyException : UpdateException
    {
        public OptimisticConcurrencyException()
        {
        }

        public OptimisticConcurrencyException(string message) : base(message)
        {
        }

        public OptimisticConcurrencyException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
