// Stand-in for the Weltador.Fnd ERP access provider: a select statement run on the server.
using System;
using System.Globalization;
using Npgsql;
using Weltador.Fnd.Data;

namespace Weltador.Fnd.AccessProvider.PLSQL
{
    /// <summary>
    /// A select with bind variables; its rows come back as an FndDataTable.
    /// </summary>
    public class FndPLSQLSelectCommand : FndPLSQLCommand
    {
        public FndPLSQLSelectCommand(FndConnection connection) : base(connection, null)
        {
        }

        public FndPLSQLSelectCommand(FndConnection connection, string commandText) : base(connection, commandText)
        {
        }

        /// <summary>The most rows returned; 0 or less returns all.</summary>
        public int MaxRows { get; set; }

        /// <summary>The number of leading rows left out.</summary>
        public int SkipRows { get; set; }

        /// <summary>
        /// Runs the select and returns its rows.
        /// </summary>
        public FndDataTable ExecuteReader()
        {
            return ExecuteReader(null);
        }

        /// <summary>
        /// Runs the select and returns its rows in a table of the name.
        /// </summary>
        public FndDataTable ExecuteReader(string tableName)
        {
            string text = FndSql.DropAppOwner(CommandText).Trim().TrimEnd(';');
            return RequireConnection().Run((connection, transaction) =>
            {
                using (NpgsqlCommand command = new NpgsqlCommand(null, connection, transaction))
                {
                    string sql = FndSql.BindParameters(FndSql.OuterJoins(text), BindVariables, command, false);
                    if (MaxRows > 0 || SkipRows > 0)
                    {
                        sql = "SELECT * FROM (" + sql + ") fnd_rows";
                        if (MaxRows > 0) sql += " LIMIT " + MaxRows.ToString(CultureInfo.InvariantCulture);
                        if (SkipRows > 0) sql += " OFFSET " + SkipRows.ToString(CultureInfo.InvariantCulture);
                    }
                    command.CommandText = sql;
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        FndDataTable table = FndValues.ReadTable(reader, true);
                        table.Name = tableName;
                        return table;
                    }
                }
            });
        }
    }
}
