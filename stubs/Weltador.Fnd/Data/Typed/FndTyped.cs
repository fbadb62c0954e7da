// Stand-in for the Weltador.Fnd ERP access provider: the base classes of generated typed data classes.
using System.Collections.Generic;

namespace Weltador.Fnd.Data.Typed
{
    /// <summary>
    /// A typed row whose attributes follow a schema.
    /// </summary>
    public class FndView : FndDataRow
    {
        private static readonly FndDataColumnCollection gSchema = new FndDataColumnCollection();

        public FndView(FndDataColumnCollection schema) : base(schema)
        {
            for (int i = 0; i < schema.Count; i++)
                Set(schema[i].Name, FndAttribute.Create(schema[i]));
        }

        /// <summary>The base schema that every view schema starts with.</summary>
        public static FndDataColumnCollection Schema
        {
            get { return gSchema; }
        }
    }

    /// <summary>
    /// A table of typed rows.
    /// </summary>
    public class FndTypedDataTableBase : FndDataTable
    {
        public FndTypedDataTableBase(FndDataColumnCollection schema) : base(schema)
        {
        }
    }

    /// <summary>
    /// A set of typed tables.
    /// </summary>
    public class FndTypedDataSetBase
    {
        private readonly List<FndDataTable> mTables = new List<FndDataTable>();

        public FndTypedDataSetBase()
        {
        }

        public List<FndDataTable> Tables
        {
            get { return mTables; }
        }
    }
}
