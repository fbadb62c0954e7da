// Stand-in for Entity Framework 4's ObjectContext: tracks entity objects and saves their changes to the store file
// that the connection string names (see EntityConnection for the connection-string form).
using System.Collections;
using System.Collections.Generic;
using System.Data.EntityClient;
using System.Data.Metadata.Edm;
using System.Data.Objects.DataClasses;
using System.Linq;

namespace System.Data.Objects
{
    /// <summary>
    /// Options of an object context.
    /// </summary>
    public sealed class ObjectContextOptions
    {
        internal ObjectContextOptions()
        {
        }

        /// <summary>
        /// Whether navigation properties of tracked objects load their related objects when read.
        /// </summary>
        public bool LazyLoadingEnabled { get; set; }

        public bool ProxyCreationEnabled { get; set; }
    }

    /// <summary>
    /// A parameter of a function import.
    /// </summary>
    public sealed class ObjectParameter
    {
        public ObjectParameter(string name, object value)
        {
            Name = name;
            Value = value;
            // A null value gives a parameter of type object here, whereas EF's ObjectParameter
            // rejects a null value with an ArgumentNullException, since it cannot infer the
            // parameter's type.
            ParameterType = value == null ? typeof(object) : value.GetType();
        }

        public ObjectParameter(string name, Type type)
        {
            Name = name;
            ParameterType = type;
        }

        public string Name { get; private set; }

        public Type ParameterType { get; private set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Queries and saves entity objects of the entity sets that a derived context declares as ObjectSet properties.
    /// </summary>
    public class ObjectContext : IDisposable
    {
        private readonly Dictionary<string, Type> entitySets = new Dictionary<string, Type>(StringComparer.Ordinal);
        private readonly Dictionary<string, Func<IEnumerable>> definingQueries = new Dictionary<string, Func<IEnumerable>>(StringComparer.Ordinal);
        private readonly Dictionary<string, Func<ObjectParameter[], int>> functions = new Dictionary<string, Func<ObjectParameter[], int>>(StringComparer.Ordinal);
        private readonly EntityStore store;
        private int storeReads;

        #region Constructors

        public ObjectContext(string connectionString) : this(new EntityConnection(connectionString), null)
        {
        }

        protected ObjectContext(string connectionString, string defaultContainerName) : this(new EntityConnection(connectionString), defaultContainerName)
        {
        }

        public ObjectContext(EntityConnection connection) : this(connection, null)
        {
        }

        protected ObjectContext(EntityConnection connection, string defaultContainerName)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");
            Connection = connection;
            DefaultContainerName = defaultContainerName ?? GetType().Name;
            ContextOptions = new ObjectContextOptions();
            ObjectStateManager = new ObjectStateManager(this);
            store = EntityStore.Open(connection.StoreFile);
            foreach (var property in GetType().GetProperties())
            {
                var type = property.PropertyType;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ObjectSet<>))
                    entitySets[property.Name] = type.GetGenericArguments()[0];
            }
            MetadataWorkspace = new MetadataWorkspace(DefaultContainerName, entitySets.Select(e => new EntitySet(e.Key, new EntityType(EntityTypeInfo.Get(e.Value).EdmName))));
        }

        #endregion

        #region Properties

        public EntityConnection Connection { get; private set; }

        public ObjectContextOptions ContextOptions { get; private set; }

        public string DefaultContainerName { get; set; }

        public ObjectStateManager ObjectStateManager { get; private set; }

        public MetadataWorkspace MetadataWorkspace { get; private set; }

        #endregion

        #region Model

        public ObjectSet<TEntity> CreateObjectSet<TEntity>(string entitySetName) where TEntity : class
        {
            Type type;
            // A name that is not yet an entity set is registered here as a new set of TEntity. EF
            // instead throws when the name is not an entity set of the container. Only a name
            // already bound to another type throws in this stub.
            if (entitySets.TryGetValue(entitySetName, out type) && type != typeof(TEntity))
                throw new ArgumentException(string.Format("The EntitySet '{0}' is not of type '{1}'.", entitySetName, typeof(TEntity).Name));
            entitySets[entitySetName] = typeof(TEntity);
            return new ObjectSet<TEntity>(this, entitySetName);
        }

        /// <summary>
        /// Declares an entity set that the store computes from other sets, as a view (the DefiningQuery of EF's
        /// store model). The query reads the other sets without tracking; the set is read-only.
        /// </summary>
        protected void SetDefiningQuery<TEntity>(string entitySetName, Func<IEnumerable<TEntity>> definingQuery) where TEntity : class
        {
            definingQueries[entitySetName] = definingQuery;
        }

        /// <summary>
        /// Declares a store function (a stored procedure) that ExecuteFunction runs; it returns the rows it affected.
        /// </summary>
        protected void SetStoreFunction(string functionName, Func<ObjectParameter[], int> body)
        {
            functions[functionName] = body;
        }

