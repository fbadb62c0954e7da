// Stand-in for Entity Framework 4's System.Data.Objects.DataClasses: the base classes of the generated entity
// classes (StructuralObject, EntityObject), their relationships and the Edm* mapping attributes.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace System.Data.Objects.DataClasses
{
    #region Attributes

    /// <summary>
    /// Marks a class as an entity type of the conceptual model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class EdmEntityTypeAttribute : Attribute
    {
        public string NamespaceName { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Marks a property as a scalar property of an entity type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class EdmScalarPropertyAttribute : Attribute
    {
        public EdmScalarPropertyAttribute()
        {
            IsNullable = true;
        }

        public bool EntityKeyProperty { get; set; }

        public bool IsNullable { get; set; }
    }

    /// <summary>
    /// Marks a navigation property: the relationship and the role it leads to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class EdmRelationshipNavigationPropertyAttribute : Attribute
    {
        public EdmRelationshipNavigationPropertyAttribute(string relationshipNamespaceName, string relationshipName, string targetRoleName)
        {
            RelationshipNamespaceName = relationshipNamespaceName;
            RelationshipName = relationshipName;
            TargetRoleName = targetRoleName;
        }

        public string RelationshipNamespaceName { get; private set; }

        public string RelationshipName { get; private set; }

        public string TargetRoleName { get; private set; }
    }

    #endregion

    #region Interfaces

    public interface IEntityWithKey
    {
        EntityKey EntityKey { get; set; }
    }

    public interface IEntityWithRelationships
    {
        RelationshipManager RelationshipManager { get; }
    }

    #endregion

    #region StructuralObject

    /// <summary>
    /// Base of entity classes: property change reporting and value validation.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public abstract class StructuralObject : INotifyPropertyChanging, INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [field: NonSerialized]
        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void ReportPropertyChanging(string property)
        {
            var handler = PropertyChanging;
            if (handler != null)
                handler(this, new PropertyChangingEventArgs(property));
        }

        protected virtual void ReportPropertyChanged(string property)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }

        protected internal static T SetValidValue<T>(T value, string propertyName)
        {
            return value;
        }

        protected internal static string SetValidValue(string value, bool isNullable, string propertyName)
        {
            if (value == null && !isNullable)
                throw new ConstraintException(string.Format("This property cannot be set to a null value. ({0})", propertyName));
            return value;
        }

        protected internal static string SetValidValue(string value, bool isNullable)
        {
            return SetValidValue(value, isNullable, null);
        }

        protected internal static byte[] SetValidValue(byte[] value, bool isNullable, string propertyName)
        {
            if (value == null && !isNullable)
                throw new ConstraintException(string.Format("This property cannot be set to a null value. ({0})", propertyName));
            return value;
        }

        protected internal static byte[] SetValidValue(byte[] value, bool isNullable)
        {
            return SetValidValue(value, isNullable, null);
        }

        protected internal static byte[] GetValidValue(byte[] currentValue)
        {
            return currentValue == null ? null : (byte[])currentValue.Clone();
        }
    }

    #endregion

    #region EntityObject

    /// <summary>
    /// Base of the generated entity classes: state, key and relationships within an object context.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public abstract class EntityObject : StructuralObject, IEntityWithKey, IEntityWithRelationships
    {
        [NonSerialized]
        internal ObjectStateEntry Entry;

        [NonSerialized]
        internal bool LoadingValues;

        [NonSerialized]
        private RelationshipManager relationships;

        private EntityKey entityKey;

        [Browsable(false)]
        public EntityState EntityState
        {
            get { return Entry == null ? EntityState.Detached : Entry.State; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityKey EntityKey
        {
            get { return entityKey; }
            set
            {
                if (Entry != null && Entry.State != EntityState.Added && value != entityKey)
                    throw new InvalidOperationException("The EntityKey of an attached object cannot be changed.");
                entityKey = value;
            }
        }

        RelationshipManager IEntityWithRelationships.RelationshipManager
        {
            get { return relationships ?? (relationships = new RelationshipManager(this)); }
        }

        protected override void ReportPropertyChanging(string property)
        {
            if (!LoadingValues && Entry != null && Entry.State != EntityState.Added)
            {
                var scalar = EntityTypeInfo.Get(GetType()).Find(property);
                if (scalar != null && scalar.IsKey)
                    throw new InvalidOperationException(string.Format("The property '{0}' is part of the object's key information and cannot be modified.", property));
            }
            base.ReportPropertyChanging(property);
        }

        protected override void ReportPropertyChanged(string property)
        {
            if (!LoadingValues && Entry != null && Entry.State == EntityState.Unchanged)
                Entry.State = EntityState.Modified;
            base.ReportPropertyChanged(property);
        }
    }

    #endregion

    #region Relationships

    /// <summary>
    /// The related ends of one entity. A related object is found through the foreign-key property of the
    /// dependent that carries the name of the principal's key property.
    /// </summary>
    [Serializable]
    public class RelationshipManager
    {
        private readonly EntityObject owner;

        [NonSerialized]
        private Dictionary<string, RelatedEnd> ends = new Dictionary<string, RelatedEnd>();

        internal RelationshipManager(EntityObject owner)
        {
            this.owner = owner;
        }

        public static RelationshipManager Create(IEntityWithRelationships owner)
        {
            // The owner is cast to EntityObject, so an owner of any other IEntityWithRelationships
            // type throws InvalidCastException here. Entity Framework accepts any such owner.
            return new RelationshipManager((EntityObject)owner);
        }

        public EntityReference<TTargetEntity> GetRelatedReference<TTargetEntity>(string relationshipName, string targetRoleName) where TTargetEntity : class
        {
            return (EntityReference<TTargetEntity>)GetEnd(relationshipName, targetRoleName, () => new EntityReference<TTargetEntity>());
        }

        public EntityCollection<TTargetEntity> GetRelatedCollection<TTargetEntity>(string relationshipName, string targetRoleName) where TTargetEntity : class
        {
            return (EntityCollection<TTargetEntity>)GetEnd(relationshipName, targetRoleName, () => new EntityCollection<TTargetEntity>());
        }

        public void InitializeRelatedReference<TTargetEntity>(string relationshipName, string targetRoleName, EntityReference<TTargetEntity> entityReference) where TTargetEntity : class
        {
            SetEnd(relationshipName, targetRoleName, entityReference);
        }

        public void InitializeRelatedCollection<TTargetEntity>(string relationshipName, string targetRoleName, EntityCollection<TTargetEntity> entityCollection) where TTargetEntity : class
        {
            SetEnd(relationshipName, targetRoleName, entityCollection);
        }

        private RelatedEnd GetEnd(string relationshipName, string targetRoleName, Func<RelatedEnd> create)
        {
            if (ends == null)
                ends = new Dictionary<string, RelatedEnd>();
            string name = relationshipName + "/" + targetRoleName;
            RelatedEnd end;
            if (!ends.TryGetValue(name, out end))
            {
                end = create();
                end.Owner = owner;
                ends[name] = end;
            }
            return end;
        }

        private void SetEnd(string relationshipName, string targetRoleName, RelatedEnd end)
        {
            if (ends == null)
                ends = new Dictionary<string, RelatedEnd>();
            end.Owner = owner;
            ends[relationshipName + "/" + targetRoleName] = end;
        }
    }

    /// <summary>
    /// One end of a relationship, seen from its owner.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class RelatedEnd
    {
        [NonSerialized]
        internal EntityObject Owner;

        public bool IsLoaded { get; protected set; }

        /// <summary>
        /// Loads the related objects from the owner's context.
        /// </summary>
        public abstract void Load();

        internal ObjectContext OwnerContext
        {
            get { return Owner != null && Owner.Entry != null ? Owner.Entry.Manager.Context : null; }
        }

        /// <summary>
        /// The (property name, value) pairs that select related objects: for each key property of
        /// <paramref name="keyType"/>, the value of <paramref name="source"/>'s property of that name, provided
        /// <paramref name="otherType"/> has a property of that name too. Null when the types share no such key.
        /// </summary>
        internal static List<KeyValuePair<string, object>> Match(Type keyType, Type otherType, object source)
        {
            var otherInfo = EntityTypeInfo.Get(otherType);
            var sourceInfo = EntityTypeInfo.Get(source.GetType());
            var result = new List<KeyValuePair<string, object>>();
            foreach (var key in EntityTypeInfo.Get(keyType).KeyProperties)
            {
                var property = sourceInfo.Find(key.Name);
                if (property == null || otherInfo.Find(key.Name) == null)
                    return null;
                result.Add(new KeyValuePair<string, object>(key.Name, property.Property.GetValue(source, null)));
            }
            return result.Count == 0 ? null : result;
        }
    }

    /// <summary>
    /// The end of a relationship that leads to one object.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class EntityReference<TEntity> : RelatedEnd where TEntity : class
    {
        private TEntity value;

        public TEntity Value
        {
            get
            {
                if (value == null && !IsLoaded)
                {
                    var context = OwnerContext;
                    if (context != null && context.ContextOptions.LazyLoadingEnabled)
                        Load();
                }
                return value;
            }
            set
            {
                this.value = value;
                IsLoaded = value != null;
                if (value != null && Owner != null)
                {
                    // A foreign-key association: the owner's foreign-key properties take the principal's key.
                    var targetInfo = EntityTypeInfo.Get(typeof(TEntity));
                    var ownerInfo = EntityTypeInfo.Get(Owner.GetType());
                    foreach (var key in targetInfo.KeyProperties)
                    {
                        var fk = ownerInfo.Find(key.Name);
                        var principalKey = key.Property.GetValue(value, null);
                        if (fk != null && !Equals(fk.Property.GetValue(Owner, null), principalKey))
                            fk.Property.SetValue(Owner, principalKey, null);
                    }
                }
            }
        }

        public override void Load()
        {
            var context = OwnerContext;
            if (context == null)
                throw new InvalidOperationException("The related object cannot be loaded: the owner is not attached to an object context.");
            var match = Match(typeof(TEntity), Owner.GetType(), Owner);
            value = match == null || match.Any(m => m.Value == null) ? null : context.FindRelated<TEntity>(match).FirstOrDefault();
            IsLoaded = true;
        }
    }

    /// <summary>
    /// The end of a relationship that leads to many objects.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class EntityCollection<TEntity> : RelatedEnd, ICollection<TEntity> where TEntity : class
    {
        private readonly List<TEntity> items = new List<TEntity>();

        private void EnsureLoaded()
        {
            if (!IsLoaded)
            {
                var context = OwnerContext;
                if (context != null && context.ContextOptions.LazyLoadingEnabled)
                    Load();
            }
        }

        public override void Load()
        {
            var context = OwnerContext;
            if (context == null)
                throw new InvalidOperationException("The related objects cannot be loaded: the owner is not attached to an object context.");
            var match = Match(Owner.GetType(), typeof(TEntity), Owner);
            if (match != null)
            {
                foreach (var item in context.FindRelated<TEntity>(match))
                {
                    if (!items.Contains(item))
                        items.Add(item);
                }
            }
            IsLoaded = true;
        }

        public int Count
        {
            get
            {
                EnsureLoaded();
                return items.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(TEntity item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            EnsureLoaded();
            if (items.Contains(item))
                return;
            items.Add(item);
            // The new dependent takes the owner's key in its foreign-key properties.
            var ownerInfo = EntityTypeInfo.Get(Owner.GetType());
            var itemInfo = EntityTypeInfo.Get(item.GetType());
            foreach (var key in ownerInfo.KeyProperties)
            {
                var fk = itemInfo.Find(key.Name);
                if (fk != null)
                    fk.Property.SetValue(item, key.Property.GetValue(Owner, null), null);
            }
            var context = OwnerContext;
            var entity = item as EntityObject;
            if (context != null && entity != null && entity.Entry == null)
                context.AddObject(context.EntitySetNameOf(item.GetType()), item);
        }

        public bool Remove(TEntity item)
        {
            // The item is only dropped from the list, and its foreign-key properties and its
            // entity state are left as they are. Entity Framework also removes the relationship
            // between the two objects.
            EnsureLoaded();
            return items.Remove(item);
        }

        public void Clear()
        {
            // Clear only empties the list, without loading first and without touching the removed
            // objects or IsLoaded. Entity Framework removes the relationship to each related
            // object.
            items.Clear();
        }

        public bool Contains(TEntity item)
        {
            EnsureLoaded();
            return items.Contains(item);
        }

        public void CopyTo(TEntity[] array, int arrayIndex)
        {
            EnsureLoaded();
            items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            EnsureLoaded();
            // The caller enumerates a copy, so adding or removing items during a foreach does not
            // throw. Entity Framework's enumerator throws InvalidOperationException when the
            // collection changes during enumeration.
            return items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    #endregion
}
