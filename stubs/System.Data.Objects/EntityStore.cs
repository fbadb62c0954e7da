// Stand-in for the database behind Entity Framework 4: each entity set is a list of rows kept in memory and written to
// one JSON file, the file the connection string names. Every context of a process that names the same file shares one
// store; a change of the file by another process is read in before the next query or save. Changes saved inside an
// ambient System.Transactions transaction are undone when it rolls back.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Transactions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Data.Objects
{
    /// <summary>
    /// The rows of all entity sets of one store file.
    /// </summary>
    internal sealed class EntityStore
    {
        private static readonly Dictionary<string, EntityStore> stores = new Dictionary<string, EntityStore>(StringComparer.Ordinal);

        private readonly string path;
        private readonly Dictionary<string, StoreSet> sets = new Dictionary<string, StoreSet>(StringComparer.Ordinal);
        private DateTime fileTimeUtc;
        private long fileLength = -1;

        public static EntityStore Open(string path)
        {
            string fullPath = System.IO.Path.GetFullPath(path);
            lock (stores)
            {
                EntityStore store;
                if (!stores.TryGetValue(fullPath, out store))
                {
                    store = new EntityStore(fullPath);
                    stores[fullPath] = store;
                }
                return store;
            }
        }

        private EntityStore(string path)
        {
            this.path = path;
        }

        public string Path
        {
            get { return path; }
        }

        #region Rows

        /// <summary>
        /// Copies of the rows of an entity set.
        /// </summary>
        public List<Dictionary<string, object>> Read(string entitySetName, EntityTypeInfo type)
        {
            lock (this)
            {
                ReloadIfChanged();
                return GetSet(entitySetName, type).Rows.Select(r => new Dictionary<string, object>(r)).ToList();
            }
        }

        /// <summary>
        /// A copy of the row with the given key, or null.
        /// </summary>
        public Dictionary<string, object> Find(EntityKey key, EntityTypeInfo type)
        {
            lock (this)
            {
                ReloadIfChanged();
                var row = GetSet(key.EntitySetName, type).Find(key, type);
                return row == null ? null : new Dictionary<string, object>(row);
            }
        }

        /// <summary>
        /// Applies the changes of one SaveChanges call: all of them or, when one is refused, none.
        /// </summary>
        public void Apply(IList<StoreChange> changes)
        {
            lock (this)
            {
                ReloadIfChanged();
                // Check every change first.
                foreach (var change in changes)
                {
                    var set = GetSet(change.EntitySetName, change.Type);
                    // Added rows are checked only for nulls in non-nullable columns and for
                    // duplicate keys, unlike SQL Server, which would also enforce any foreign-key,
                    // unique and check constraints declared on the table.
                    if (change.State == EntityState.Added)
                    {
                        foreach (var s in change.Type.Scalars)
                        {
                            // This UpdateException carries no inner exception, whereas under SQL
                            // Server's provider the UpdateException for a null in a non-nullable
                            // column wraps a SqlException with error number 515.
                            if (!s.IsNullable && change.Row[s.Name] == null && s != change.Type.IdentityKey)
                                throw new UpdateException(string.Format("Cannot insert the value NULL into column '{0}', table '{1}'; column does not allow nulls. INSERT fails.", s.Name, change.EntitySetName));
                        }
                        if (change.Type.IdentityKey == null && set.Find(change.Type.CreateKey(change.EntitySetName, change.Row), change.Type) != null)
                        {
                            string message = string.Format("Violation of PRIMARY KEY constraint in '{0}'. Cannot insert duplicate key {1}.", change.EntitySetName, change.Type.CreateKey(change.EntitySetName, change.Row));
                            throw new UpdateException(message, SqlServerError(2627, message));
                        }
                    }
                    else if (set.Find(change.Key, change.Type) == null)
                    {
                        // A modified or deleted row is matched by its key alone, unlike Entity
                        // Framework, which also compares the original values of properties marked
                        // for concurrency checking, so in this stub a change to a row that still
                        // exists never raises this exception.
                        throw new OptimisticConcurrencyException("Store update, insert, or delete statement affected an unexpected number of rows (0). Entities may have been modified or deleted since entities were loaded.");
                    }
                }
                // Then apply them, noting how to undo them if an ambient transaction rolls back.
                var undo = Transaction.Current == null ? null : Enlist(Transaction.Current);
                foreach (var change in changes)
                {
                    var set = GetSet(change.EntitySetName, change.Type);
                    if (undo != null)
                        undo.Add(new UndoStep { Set = set, Type = change.Type, State = change.State, Key = change.Key, Before = change.State == EntityState.Added ? null : set.Find(change.Key, change.Type) });
                    switch (change.State)
                    {
                        case EntityState.Added:
                            if (change.Type.IdentityKey != null)
                            {
                                long max = set.Rows.Select(r => Convert.ToInt64(r[change.Type.IdentityKey.Name])).DefaultIfEmpty(0).Max();
                                set.LastIdentity = Math.Max(set.LastIdentity, max) + 1;
                                change.Row[change.Type.IdentityKey.Name] = Convert.ChangeType(set.LastIdentity, change.Type.IdentityKey.Property.PropertyType, CultureInfo.InvariantCulture);
                            }
                            set.Rows.Add(new Dictionary<string, object>(change.Row));
                            if (undo != null)
                                undo[undo.Count - 1].Key = change.Type.CreateKey(change.EntitySetName, change.Row);
                            break;
                        case EntityState.Modified:
                            set.Rows[set.Rows.IndexOf(set.Find(change.Key, change.Type))] = new Dictionary<string, object>(change.Row);
                            break;
                        case EntityState.Deleted:
                            set.Rows.Remove(set.Find(change.Key, change.Type));
                            break;
                    }
                }
                // The file is written at once, even inside an ambient transaction, so other
                // contexts and processes read rows that are not yet committed, unlike SQL Server
                // under its default read-committed isolation, which keeps them from such readers
                // until the commit.
                Write();
            }
        }

        #region Transactions

        private readonly Dictionary<Transaction, List<UndoStep>> enlisted = new Dictionary<Transaction, List<UndoStep>>();

        private List<UndoStep> Enlist(Transaction transaction)
        {
            List<UndoStep> steps;
            if (!enlisted.TryGetValue(transaction, out steps))
            {
                steps = new List<UndoStep>();
                enlisted[transaction] = steps;
                transaction.EnlistVolatile(new Enlistment(this, transaction), EnlistmentOptions.None);
            }
            return steps;
        }

        private void End(Transaction transaction, bool committed)
        {
            lock (this)
            {
                List<UndoStep> steps;
                if (!enlisted.TryGetValue(transaction, out steps))
                    return;
                enlisted.Remove(transaction);
                if (committed)
                    return;
                for (int i = steps.Count - 1; i >= 0; i--)
                {
                    var step = steps[i];
                    var current = step.Set.Find(step.Key, step.Type);
                    if (current != null)
                        step.Set.Rows.Remove(current);
                    if (step.Before != null)
                        step.Set.Rows.Add(step.Before);
                }
                Write();
            }
        }

        private sealed class UndoStep
        {
            public StoreSet Set;
            public EntityTypeInfo Type;
            public EntityState State;
            public EntityKey Key;
            public Dictionary<string, object> Before;
        }

        private sealed class Enlistment : IEnlistmentNotification
        {
            private readonly EntityStore store;
            private readonly Transaction transaction;

            public Enlistment(EntityStore store, Transaction transaction)
            {
                this.store = store;
                this.transaction = transaction;
            }

            public void Prepare(PreparingEnlistment preparingEnlistment)
            {
                preparingEnlistment.Prepared();
            }

            public void Commit(System.Transactions.Enlistment enlistment)
            {
                store.End(transaction, true);
                enlistment.Done();
            }

            public void Rollback(System.Transactions.Enlistment enlistment)
            {
                store.End(transaction, false);
                enlistment.Done();
            }

            public void InDoubt(System.Transactions.Enlistment enlistment)
            {
                store.End(transaction, false);
                enlistment.Done();
            }
        }

        #endregion

        private StoreSet GetSet(string entitySetName, EntityTypeInfo type)
        {
            StoreSet set;
            if (!sets.TryGetValue(entitySetName, out set))
            {
                set = new StoreSet();
                sets[entitySetName] = set;
            }
            set.Bind(type);
            return set;
        }

        #endregion

        #region File

        private void ReloadIfChanged()
        {
            var info = new FileInfo(path);
            if (!info.Exists)
            {
                if (fileLength >= 0)
                {
                    // The file was removed: the store starts empty.
                    sets.Clear();
                    fileLength = -1;
                }
                return;
            }
            if (info.Length == fileLength && info.LastWriteTimeUtc == fileTimeUtc)
                return;
            JObject document;
            using (var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None })
            {
                document = JObject.Load(reader);
            }
            sets.Clear();
            foreach (var property in document.Properties())
            {
                var set = new StoreSet();
                set.LastIdentity = (long?)property.Value["next"] ?? 0;
                set.Raw = (JArray)property.Value["rows"] ?? new JArray();
                sets[property.Name] = set;
            }
            fileLength = info.Length;
            fileTimeUtc = info.LastWriteTimeUtc;
        }

        private void Write()
        {
            var document = new JObject();
            foreach (var entry in sets.OrderBy(e => e.Key, StringComparer.Ordinal))
            {
                document[entry.Key] = new JObject
                {
                    { "next", entry.Value.LastIdentity },
                    { "rows", entry.Value.ToJson() }
                };
            }
            string directory = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            string temporary = path + ".tmp";
            File.WriteAllText(temporary, document.ToString(Formatting.Indented));
            if (File.Exists(path))
                File.Replace(temporary, path, null);
            else
                File.Move(temporary, path);
            var info = new FileInfo(path);
            fileLength = info.Length;
            fileTimeUtc = info.LastWriteTimeUtc;
        }

        #endregion

        /// <summary>
        /// The SqlException that SQL Server's provider puts inside an UpdateException (its callers read the error number,
        /// e.g. 2627 for a duplicate key); Mono's System.Data makes it only through its internal members.
        /// </summary>
        private static Exception SqlServerError(int number, string message)
        {
            const System.Reflection.BindingFlags Internal = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            object error = Activator.CreateInstance(typeof(SqlClient.SqlError), Internal, null, new object[] { number, (byte)1, (byte)14, "", message, "", 0, null }, null);
            SqlClient.SqlErrorCollection errors = (SqlClient.SqlErrorCollection)Activator.CreateInstance(typeof(SqlClient.SqlErrorCollection), true);
            typeof(SqlClient.SqlErrorCollection).GetMethod("Add", Internal).Invoke(errors, new[] { error });
            return (Exception)typeof(SqlClient.SqlException).GetMethod("CreateException", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static,
                null, new[] { typeof(SqlClient.SqlErrorCollection), typeof(string) }, null).Invoke(null, new object[] { errors, "" });
        }
    }

    /// <summary>
    /// The rows of one entity set: raw JSON until the set's entity type is known, then typed values.
    /// </summary>
    internal sealed class StoreSet
    {
        public JArray Raw;

        public EntityTypeInfo Type;

        public List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();

        /// <summary>
        /// The last number given to a store-generated key.
        /// </summary>
        public long LastIdentity;

        public void Bind(EntityTypeInfo type)
        {
            if (Type != null)
                return;
            Type = type;
            if (Raw != null)
            {
                foreach (JObject raw in Raw)
                {
                    var row = new Dictionary<string, object>();
                    foreach (var s in type.Scalars)
                        row[s.Name] = FromJson(raw[s.Name], s.Property.PropertyType);
                    Rows.Add(row);
                }
                Raw = null;
            }
        }

        public Dictionary<string, object> Find(EntityKey key, EntityTypeInfo type)
        {
            foreach (var row in Rows)
            {
                bool match = true;
                foreach (var member in key.EntityKeyValues)
                {
                    if (!Equals(row[member.Key], member.Value))
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                    return row;
            }
            return null;
        }

        public JArray ToJson()
        {
            if (Raw != null)
                return Raw;
            var array = new JArray();
            foreach (var row in Rows)
            {
                var item = new JObject();
                foreach (var s in Type.Scalars)
                    item[s.Name] = ToJson(row[s.Name]);
                array.Add(item);
            }
            return array;
        }

        private static JToken ToJson(object value)
        {
            if (value == null)
                return JValue.CreateNull();
            if (value is DateTime)
                return new JValue(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            if (value is DateTimeOffset)
                return new JValue(((DateTimeOffset)value).ToString("o", CultureInfo.InvariantCulture));
            var bytes = value as byte[];
            if (bytes != null)
                return new JValue(Convert.ToBase64String(bytes));
            return JToken.FromObject(value);
        }

        private static object FromJson(JToken token, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (token == null || token.Type == JTokenType.Null)
                return underlying != type || !type.IsValueType ? null : Activator.CreateInstance(type);
            if (underlying == typeof(DateTime))
                return DateTime.Parse((string)token, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (underlying == typeof(DateTimeOffset))
                return DateTimeOffset.Parse((string)token, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (underlying == typeof(byte[]))
                return Convert.FromBase64String((string)token);
            return token.ToObject(underlying);
        }
    }

    /// <summary>
    /// One added, modified or deleted row handed to the store by SaveChanges.
    /// </summary>
    internal sealed class StoreChange
    {
        public EntityState State;

        public string EntitySetName;

        public EntityTypeInfo Type;

        /// <summary>
        /// The key of a modified or deleted row.
        /// </summary>
        public EntityKey Key;

        /// <summary>
        /// The values of an added or modified row; an added row's store-generated key is written back into it.
        /// </summary>
        public Dictionary<string, object> Row;
    }
}