        public static Type GetObjectType(Type type)
        {
            // Every type comes back unchanged here, whereas EF maps a generated proxy type back to
            // the entity type it derives from.
            return type;
        }

        internal string EntitySetNameOf(Type type)
        {
            var name = entitySets.Where(e => e.Value == type).Select(e => e.Key).FirstOrDefault();
            if (name == null)
                throw new InvalidOperationException(string.Format("Mapping and metadata information could not be found for EntityType '{0}'.", type.FullName));
            return name;
        }

        private EntityTypeInfo SetType(string entitySetName, object entity)
        {
            Type type;
            if (entitySetName == null || !entitySets.TryGetValue(entitySetName, out type))
                throw new InvalidOperationException(string.Format("The EntitySet name '{0}.{1}' could not be found.", DefaultContainerName, entitySetName));
            if (entity != null && !type.IsInstanceOfType(entity))
                throw new ArgumentException(string.Format("An object of type '{0}' cannot belong to the EntitySet '{1}'.", entity.GetType().Name, entitySetName));
            return EntityTypeInfo.Get(type);
        }

        private static EntityObject AsEntity(object entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            var e = entity as EntityObject;
            if (e == null)
                throw new InvalidOperationException(string.Format("The type '{0}' is not an entity type.", entity.GetType().FullName));
            return e;
        }

        #endregion

        #region Tracking

        public void AddObject(string entitySetName, object entity)
        {
            SetType(entitySetName, entity);
            ObjectStateManager.Add(AsEntity(entity), entitySetName, EntityState.Added);
        }

        public void AttachTo(string entitySetName, object entity)
        {
            var e = AsEntity(entity);
            if (string.IsNullOrEmpty(entitySetName) && e.EntityKey != null)
                entitySetName = e.EntityKey.EntitySetName;
            SetType(entitySetName, entity);
            ObjectStateManager.Add(e, entitySetName, EntityState.Unchanged);
        }

        public void Attach(IEntityWithKey entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            if (entity.EntityKey == null)
                throw new InvalidOperationException("An object with a null EntityKey value cannot be attached to an object context.");
            AttachTo(entity.EntityKey.EntitySetName, entity);
        }

        public void Detach(object entity)
        {
            ObjectStateEntry entry;
            if (!ObjectStateManager.TryGetObjectStateEntry(AsEntity(entity), out entry))
                throw new InvalidOperationException("The object cannot be detached because it is not attached to the ObjectStateManager.");
            ObjectStateManager.Remove(entry);
        }

        public void DeleteObject(object entity)
        {
            ObjectStateEntry entry;
            if (!ObjectStateManager.TryGetObjectStateEntry(AsEntity(entity), out entry))
                throw new InvalidOperationException("The object cannot be deleted because it was not found in the ObjectStateManager.");
            if (entry.State == EntityState.Added)
                ObjectStateManager.Remove(entry);
            else
                entry.State = EntityState.Deleted;
        }

        #endregion

        #region Store

        /// <summary>
        /// Writes the added, modified and deleted objects to the store; returns their number.
        /// </summary>
        public int SaveChanges()
        {
            var entries = ObjectStateManager.GetObjectStateEntries(EntityState.Added | EntityState.Modified | EntityState.Deleted).ToList();
            if (entries.Count == 0)
                return 0;
            var changes = new List<StoreChange>();
            foreach (var entry in entries)
            {
                if (definingQueries.ContainsKey(entry.EntitySetName))
                    throw new UpdateException(string.Format("Unable to update the EntitySet '{0}' because it has a DefiningQuery.", entry.EntitySetName));
                var type = SetType(entry.EntitySetName, null);
                changes.Add(new StoreChange
                {
                    State = entry.State,
                    EntitySetName = entry.EntitySetName,
                    Type = type,
                    Key = entry.State == EntityState.Added ? null : entry.EntityKey,
                    Row = entry.State == EntityState.Deleted ? null : type.ToRow(entry.Entity)
                });
            }
            store.Apply(changes);
            for (int i = 0; i < entries.Count; i++)
            {
                var entry = entries[i];
                var identity = changes[i].Type.IdentityKey;
                if (entry.State == EntityState.Added && identity != null)
                {
                    var entity = (EntityObject)entry.Entity;
                    entity.LoadingValues = true;
                    try
                    {
                        identity.Property.SetValue(entity, changes[i].Row[identity.Name], null);
                    }
                    finally
                    {
                        entity.LoadingValues = false;
                    }
                }
                ObjectStateManager.AcceptChanges(entry);
            }
            return entries.Count;
        }

