// Stand-in for the Weltador.Fnd ERP access provider: a table of rows.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Weltador.Fnd.Data
{
    /// <summary>
    /// A table of rows; enumerating it yields its rows.
    /// </summary>
    public class FndDataTable : IEnumerable
    {
        private FndDataColumnCollection mColumns;
        private readonly FndDataRowCollection mRows = new FndDataRowCollection();

        public FndDataTable()
        {
            mColumns = new FndDataColumnCollection();
        }

        protected FndDataTable(FndDataColumnCollection schema)
        {
            mColumns = schema;
        }

        /// <summary>The table's (record type's) name.</summary>
        internal string Name { get; set; }

        public FndDataColumnCollection Columns
        {
            get { return mColumns; }
        }

        public FndDataRowCollection Rows
        {
            get { return mRows; }
        }

        /// <summary>
        /// Replaces the rows of this table with the rows of another table.
        /// </summary>
        public void LoadDataTable(FndDataTable source)
        {
            if (source == null) throw new ArgumentNullException("source");
            mRows.Clear();
            if (mColumns.Count == 0) mColumns = source.mColumns;
            for (int i = 0; i < source.Rows.Count; i++)
                mRows.Add(source.Rows[i]);
        }

        public IEnumerator GetEnumerator()
        {
            return mRows.GetEnumerator();
        }
    }

    /// <summary>
    /// The rows of a table; enumerating it yields the rows.
    /// </summary>
    public class FndDataRowCollection : IEnumerable
    {
        private readonly List<FndDataRow> mRows = new List<FndDataRow>();

        internal FndDataRowCollection()
        {
        }

        public int Count
        {
            get { return mRows.Count; }
        }

        public FndDataRow this[int index]
        {
            get { return mRows[index]; }
        }

        public void Add(FndDataRow row)
        {
            if (row == null) throw new ArgumentNullException("row");
            mRows.Add(row);
        }

        internal void Clear()
        {
            mRows.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return mRows.GetEnumerator();
        }
    }
}
