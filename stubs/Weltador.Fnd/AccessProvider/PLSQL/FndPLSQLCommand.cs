// Stand-in for the Weltador.Fnd ERP access provider: a PL/SQL command. A block
// "BEGIN [:r :=] Pkg.Method(args); ... END;" runs each call as the PostgreSQL function Pkg.Method (the ERP
// package is a schema); any other text runs as SQL.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Npgsql;
using Weltador.Fnd.Data;

namespace Weltador.Fnd.AccessProvider.PLSQL
{
    /// <summary>
    /// A PL/SQL block or SQL statement with bind variables.
    /// </summary>
    public class FndPLSQLCommand
    {
        private static readonly Regex gBlock = new Regex(@"^\s*BEGIN\s+(?<body>.*?)\s*END\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex gCall = new Regex(@"^(?::(?<target>[\w$#]+)\s*:=\s*)?(?<name>[A-Za-z_][\w$#]*(?:\s*\.\s*[A-Za-z_][\w$#]*)*)\s*(?:\((?<args>.*)\))?$", RegexOptions.Singleline);
        private static readonly Regex gBind = new Regex(@"^:(?<name>[\w$#]+)$");
        private static readonly Regex gAnonymous = new Regex(@"^\s*(DECLARE|BEGIN)\b", RegexOptions.IgnoreCase);
        private static readonly Regex gBareCall = new Regex(@"(?<lead>(?:\bBEGIN|\bTHEN|\bELSE|\bLOOP|;)\s*)(?<name>[A-Za-z_][\w$#]*(?:\.[A-Za-z_][\w$#]*)+)(?<next>\s*[(;])", RegexOptions.IgnoreCase);

        private readonly FndBindVariableCollection mBindVariables = new FndBindVariableCollection();

        public FndPLSQLCommand()
        {
        }

        protected FndPLSQLCommand(FndConnection connection, string commandText)
        {
            Connection = connection;
            CommandText = commandText;
        }

        public FndConnection Connection { get; set; }

        public string CommandText { get; set; }

        public FndBindVariableCollection BindVariables
        {
            get { return mBindVariables; }
        }

        /// <summary>
        /// Runs the command; out and in/out bind variables receive the values the server returns.
        /// </summary>
        public void ExecuteNonQuery()
        {
            string text = FndSql.DropAppOwner(CommandText);
            RequireConnection().Run((connection, transaction) =>
            {
                List<string> calls = CallsOf(text);
                if (calls != null)
                {
                    foreach (string call in calls)
                        RunCall(call, connection, transaction);
                }
                else if (gAnonymous.IsMatch(text))
                {
                    RunAnonymousBlock(text, connection, transaction);
                }
                else
                {
                    using (NpgsqlCommand command = new NpgsqlCommand(null, connection, transaction))
                    {
                        command.CommandText = FndSql.BindParameters(FndSql.OuterJoins(text.Trim().TrimEnd(';')), mBindVariables, command, false);
                        command.ExecuteNonQuery();
                    }
                }
                return 0;
            });
        }

        /// <summary>
        /// The calls of a block made of calls only ("BEGIN [:r :=] Pkg.Method(args); ... END;"), else null.
        /// </summary>
        private static List<string> CallsOf(string text)
        {
            Match block = gBlock.Match(text);
            if (!block.Success) return null;
            List<string> calls = new List<string>();
            foreach (string statement in FndSql.SplitTopLevel(block.Groups["body"].Value, ';'))
            {
                string call = statement.Trim();
                if (call.Length == 0 || String.Equals(call, "NULL", StringComparison.OrdinalIgnoreCase)) continue;
                if (!gCall.IsMatch(call)) return null;
                calls.Add(call);
            }
            return calls;
        }

        /// <summary>
        /// Runs any other PL/SQL block as a PL/pgSQL function made for the call: each bind variable becomes
        /// a parameter fnd_&lt;name&gt; (Out and InOut ones OUT and INOUT parameters, read back afterwards)
        /// and each call statement Pkg.Method(...); a PERFORM.
        /// </summary>
        private void RunAnonymousBlock(string text, NpgsqlConnection connection, NpgsqlTransaction transaction)
        {
            List<FndBindVariable> variables = new List<FndBindVariable>();
            string body = FndSql.ReplaceBinds(text.Trim(), name =>
            {
                FndBindVariable variable = mBindVariables[name];
                if (!variables.Contains(variable)) variables.Add(variable);
                return ParameterName(variable);
            });
            body = gBareCall.Replace(body, "${lead}PERFORM ${name}${next}");

            List<string> declarations = new List<string>();
            List<FndBindVariable> outputs = new List<FndBindVariable>();
            foreach (FndBindVariable variable in variables)
            {
                string mode = variable.Direction == FndBindVariableDirection.Out ? "OUT " : variable.Direction == FndBindVariableDirection.InOut ? "INOUT " : "";
                declarations.Add(mode + ParameterName(variable) + " " + FndValues.SqlType(variable.Value));
                if (variable.Direction != FndBindVariableDirection.In) outputs.Add(variable);
            }

            using (NpgsqlCommand command = new NpgsqlCommand(null, connection, transaction))
            {
                command.CommandText = "CREATE FUNCTION pg_temp.fnd_block(" + String.Join(", ", declarations) + ")" +
                    (outputs.Count == 0 ? " RETURNS void" : "") + " LANGUAGE plpgsql AS $fnd_block$ " + body + " $fnd_block$";
                command.ExecuteNonQuery();
            }
            using (NpgsqlCommand command = new NpgsqlCommand(null, connection, transaction))
            {
                List<string> arguments = new List<string>();
                foreach (FndBindVariable variable in variables)
                {
                    if (variable.Direction != FndBindVariableDirection.Out)
                        arguments.Add("@" + FndSql.Parameter(variable.Name, mBindVariables, command, false));
                }
                command.CommandText = "SELECT * FROM pg_temp.fnd_block(" + String.Join(", ", arguments) + ")";
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    bool found = reader.Read();
                    for (int i = 0; i < outputs.Count; i++)
                        FndValues.Assign(outputs[i].Value, found && i < reader.FieldCount ? reader.GetValue(i) : null);
                }
            }
            using (NpgsqlCommand command = new NpgsqlCommand("DROP FUNCTION pg_temp.fnd_block", connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        private static string ParameterName(FndBindVariable variable)
        {
            return "fnd_" + FndSql.SettingName(variable.Name);
        }

        /// <summary>
        /// Runs one "[:r :=] Pkg.Method(args)" as SELECT * FROM Pkg.Method(in args): Out variables are no
        /// arguments; the function's result columns are, in order, the return value (when :r := is
        /// given) and the Out and InOut variables.
        /// </summary>
        private void RunCall(string call, NpgsqlConnection connection, NpgsqlTransaction transaction)
        {
            Match match = gCall.Match(call);
            if (!match.Success)
                throw new FndSystemException("The PL/SQL statement '" + call + "' is not a procedure or function call.");

            List<FndBindVariable> targets = new List<FndBindVariable>();
            if (match.Groups["target"].Success) targets.Add(mBindVariables[match.Groups["target"].Value]);

            using (NpgsqlCommand command = new NpgsqlCommand(null, connection, transaction))
            {
                List<string> arguments = new List<string>();
                if (match.Groups["args"].Success && match.Groups["args"].Value.Trim().Length > 0)
                {
                    foreach (string argument in FndSql.SplitTopLevel(match.Groups["args"].Value, ','))
                    {
                        Match bind = gBind.Match(argument.Trim());
                        if (bind.Success)
                        {
                            FndBindVariable variable = mBindVariables[bind.Groups["name"].Value];
                            if (variable.Direction != FndBindVariableDirection.In) targets.Add(variable);
                            if (variable.Direction == FndBindVariableDirection.Out) continue;
                        }
                        arguments.Add(FndSql.BindParameters(argument.Trim(), mBindVariables, command, true));
                    }
                }
                string function = Regex.Replace(match.Groups["name"].Value, @"\s+", "") + "(" + String.Join(", ", arguments) + ")";

                if (targets.Count == 0)
                {
                    command.CommandText = "SELECT " + function;
                    command.ExecuteNonQuery();
                    return;
                }
                command.CommandText = "SELECT * FROM " + function;
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    bool found = reader.Read();
                    for (int i = 0; i < targets.Count; i++)
                        FndValues.Assign(targets[i].Value, found && i < reader.FieldCount ? reader.GetValue(i) : null);
                }
            }
        }

        internal FndConnection RequireConnection()
        {
            if (Connection == null) throw new FndSystemException("The command has no connection.");
            return Connection;
        }
    }
}