        public void Refresh(RefreshMode refreshMode, object entity)
        {
            ObjectStateEntry entry;
            if (!ObjectStateManager.TryGetObjectStateEntry(AsEntity(entity), out entry) || entry.State == EntityState.Added)
                throw new InvalidOperationException("The object to refresh is not attached to the ObjectStateManager or is in the added state.");
            // With ClientWins this stub only turns an unchanged object into a modified one and
            // reads nothing from the store. EF also updates the entry's original values from the
            // store.
            if (refreshMode == RefreshMode.ClientWins)
            {
                if (entry.State == EntityState.Unchanged)
                    entry.State = EntityState.Modified;
                return;
            }
            var type = SetType(entry.EntitySetName, null);
            var row = store.Find(entry.EntityKey, type);
            if (row == null)
            {
                // The row is gone from the store: the object leaves the context.
                ObjectStateManager.Remove(entry);
                return;
            }
            Load((EntityObject)entity, type, row);
            entry.State = EntityState.Unchanged;
        }

        public void Refresh(RefreshMode refreshMode, IEnumerable collection)
        {
            foreach (var entity in collection.Cast<object>().ToList())
                Refresh(refreshMode, entity);
        }

        public int ExecuteFunction(string functionName, params ObjectParameter[] parameters)
        {
            Func<ObjectParameter[], int> body;
            if (!functions.TryGetValue(functionName, out body))
                throw new InvalidOperationException(string.Format("The FunctionImport '{0}' could not be found in the container '{1}'.", functionName, DefaultContainerName));
            return body(parameters);
        }

        private static void Load(EntityObject entity, EntityTypeInfo type, IDictionary<string, object> row)
        {
            entity.LoadingValues = true;
            try
            {
                type.Fill(entity, row);
            }
            finally
            {
                entity.LoadingValues = false;
            }
        }

        /// <summary>
        /// The objects of an entity set: the tracked object where one has the row's key, a new tracked object
        /// otherwise, or with NoTracking a fresh copy of every row.
        /// </summary>
        internal List<T> Materialize<T>(string entitySetName, MergeOption mergeOption)
        {
            return ReadCopies<T>(entitySetName).Select(copy => (T)Track(entitySetName, copy, mergeOption)).ToList();
        }

        /// <summary>
        /// Fresh copies of the rows of an entity set (of a view: the results of its defining query), not tracked.
        /// </summary>
        internal List<T> ReadCopies<T>(string entitySetName)
        {
            Func<IEnumerable> definingQuery;
            if (definingQueries.TryGetValue(entitySetName, out definingQuery))
            {
                storeReads++;
                try
                {
                    return definingQuery().Cast<T>().ToList();
                }
                finally
                {
                    storeReads--;
                }
            }
            var type = SetType(entitySetName, null);
            var result = new List<T>();
            foreach (var row in store.Read(entitySetName, type))
            {
                var copy = (EntityObject)type.Materialize(row);
                copy.EntityKey = type.CreateKey(entitySetName, row);
                result.Add((T)(object)copy);
            }
            return result;
        }

        /// <summary>
        /// Merges a copy read from the store into this context: with NoTracking (and for views) the copy itself; else
        /// the object already tracked under its key (its values overwritten for OverwriteChanges, and for
        /// PreserveChanges when unchanged) or the copy, now tracked as unchanged.
        /// </summary>
        internal object Track(string entitySetName, object copy, MergeOption mergeOption)
        {
            var entity = copy as EntityObject;
            if (entity == null || mergeOption == MergeOption.NoTracking || storeReads > 0 || definingQueries.ContainsKey(entitySetName))
                return copy;
            ObjectStateEntry entry;
            if (ObjectStateManager.TryGetObjectStateEntry(entity.EntityKey, out entry))
            {
                if (mergeOption == MergeOption.OverwriteChanges || (mergeOption == MergeOption.PreserveChanges && entry.State == EntityState.Unchanged))
                {
                    var type = SetType(entitySetName, null);
                    Load((EntityObject)entry.Entity, type, type.ToRow(entity));
                    entry.State = EntityState.Unchanged;
                }
                return entry.Entity;
            }
            ObjectStateManager.Add(entity, entitySetName, EntityState.Unchanged);
            return entity;
        }

        /// <summary>
        /// The tracked objects of type T whose named properties have the given values.
        /// </summary>
        internal IEnumerable<T> FindRelated<T>(IList<KeyValuePair<string, object>> match)
        {
            var type = EntityTypeInfo.Get(typeof(T));
            var properties = match.Select(m => new { Property = type.Find(m.Key).Property, m.Value }).ToList();
            return Materialize<T>(EntitySetNameOf(typeof(T)), MergeOption.AppendOnly)
                .Where(item => properties.All(p => Equals(p.Property.GetValue(item, null), p.Value)))
                .ToList();
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Disposing only clears the tracked entries. EF's ObjectContext also disposes the
            // connection when the context created it from a connection string.
            if (disposing)
                ObjectStateManager.Clear();
        }
    }
}
