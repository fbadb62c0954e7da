// Stand-in for the Weltador.Fnd ERP access provider: the columns of a row, a table or a typed schema.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Weltador.Fnd.Data
{
    /// <summary>
    /// An ordered collection of columns.
    /// </summary>
    public class FndDataColumnCollection
    {
        private readonly List<FndDataColumn> mColumns = new List<FndDataColumn>();

        internal FndDataColumnCollection()
        {
        }

        /// <summary>
        /// Creates the schema of a typed view, starting with the columns of its base schema.
        /// </summary>
        public FndDataColumnCollection(string component, string name, string baseName, FndDataColumnCollection baseSchema)
        {
            if (baseSchema != null) mColumns.AddRange(baseSchema.mColumns);
        }

        public Type ObjectType { get; set; }

        public Type TableType { get; set; }

        public Type AggregateAttributeType { get; set; }

        public Type ArrayAttributeType { get; set; }

        public string FormatString { get; set; }

        public string TermID { get; set; }

        public string TermUsageID { get; set; }

        public int Count
        {
            get { return mColumns.Count; }
        }

        public FndDataColumn this[int index]
        {
            get { return mColumns[index]; }
        }

        /// <summary>
        /// Adds a column to a typed schema.
        /// </summary>
        public FndDataColumn Add(string name, FndAttributeType type, string termId, string termUsageId, int ordinal)
        {
            FndDataColumn column = new FndDataColumn(name, type);
            mColumns.Add(column);
            return column;
        }

        /// <summary>
        /// Whether a column of the name exists.
        /// </summary>
        public bool AttributeExist(string name)
        {
            return IndexOf(name) >= 0;
        }

        /// <summary>
        /// The column of the name, or null.
        /// </summary>
        public PropertyDescriptor Find(string name, bool ignoreCase)
        {
            int index = IndexOf(name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            return index < 0 ? null : mColumns[index];
        }

        public void Remove(PropertyDescriptor column)
        {
            mColumns.Remove(column as FndDataColumn);
        }

        internal int IndexOf(string name, StringComparison comparison = StringComparison.Ordinal)
        {
            return mColumns.FindIndex(c => String.Equals(c.Name, name, comparison));
        }

        internal FndDataColumn Append(string name, FndAttributeType type)
        {
            FndDataColumn column = new FndDataColumn(name, type);
            mColumns.Add(column);
            return column;
        }
    }
}
