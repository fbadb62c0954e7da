using System;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

using Weltador.Fnd.Data;

namespace Weltador.Cloud.Scripting
{
    /// <summary>
    /// A table of rows addressed by row index and by column name or index. mColumnTypes is parallel
    /// to the column indexes.
    /// </summary>
    public class ServerResultSet : ServerBase
    {
        /// <summary>
        /// AddColumn changes mColumnNames and mColumnTypes but does not change this count.
        /// </summary>
        private int mColumnCount;
        private Dictionary<string, int> mColumnNames;
        private List<Type> mColumnTypes;
        private List<List<object>> mRowset;

        /// <summary>
        /// Return the number of columns in the resultset
        /// </summary>
        public int ColumnCount
        {
            get { return mColumnCount; }
        }
        
        /// <summary>
        /// Return the number of rows in this resultset
        /// </summary>
        public int RowCount
        {
            get { return mRowset.Count; }
        }
        
        /// <summary>
        /// Return the dictionary of all the columns in this resultset
        /// </summary>
        public Dictionary<string, int> ColumnNames
        {
            get { return mColumnNames; }
        }

        /// <summary>
        /// Returns the rowset
        /// </summary>
        public List<List<object>> Rowset
        {
            get { return mRowset; }
        }

        /// <summary>
        /// Return the row at the specified index
        /// </summary>
        /// <param name="i">The index where 0 is the first row</param>
        public List<object> this[int i]
        {
            get { return mRowset[i]; }
        }
        
        /// <summary>
        /// Returns the index of the column with the specified name
        /// </summary>
        /// <param name="columnName">The name of the column</param>
        /// <returns>Returns -1 if the column was not found or the index of the column otherwise</returns>
        public int GetColumnIndex(string columnName)
        {
            int index;
            if (mColumnNames.TryGetValue(columnName, out index))
            {
                return index;
            }
            return -1;
        }
        
        /// <summary>
        /// Returns a list of all the types of the columns in the server result
        /// This list will correspond to the same column indexes
        /// </summary>
        public Type GetColumnType(int columnIndex)
        {
            if (columnIndex < 0 || columnIndex > mColumnCount)
            {
                return null;
            }
            return mColumnTypes[columnIndex];
        }

        /// <summary>
        /// Return a value contained in the ServerResultSet
        /// </summary>
        /// <param name="rowNo">The row number where 0 is the first row</param>
        /// <param name="columnIndex">The index of the column</param>
        /// <returns>The value in the ServerResultSet specified by the row number and the index of the column</returns>
        public object this[int rowNo, int columnIndex]
        {
            get { return mRowset[rowNo][columnIndex]; }
        }

        /// <summary>
        /// Return a value contained in the ServerResultSet
        /// </summary>
        /// <param name="rowNo">The row number where 0 is the first row</param>
        /// <param name="columnName">The name of the column</param>
        ///	<returns>The value in the ServerResultSet specified by the row number and the name of the column</returns>
        public object this[int rowNo, string columnName] 
        { 
            get
            {
                // An unknown column name returns null, but the row index must still be valid.
                if (!mColumnNames.ContainsKey(columnName))
                {
                    return null;
                }
            
                return mRowset[rowNo][mColumnNames[columnName]];
            }
            set
            {
                // Setting an unknown column is silently ignored.
                if (!mColumnNames.ContainsKey(columnName))
                {
                    // The column does not exists.
                    return;
                }

                List<object> row = mRowset[rowNo];
                // When the row is too short, the value is inserted at the column index.
                // List.Insert allows an index only up to the row length, so a row of 2 values
                // accepts index 2 but throws for index 3.
                if (row != null &&
                    row.Count > mColumnNames[columnName])
                {
                    row[mColumnNames[columnName]] = value;
                    return;
                }
                mRowset[rowNo].Insert(mColumnNames[columnName], value);
            }
        }

        /// <summary>
        /// Constructor for a ServerResultSet
        /// </summary>
        public ServerResultSet()
        {
            mColumnNames = new Dictionary<string, int>();
            mColumnTypes = new List<Type>();
            mRowset      = new List<List<object>>();
        }
        

        /// <summary>
        /// Creates a ServerResultSet from all the rows of the specified data table
        /// </summary>
        /// <param name="table">The data table to take a ServerResultSet out of</param>
        /// <returns>A ServerResultSet containing the equivelant Uplink script to describe 
        /// a result table extracted from a dbap_clo_p query</returns>
        public static ServerResultSet CreateFrom(FndDataTable table)
        {
            // The end row is exclusive, so this copies every row.
            return CreateFrom(table, 0, table.Rows.Count);
        }

