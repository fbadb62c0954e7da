// Stand-in for Entity Framework 4's System.Data.Metadata.Edm: the entity container of a context, as far as callers
// read it (its entity sets, their names and element types).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Data.Metadata.Edm
{
    /// <summary>
    /// The model spaces of EF metadata.
    /// </summary>
    public enum DataSpace
    {
        OSpace = 0,
        CSpace = 1,
        SSpace = 2,
        OCSpace = 3,
        CSSpace = 4
    }

    public abstract class EntityTypeBase
    {
        protected EntityTypeBase(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public sealed class EntityType : EntityTypeBase
    {
        internal EntityType(string name) : base(name)
        {
        }
    }

    public abstract class EntitySetBase
    {
        protected EntitySetBase(string name, EntityTypeBase elementType)
        {
            Name = name;
            ElementType = elementType;
        }

        public string Name { get; private set; }

        public EntityTypeBase ElementType { get; private set; }
    }

    public sealed class EntitySet : EntitySetBase
    {
        internal EntitySet(string name, EntityType elementType) : base(name, elementType)
        {
        }
    }

    public sealed class EntityContainer
    {
        internal EntityContainer(string name, IEnumerable<EntitySetBase> entitySets)
        {
            Name = name;
            BaseEntitySets = new ReadOnlyCollection<EntitySetBase>(entitySets.ToList());
        }

        public string Name { get; private set; }

        public ReadOnlyCollection<EntitySetBase> BaseEntitySets { get; private set; }
    }

    /// <summary>
    /// The metadata of a context: one entity container, built from the context's ObjectSet properties.
    /// </summary>
    public sealed class MetadataWorkspace
    {
        private readonly EntityContainer container;

        internal MetadataWorkspace(string containerName, IEnumerable<EntitySet> entitySets)
        {
            container = new EntityContainer(containerName, entitySets.Cast<EntitySetBase>());
        }

        public EntityContainer GetEntityContainer(string name, DataSpace dataSpace)
        {
            if (name != container.Name)
                throw new InvalidOperationException(string.Format("The EntityContainer '{0}' could not be found.", name));
            return container;
        }
    }
}
