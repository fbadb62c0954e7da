// Stand-in for the Weltador.Fnd ERP access provider: the connection to the ERP application server.
// The stand-in's "application server" is a PostgreSQL database: the appSettings key FndDatabase holds
// its Npgsql connection string (without user and password); the ERP user logs in as the PostgreSQL
// role of the same name in lower case.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using Npgsql;
using Weltador.Fnd.Data;

namespace Weltador.Fnd.AccessProvider
{
    /// <summary>
    /// A connection to the ERP application server. Every call logs in with the connection's
    /// credentials and runs in a transaction of its own.
    /// </summary>
    public class FndConnection
    {
        /// <summary>The appSettings key holding the Npgsql connection string of the ERP database.</summary>
        internal const string DatabaseSetting = "FndDatabase";

        private string mUser;
        private string mPassword;
        private FndDebugSettings mDebugSettings = new FndDebugSettings();
        private FndApplicationContext mApplicationContext = new FndApplicationContext();

        public FndConnection(bool useDefaultSettings)
        {
        }

        /// <summary>
        /// Creates a connection to the server at the URL with the user's credentials.
        /// </summary>
        public FndConnection(string connectionString, string user, string password)
        {
            ConnectionString = connectionString;
            SetCredentials(user, password);
        }

        /// <summary>The ERP application server's URL.</summary>
        public string ConnectionString { get; set; }

        public bool CatchExceptions { get; set; }

        public bool InteractiveMode { get; set; }

        public bool Anonymous { get; set; }

        /// <summary>Time-out of connecting and of each call in milliseconds; -1 waits without limit, 0 keeps the defaults.</summary>
        public int ConnectionTimeout { get; set; }

        public string Locale { get; set; }

        public FndDebugSettings DebugSettings
        {
            get { return mDebugSettings; }
        }

        public FndApplicationContext ApplicationContext
        {
            get { return mApplicationContext; }
        }

        /// <summary>The server output of the last call (null unless DebugSettings.ServerTraceEnabled).</summary>
        public FndServerOutput LastServerOutput { get; private set; }

        /// <summary>
        /// Sets the ERP user and password the connection logs in with. The login happens with the next
        /// call: a wrong password raises FndSecurityException there, an unreachable server
        /// FndConnectionFailedException.
        /// </summary>
        public void SetCredentials(string user, string password)
        {
            mUser = user;
            mPassword = password;
        }

        /// <summary>
        /// A new connection with the same server, credentials and settings.
        /// </summary>
        public FndConnection Clone()
        {
            FndConnection clone = (FndConnection)MemberwiseClone();
            clone.mDebugSettings = mDebugSettings.Clone();
            clone.mApplicationContext = new FndApplicationContext();
            foreach (KeyValuePair<string, string> item in mApplicationContext.Items)
                clone.mApplicationContext.Add(item.Key, item.Value);
            clone.LastServerOutput = null;
            return clone;
        }

        /// <summary>
        /// Runs the server operation intface.operation: the PostgreSQL function operation in the schema
        /// intface, called with the request row's attributes as named arguments.
        /// </summary>
        public void Invoke(string intface, string operation, object request)
        {
            Invoke(intface, operation, request, null);
        }

