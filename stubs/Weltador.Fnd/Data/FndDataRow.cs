// Stand-in for the Weltador.Fnd ERP access provider: a record of named attributes.
using System;
using System.Collections.Generic;
using System.Text;

namespace Weltador.Fnd.Data
{
    /// <summary>
    /// A record of named attributes, in column order. Rows of a table share the table's columns.
    /// </summary>
    public class FndDataRow
    {
        private FndDataColumnCollection mColumns;
        private readonly Dictionary<string, FndAttribute> mValues = new Dictionary<string, FndAttribute>(StringComparer.Ordinal);

        public FndDataRow() : this((string)null)
        {
        }

        /// <summary>
        /// Creates an empty row of a named record type.
        /// </summary>
        public FndDataRow(string name)
        {
            Name = name;
            mColumns = new FndDataColumnCollection();
            RowState = FndDataRowState.Unchanged;
        }

        internal FndDataRow(FndDataColumnCollection columns)
        {
            mColumns = columns;
            RowState = FndDataRowState.Unchanged;
        }

        /// <summary>The record type's name.</summary>
        internal string Name { get; set; }

        /// <summary>What the server is asked to do with the row.</summary>
        public FndDataRowState RowState { get; set; }

        /// <summary>The row's columns.</summary>
        public FndDataColumnCollection Columns
        {
            get { return mColumns; }
        }

        /// <summary>
        /// The attribute of the name, or null when the row has no such attribute.
        /// </summary>
        public FndAttribute this[string name]
        {
            get
            {
                FndAttribute attribute;
                if (mColumns.IndexOf(name) < 0 || !mValues.TryGetValue(name, out attribute)) return null;
                return attribute;
            }
        }

        /// <summary>
        /// The attribute of the column at the index.
        /// </summary>
        public FndAttribute this[int index]
        {
            get
            {
                FndAttribute attribute;
                mValues.TryGetValue(mColumns[index].Name, out attribute);
                return attribute;
            }
        }

        /// <summary>
        /// Adds an attribute (or replaces the attribute of that name); returns the added attribute.
        /// </summary>
        public FndAttribute Add(string name, FndAttribute attribute)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (attribute == null) throw new ArgumentNullException("attribute");
            if (mColumns.IndexOf(name) < 0) mColumns.Append(name, attribute.ColumnType);
            mValues[name] = attribute;
            return attribute;
        }

        /// <summary>
        /// Sets the attribute of a column the row already has (rows of a table).
        /// </summary>
        internal void Set(string name, FndAttribute attribute)
        {
            mValues[name] = attribute;
        }

        /// <summary>
        /// The attributes in column order.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, FndAttribute>> Attributes
        {
            get
            {
                for (int i = 0; i < mColumns.Count; i++)
                {
                    FndAttribute attribute;
                    if (mValues.TryGetValue(mColumns[i].Name, out attribute))
                        yield return new KeyValuePair<string, FndAttribute>(mColumns[i].Name, attribute);
                }
            }
        }

        /// <summary>
        /// Removes all attributes and columns (a row of its own only).
        /// </summary>
        internal void Clear()
        {
            mColumns = new FndDataColumnCollection();
            mValues.Clear();
        }

        /// <summary>
        /// Serializes the row (UTF-8 text without tabs or control characters).
        /// </summary>
        public byte[] SaveBytes()
        {
            return Encoding.UTF8.GetBytes(FndRowSerializer.Save(this));
        }

        /// <summary>
        /// Replaces the row's content with a row that SaveBytes produced.
        /// </summary>
        public void LoadBytes(byte[] data)
        {
            FndRowSerializer.Load(this, data == null ? String.Empty : Encoding.UTF8.GetString(data));
        }
    }
}
