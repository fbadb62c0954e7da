// Stand-in for Entity Framework 4's ObjectStateManager and ObjectStateEntry: the objects a context tracks, by key.
using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Linq;

namespace System.Data.Objects
{
    /// <summary>
    /// The tracking record of one entity object in one context.
    /// </summary>
    public class ObjectStateEntry
    {
        private EntityState state;

        internal ObjectStateEntry(ObjectStateManager manager, EntityObject entity, string entitySetName, EntityState state)
        {
            Manager = manager;
            Entity = entity;
            EntitySetName = entitySetName;
            this.state = state;
        }

        internal ObjectStateManager Manager { get; private set; }

        internal string EntitySetName { get; private set; }

        public object Entity { get; private set; }

        public EntityKey EntityKey
        {
            get { return ((EntityObject)Entity).EntityKey; }
        }

        public EntityState State
        {
            get { return state; }
            internal set { state = value; }
        }

        public ObjectStateManager ObjectStateManager
        {
            get { return Manager; }
        }

        public void ChangeState(EntityState state)
        {
            Manager.ChangeObjectState(Entity, state);
        }
    }

    /// <summary>
    /// The entity objects a context tracks and their states.
    /// </summary>
    public class ObjectStateManager
    {
        private readonly Dictionary<EntityKey, ObjectStateEntry> keyed = new Dictionary<EntityKey, ObjectStateEntry>();
        private readonly List<ObjectStateEntry> added = new List<ObjectStateEntry>();

        internal ObjectStateManager(ObjectContext context)
        {
            Context = context;
        }

        internal ObjectContext Context { get; private set; }

        public IEnumerable<ObjectStateEntry> GetObjectStateEntries(EntityState state)
        {
            return keyed.Values.Concat(added).Where(e => (e.State & state) != 0).ToList();
        }

        public ObjectStateEntry GetObjectStateEntry(object entity)
        {
            ObjectStateEntry entry;
            if (!TryGetObjectStateEntry(entity, out entry))
                throw new InvalidOperationException(string.Format("The ObjectStateManager does not contain an ObjectStateEntry with a reference to an object of type '{0}'.", entity.GetType().FullName));
            return entry;
        }

        public bool TryGetObjectStateEntry(object entity, out ObjectStateEntry entry)
        {
            var key = entity as EntityKey;
            if (key != null)
                return TryGetObjectStateEntry(key, out entry);
            var e = entity as EntityObject;
            entry = e != null && e.Entry != null && e.Entry.Manager == this ? e.Entry : null;
            return entry != null;
        }

        public bool TryGetObjectStateEntry(EntityKey key, out ObjectStateEntry entry)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            return keyed.TryGetValue(key, out entry);
        }

        public ObjectStateEntry ChangeObjectState(object entity, EntityState entityState)
        {
            var entry = GetObjectStateEntry(entity);
            var e = (EntityObject)entity;
            switch (entityState)
            {
                case EntityState.Detached:
                    Remove(entry);
                    return entry;
                case EntityState.Added:
                    if (entry.State != EntityState.Added)
                    {
                        keyed.Remove(e.EntityKey);
                        entry.State = EntityState.Added;
                        added.Add(entry);
                        // This stub clears the key of an entry moved to Added, so
                        // `TryGetObjectStateEntry` with a key cannot find it. In Entity Framework
                        // an added entity instead carries a temporary `EntityKey` whose
                        // `IsTemporary` is true.
                        e.EntityKey = null;
                    }
                    break;
                default:
                    if (entry.State == EntityState.Added)
                    {
                        var key = EntityTypeInfo.Get(e.GetType()).CreateKey(entry.EntitySetName, e);
                        CheckKeyFree(key, entry);
                        added.Remove(entry);
                        e.EntityKey = key;
                        keyed[key] = entry;
                    }
                    break;
            }
            // Switching to Modified only sets the state in this stub. Entity Framework's
            // `ChangeObjectState` also marks every scalar property of the entity as modified.
            entry.State = entityState;
            return entry;
        }

        #region Tracking

        internal ObjectStateEntry Add(EntityObject entity, string entitySetName, EntityState state)
        {
            if (entity.Entry != null)
            {
                if (entity.Entry.Manager != this)
                    throw new InvalidOperationException("An entity object cannot be referenced by multiple instances of IEntityChangeTracker.");
                if (state == EntityState.Added || entity.Entry.State == EntityState.Added)
                    throw new InvalidOperationException("The object cannot be added to the ObjectStateManager because it already has an EntityKey or is already tracked.");
                return entity.Entry;
            }
            var entry = new ObjectStateEntry(this, entity, entitySetName, state);
            if (state == EntityState.Added)
            {
                // As in `ChangeObjectState`, an added entity is left with a null key here, not the
                // temporary key Entity Framework gives it.
                entity.EntityKey = null;
                added.Add(entry);
            }
            else
            {
                var key = EntityTypeInfo.Get(entity.GetType()).CreateKey(entitySetName, entity);
                if (entity.EntityKey != null && !entity.EntityKey.IsTemporary && entity.EntityKey != key)
                    throw new InvalidOperationException("The object's EntityKey does not match the values of its key properties.");
                CheckKeyFree(key, null);
                entity.EntityKey = key;
                keyed[key] = entry;
            }
            entity.Entry = entry;
            return entry;
        }

        private void CheckKeyFree(EntityKey key, ObjectStateEntry self)
        {
            ObjectStateEntry other;
            if (keyed.TryGetValue(key, out other) && other != self)
                throw new InvalidOperationException("An object with the same key already exists in the ObjectStateManager. The ObjectStateManager cannot track multiple objects with the same key.");
        }

        internal void Remove(ObjectStateEntry entry)
        {
            if (entry.State == EntityState.Added)
                added.Remove(entry);
            else
                keyed.Remove(((EntityObject)entry.Entity).EntityKey);
            ((EntityObject)entry.Entity).Entry = null;
            entry.State = EntityState.Detached;
        }

        /// <summary>
        /// After a save: added entries get their key, deleted ones leave, all others are unchanged.
        /// </summary>
        internal void AcceptChanges(ObjectStateEntry entry)
        {
            var entity = (EntityObject)entry.Entity;
            switch (entry.State)
            {
                case EntityState.Deleted:
                    Remove(entry);
                    break;
                case EntityState.Added:
                    var key = EntityTypeInfo.Get(entity.GetType()).CreateKey(entry.EntitySetName, entity);
                    ObjectStateEntry other;
                    if (keyed.TryGetValue(key, out other))
                        throw new InvalidOperationException("AcceptChanges cannot continue because the object's key values conflict with another object in the ObjectStateManager.");
                    added.Remove(entry);
                    entity.EntityKey = key;
                    entry.State = EntityState.Unchanged;
                    keyed[key] = entry;
                    break;
                default:
                    entry.State = EntityState.Unchanged;
                    break;
            }
        }

        internal void Clear()
        {
            foreach (var entry in keyed.Values.Concat(added).ToList())
                Remove(entry);
        }

        #endregion
    }
}