        /// <summary>
        /// Runs the server operation intface.operation and writes its result into the response row: the
        /// columns of a record result as attributes, a set of rows as the array attribute __RESULT, a single
        /// value as the attribute __RESULT.
        /// </summary>
        public void Invoke(string intface, string operation, object request, object response)
        {
            if (String.IsNullOrEmpty(intface)) throw new ArgumentNullException("intface");
            if (String.IsNullOrEmpty(operation)) throw new ArgumentNullException("operation");
            FndDataRow requestRow = request as FndDataRow;
            FndDataRow responseRow = response as FndDataRow;

            Run((connection, transaction) =>
            {
                string schema = intface.ToLowerInvariant();
                string function = operation.ToLowerInvariant();
                bool returnsSet;
                string returnKind;
                using (NpgsqlCommand lookup = new NpgsqlCommand(
                    "SELECT p.proretset, t.typtype::text, t.typname::text FROM pg_proc p " +
                    "JOIN pg_namespace n ON n.oid = p.pronamespace JOIN pg_type t ON t.oid = p.prorettype " +
                    "WHERE n.nspname = @s AND p.proname = @f LIMIT 1", connection, transaction))
                {
                    lookup.Parameters.AddWithValue("s", schema);
                    lookup.Parameters.AddWithValue("f", function);
                    using (NpgsqlDataReader reader = lookup.ExecuteReader())
                    {
                        if (!reader.Read())
                            throw new FndSystemException("The server operation " + intface + "." + operation + " does not exist.");
                        returnsSet = reader.GetBoolean(0);
                        returnKind = reader.GetString(2) == "void" ? "void" : reader.GetString(1) == "c" || reader.GetString(2) == "record" ? "record" : "value";
                    }
                }

                using (NpgsqlCommand command = new NpgsqlCommand(null, connection, transaction))
                {
                    StringBuilder sql = new StringBuilder("SELECT * FROM ");
                    sql.Append(FndSql.QuoteIdentifier(schema)).Append('.').Append(FndSql.QuoteIdentifier(function)).Append('(');
                    if (requestRow != null)
                    {
                        int i = 0;
                        foreach (KeyValuePair<string, FndAttribute> pair in requestRow.Attributes)
                        {
                            if (!pair.Value.Existent) continue;
                            if (i > 0) sql.Append(", ");
                            string parameter = "a" + i.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            sql.Append(FndSql.QuoteIdentifier(pair.Key.ToLowerInvariant())).Append(" => @").Append(parameter);
                            command.Parameters.Add(FndValues.ToParameter(parameter, pair.Value, true));
                            i++;
                        }
                    }
                    sql.Append(')');
                    command.CommandText = sql.ToString();

                    if (returnKind == "void")
                    {
                        command.ExecuteNonQuery();
                        return 0;
                    }
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        if (returnsSet)
                        {
                            FndDataTable table = FndValues.ReadTable(reader, false);
                            table.Name = operation;
                            if (responseRow != null) responseRow.Add("__RESULT", new FndArrayAttribute(table));
                        }
                        else if (reader.Read() && responseRow != null)
                        {
                            if (returnKind == "record")
                            {
                                for (int i = 0; i < reader.FieldCount; i++)
                                    responseRow.Add(reader.GetName(i).ToUpperInvariant(), FndValues.ReadAttribute(reader, i, false));
                            }
                            else
                            {
                                responseRow.Add("__RESULT", FndValues.ReadAttribute(reader, 0, false));
                            }
                        }
                    }
                }
                return 0;
            });
        }

        /// <summary>
        /// Logs in, runs the work in a transaction with the application context set, commits and maps
        /// PostgreSQL's errors onto the access provider's exceptions.
        /// </summary>
        internal T Run<T>(Func<NpgsqlConnection, NpgsqlTransaction, T> work)
        {
            StringBuilder trace = mDebugSettings.ServerTraceEnabled ? new StringBuilder() : null;
            try
            {
                using (NpgsqlConnection connection = new NpgsqlConnection(BuildConnectionString()))
                {
                    if (trace != null) connection.Notice += (sender, e) => trace.AppendLine(e.Notice.MessageText);
                    connection.Open();
                    using (NpgsqlTransaction transaction = connection.BeginTransaction())
                    {
                        foreach (KeyValuePair<string, string> item in mApplicationContext.Items)
                        {
                            using (NpgsqlCommand context = new NpgsqlCommand("SELECT set_config(@n, @v, true)", connection, transaction))
                            {
                                context.Parameters.AddWithValue("n", "fnd_context." + FndSql.SettingName(item.Key));
                                context.Parameters.AddWithValue("v", (object)item.Value ?? String.Empty);
                                context.ExecuteNonQuery();
                            }
                        }
                        T result = work(connection, transaction);
                        transaction.Commit();
                        return result;
                    }
                }
            }
            catch (Exception e) when (!(e is FndSystemException || e is FndSecurityException || e is FndApplicationException))
            {
                throw FndErrors.Map(e, ConnectionString);
            }
            finally
            {
                LastServerOutput = trace == null ? null : new FndServerOutput(trace.ToString());
            }
        }

        private string BuildConnectionString()
        {
            string database = ConfigurationManager.AppSettings[DatabaseSetting];
            if (String.IsNullOrEmpty(database))
                throw new FndConnectionFailedException("The application server " + ConnectionString + " is not configured: the appSettings key '" + DatabaseSetting + "' is not set.");
            if (String.IsNullOrEmpty(mUser))
                throw new FndSecurityException("No user name was given for the application server.");

            NpgsqlConnectionStringBuilder builder;
            try
            {
                builder = new NpgsqlConnectionStringBuilder(database);
            }
            catch (ArgumentException e)
            {
                throw new FndConnectionFailedException("The appSettings key '" + DatabaseSetting + "' holds no valid connection string: " + e.Message, e);
            }
            builder.Username = mUser.ToLowerInvariant();
            builder.Password = mPassword ?? String.Empty;
            // The ERP application server is a server of its own: its work never joins the caller's TransactionScope
            builder.Enlist = false;
            if (ConnectionTimeout > 0)
            {
                int seconds = (ConnectionTimeout + 999) / 1000;
                builder.Timeout = Math.Min(seconds, 1024);
                builder.CommandTimeout = seconds;
            }
            else if (ConnectionTimeout < 0)
            {
                builder.CommandTimeout = 0;
            }
            return builder.ConnectionString;
        }
    }
}
