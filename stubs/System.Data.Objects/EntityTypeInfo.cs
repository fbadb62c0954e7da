// Stand-in for Entity Framework 4's object-layer metadata: what EF reads from the model (.edmx) is read here from
// the Edm* attributes of the generated entity classes.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;

namespace System.Data.Objects
{
    /// <summary>
    /// The scalar properties and the key of one entity class.
    /// </summary>
    internal sealed class EntityTypeInfo
    {
        private static readonly ConcurrentDictionary<Type, EntityTypeInfo> cache = new ConcurrentDictionary<Type, EntityTypeInfo>();

        public static EntityTypeInfo Get(Type type)
        {
            return cache.GetOrAdd(type, t => new EntityTypeInfo(t));
        }

        private EntityTypeInfo(Type type)
        {
            Type = type;
            var attribute = (EdmEntityTypeAttribute)Attribute.GetCustomAttribute(type, typeof(EdmEntityTypeAttribute));
            EdmName = attribute != null && attribute.Name != null ? attribute.Name : type.Name;
            var scalars = new List<ScalarProperty>();
            // Base classes first, each in declaration order (the key order of the model).
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(EntityObject); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).OrderBy(p => p.MetadataToken))
                {
                    var edm = (EdmScalarPropertyAttribute)Attribute.GetCustomAttribute(p, typeof(EdmScalarPropertyAttribute));
                    if (edm != null && p.CanRead && p.CanWrite)
                        scalars.Add(new ScalarProperty(p, edm.EntityKeyProperty, edm.IsNullable));
                }
            }
            Scalars = scalars;
            KeyProperties = scalars.Where(s => s.IsKey).ToList();
            var keyType = KeyProperties.Count == 1 ? KeyProperties[0].Property.PropertyType : null;
            IdentityKey = keyType == typeof(int) || keyType == typeof(long) ? KeyProperties[0] : null;
        }

        public Type Type { get; private set; }

        public string EdmName { get; private set; }

        public IList<ScalarProperty> Scalars { get; private set; }

        public IList<ScalarProperty> KeyProperties { get; private set; }

        /// <summary>
        /// A single int key is store-generated (an identity column): SaveChanges gives it the next number.
        /// </summary>
        public ScalarProperty IdentityKey { get; private set; }

        public ScalarProperty Find(string name)
        {
            return Scalars.FirstOrDefault(s => s.Name == name);
        }

        public EntityKey CreateKey(string entitySetName, object entity)
        {
            if (KeyProperties.Count == 0)
                throw new InvalidOperationException(string.Format("The entity type '{0}' has no key property.", Type.Name));
            return new EntityKey(entitySetName, KeyProperties.Select(k => new KeyValuePair<string, object>(k.Name, k.Property.GetValue(entity, null))));
        }

        public EntityKey CreateKey(string entitySetName, IDictionary<string, object> row)
        {
            return new EntityKey(entitySetName, KeyProperties.Select(k => new KeyValuePair<string, object>(k.Name, row[k.Name])));
        }

        /// <summary>
        /// The scalar values of an entity as a store row.
        /// </summary>
        public Dictionary<string, object> ToRow(object entity)
        {
            var row = new Dictionary<string, object>();
            foreach (var s in Scalars)
                row[s.Name] = CopyValue(s.Property.GetValue(entity, null));
            return row;
        }

        /// <summary>
        /// Writes the values of a store row into an entity object.
        /// </summary>
        public void Fill(object entity, IDictionary<string, object> row)
        {
            foreach (var s in Scalars)
            {
                object value;
                if (row.TryGetValue(s.Name, out value))
                    s.Property.SetValue(entity, CopyValue(value), null);
            }
        }

        public object Materialize(IDictionary<string, object> row)
        {
            var entity = Activator.CreateInstance(Type);
            Fill(entity, row);
            return entity;
        }

        internal static object CopyValue(object value)
        {
            var bytes = value as byte[];
            return bytes == null ? value : bytes.Clone();
        }
    }

    /// <summary>
    /// A property marked with EdmScalarPropertyAttribute.
    /// </summary>
    internal sealed class ScalarProperty
    {
        public ScalarProperty(PropertyInfo property, bool isKey, bool isNullable)
        {
            Property = property;
            IsKey = isKey;
            IsNullable = isNullable;
        }

        public PropertyInfo Property { get; private set; }

        public string Name
        {
            get { return Property.Name; }
        }

        public bool IsKey { get; private set; }

        public bool IsNullable { get; private set; }
    }
}