        /// <summary>
        /// Every row gets the same string for each named column. Unknown names are skipped by the
        /// indexer.
        /// </summary>
        public void SetConstantValues (Dictionary <string, string> constantColumns)
        {
            foreach (var column in constantColumns)
            {
                for (var i = 0; i < mRowset.Count; i++)
                {
                    this[i, column.Key] = column.Value;
                }
            }
        }
        
        /// <summary>
        /// Creates a ServerResultSet from the specified data table but only copies the rows
        /// startRow - endRow
        /// </summary>
        /// <param name="table">The data table to take a ServerResultSet out of</param>
        /// <returns>A ServerResultSet containing the equivelant Uplink script to describe 
        /// a result table extracted from a dbap_clo_p query</returns>
        public static ServerResultSet CreateFrom(FndDataTable table, int startRow, int endRow)
        {
            // startRow is inclusive and endRow is exclusive. endRow is clamped to the row count,
            // and a startRow past the end gives no rows. With 10 rows, start 8 and end 20, rows 8
            // and 9 are copied.
            ServerResultSet resultSet = new ServerResultSet();
            resultSet.mColumnNames    = new Dictionary<string, int>();
            resultSet.mRowset         = new List<List<object>>();

            // The TEXT_ID$ column is removed from the caller's table itself, before the column
            // count is taken, so it is never indexed or written.
            PropertyDescriptor columnDescriptor = table.Columns.Find("TEXT_ID$", false);
            if (columnDescriptor != null)
            {
                table.Columns.Remove(columnDescriptor);
            }

            resultSet.mColumnCount    = table.Columns.Count;

            for (int i = 0; i < resultSet.mColumnCount; i++)
            {
                resultSet.mColumnNames[(string)table.Columns[i].Name] = i;
                resultSet.mColumnTypes.Add(TypeConverter.GetClientType(table.Columns[i]));
            }
            
            if (startRow <= table.Rows.Count)
            {
                if (endRow > table.Rows.Count)
                {
                    endRow = table.Rows.Count;
                }
                for (int i = startRow; i < endRow; i++)
                {
                    resultSet.mRowset.Add(new List<object>());
                    for (int j = 0; j < resultSet.mColumnCount; j++)
                    {
                        // Result rows start at 0, so the row index is shifted down by startRow.
                        resultSet.mRowset[i - startRow].Add(TypeConverter.Convert(table.Rows[i][j]));
                    }
                }
            }
            
            return resultSet;
        }

        /// <summary>
        /// Converts a ServerResultSet into an Uplink Script
        /// </summary>
        /// <returns>A string containing the Uplink Script</returns>
        public override string ToScript(bool debugOutput)
        {
            // Use a StringWriter rather than a StringBuilder because StringWriter
            // uses a StringBuilder with a higher starting capacity
            StringWriter sb = new StringWriter();

            sb.WriteLine("\t\tResults");
            sb.WriteLine("\t\t{");
            sb.Write("\t\t\t");

            string delimiter = "";

            // This inverse map writes the columns in index order whatever the order the dictionary
            // enumerates in. A missing index is written as "Unknown" followed by its number.
            var columnNameByIndex = new Dictionary<int, string>();

            foreach (KeyValuePair<string, int> kvp in mColumnNames)
            {
                columnNameByIndex[kvp.Value] = kvp.Key;
            }

            for (int i = 0; i < mColumnNames.Count; i++)
            {
                string cName;
                if (!columnNameByIndex.TryGetValue (i, out cName))
                {
                    cName = "Unknown" + i.ToString (CultureInfo.InvariantCulture);
                }

                string cType = TypeConverter.GetTypeLexeme(mColumnTypes[i]);
                sb.Write(delimiter + cName + ":" + cType);
                delimiter = " ";
            }

            // Actually too much whitespace from the previous loop,
            // but we don't know if we have no rows until
            // we actually try to move it into the rowset
            if (mColumnNames.Count > 0)
            {
                sb.WriteLine(";");
            }
            else
            {
                sb.WriteLine("");
            }

            foreach (List<object> row in mRowset)
            {
                delimiter = "";
                sb.Write("\t\t\t");
                foreach (object o in row)
                {
                    if (o == null)
                    {
                        // A null is written as an empty quoted string, and reading it back gives
                        // whatever converting "" to the column type yields.
                        sb.Write("\"\"");
                    }
                    else if (o is ServerResultSet)
                    {
                        // A nested set is always written without debug output and flattened to one
                        // line: tabs are removed and newlines become spaces.
                        string value = ((ServerResultSet)o).ToScript(false);
                        value.Trim();
                        value = value.Replace("\t", "");
                        value = value.Replace(Environment.NewLine, " ");
                        sb.Write(delimiter + value);
                    }
                    else if (o is string) 
                    {
                        string value = o as string;
                        // Debug output writes strings without URL encoding, while FromScript
                        // URL-decodes columns of URL-encoded types.
                        sb.Write(delimiter + "\"" + (!debugOutput ? ScriptUtils.UrlEncode(value) : value) + "\"");
                    }
                    else
                    {
                        sb.Write(delimiter + "\"" + TypeConverter.Convert(o, debugOutput) + "\"");
                    }

                    delimiter = " ";
                }
                sb.WriteLine(";");
            }

            sb.WriteLine("\t\t}");
            return sb.ToString();
        }
        
