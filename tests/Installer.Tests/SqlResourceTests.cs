/*
 * Loads the installer's SQL from its resources and parses each script with ScriptDom's
 * TSql160Parser; any parse error fails the test, listing each error's line and message. The second
 * test maps every schema-qualified table created by the install script to its column names. It
 * then walks each named statement's syntax tree to collect the table and the columns it
 * references, and checks each column against that map.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using TouchAppsServerInstaller;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The SQL that the database step runs (Properties.Resources) is valid T-SQL, and the install script
    /// creates every table and column that DatabaseHandler's statements use.
    /// </summary>
    public class SqlResourceTests
    {
        private static readonly ResourceManager Resources = new ResourceManager("TouchAppsServerInstaller.Properties.Resources", typeof(DatabaseHandler).Assembly);

        /// <summary>
        /// Resource names of the statements checked against the install script; a new statement
        /// must be added here to be covered.
        /// </summary>
        private static readonly string[] Statements =
        {
            "SELECT_SERVICE_ORDERS", "InsertServiceOrder", "UpdateServiceOrder", "SELECT_SERVICE_INSTANCES", "InsertServiceInstance",
            "UpdateServiceInstance", "SELECT_TRANSACTION_ORDERS", "InsertTransactionOrder", "SELECT_UPLOAD", "InsertUpload", "DELETE_UPLOAD"
        };

        private static TSqlScript Parse(string sql)
        {
            IList<ParseError> errors;
            // The true argument turns quoted identifiers on.
            TSqlScript script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(sql), out errors);
            Assert.True(errors.Count == 0, string.Join("\n", errors.Select(e => "line " + e.Line + ": " + e.Message)));
            return script;
        }

        [Fact]
        public void ScriptsAndGrantsAreValidTSql()
        {
            Parse(Resources.GetString("CloudAdminInstall"));
            Parse(Resources.GetString("CloudAdminUpgrade"));
            // The grants resource is a format string, so the role name is put in before parsing.
            Parse(string.Format(Resources.GetString("TASRoleGrants"), DatabaseHandler.DEFAULT_ROLE_NAME));
        }

        [Fact]
        public void StatementsUseTablesAndColumnsThatTheInstallScriptCreates()
        {
            // Keys look like "dbo.Table"; a CREATE TABLE without a schema has a null
            // SchemaIdentifier and throws here, and a table created twice makes ToDictionary
            // throw.
            Dictionary<string, HashSet<string>> tables = Parse(Resources.GetString("CloudAdminInstall")).Batches
                .SelectMany(b => b.Statements).OfType<CreateTableStatement>()
                .ToDictionary(t => t.SchemaObjectName.SchemaIdentifier.Value + "." + t.SchemaObjectName.BaseIdentifier.Value,
                              t => new HashSet<string>(t.Definition.ColumnDefinitions.Select(c => c.ColumnIdentifier.Value)));

            foreach (string name in Statements)
            {
                ColumnVisitor visitor = new ColumnVisitor();
                Parse(Resources.GetString(name)).Accept(visitor);
                // A statement whose table the install script never creates fails here with
                // KeyNotFoundException.
                HashSet<string> columns = tables[visitor.Table];
                Assert.All(visitor.Columns, c => Assert.True(columns.Contains(c), name + ": no column " + visitor.Table + "." + c));
            }
        }

        private class ColumnVisitor : TSqlFragmentVisitor
        {
            /// <summary>
            /// Holds the last table reference visited, so each statement is expected to use a
            /// single table.
            /// </summary>
            public string Table;
            public readonly List<string> Columns = new List<string>();

            public override void Visit(NamedTableReference node)
            {
                Table = node.SchemaObject.SchemaIdentifier.Value + "." + node.SchemaObject.BaseIdentifier.Value;
            }

            public override void Visit(ColumnReferenceExpression node)
            {
                // Only the last identifier is kept, so "t.OrderId" is checked as "OrderId".
                Columns.Add(node.MultiPartIdentifier.Identifiers.Last().Value);
            }
        }
    }
}