        /// <summary>
        /// Creates a ServerResultSet instance from the lexemes processed by the lexer
        /// </summary>
        /// <param name="lex"></param>
        /// <returns></returns>
        public static new ServerResultSet FromScript(ILex lex)
        {
            int curColumn;
            int token;
            
            ServerResultSet resultSet = new ServerResultSet();
            
            // The caller has already consumed the RESULT_SET token, so reading starts at '{'.
            // Nested sets are read the same way at 1579.
            resultSet.ExpectToken(lex, '{');

            // collect the column names
            curColumn = 0;
            token     = lex.GetNextToken();
            while (token != ';')
            {
                if (token == '}')
                {
                    // This must be an empty resultset - normally it wouldn't be included in the 
                    // script but we should handle it anyway.
                    resultSet.mColumnCount = curColumn;
                    return resultSet;
                }
                else
                {
                    // Each header entry is name ':' type. The type is taken from lex.Value of the
                    // token after the colon, whatever kind of token it is.
                    string curName = lex.Value;
                    resultSet.ExpectToken(lex, Lex.TOKENS.COLON);
                    resultSet.mColumnNames.Add(curName, curColumn);
                    token = lex.GetNextToken();
                    resultSet.mColumnTypes.Add(TypeConverter.GetClientType(lex.Value));
                    curColumn++;
                    token = lex.GetNextToken();
                }
            }
            resultSet.mColumnCount = curColumn;
            curColumn = 0;
            
            // now get the data
            int curRow  = 0;
            token       = lex.GetNextToken();
            // Values in a row are matched to columns by position. A row with more values than
            // columns throws when curColumn indexes past mColumnTypes.
            while (token != '}') 
            {
                resultSet.mRowset.Add(new List<object>());
                while (token != ';')
                {
                    string value = lex.Value;

                    if (token == Lex.TOKENS.QUOTED_LIT)
                    {
                        string unquotedString = ScriptUtils.LitFromQuotedLit(value);
                        Type colType = resultSet.mColumnTypes[curColumn];
                        object val;
                        // Columns of URL-encoded types are only decoded; every other type is
                        // converted from the unquoted text.
                        if (TypeConverter.IsUrlEncodedType(colType))
                        {
                            val = ScriptUtils.UrlDecode(unquotedString);
                        }
                        else
                        {
                            val = TypeConverter.Convert(unquotedString, colType);
                        }

                        resultSet.mRowset[curRow].Add(val);
                    }
                    else if (token == Lex.TOKENS.RESULT_SET)
                    {
                        ServerResultSet subResultSet = FromScript(lex);
                        resultSet.mRowset[curRow].Add(subResultSet);
                    }
                    else
                    {
                        throw new ScriptParseException("Unexpected datum value near " + lex.GetSnippet(30));
                    }
                    
                    token = lex.GetNextToken();
                    curColumn++;
                }
                
                token = lex.GetNextToken();
                curRow++;
                curColumn = 0;
            }
            
            if (token != '}')
            {
                throw new ScriptParseException("Error: in [ServerResultSet] Unexpected token near: " + lex.GetSnippet(30));
            }
            
            return resultSet;
        }
        
        /// <summary>
        /// The new column gets the next index and the type ServerResultSet. Existing rows are not
        /// extended, and a duplicate name throws.
        /// </summary>
        public void AddColumn(string name)
        {
            if (mColumnNames.ContainsKey(name))
            {
                throw new ArgumentException(string.Format("A column with the name {0} already exists.", name));
            }
            int index = mColumnNames.Count;
            mColumnNames[name] = index;
            mColumnTypes.Add(typeof(ServerResultSet));
        }
        
        /// <summary>
        /// Rows, names, types and the column count are all reset together so that they stay
        /// consistent.
        /// </summary>
        public void Clear()
        {
            mRowset.Clear();
            mColumnNames.Clear();
            mColumnTypes.Clear();
            mColumnCount = 0;
        }
    }
}
