/*
 * Supplies the default connection layer for script execution on top of the Fnd access provider. A
 * single factory, created lazily, builds connections that wrap an FndConnection. Those connections
 * hand out command and select wrappers, which turn CLR values into Fnd bind variables through one
 * shared helper. TryExecute runs a callback against an ExecutionContext and turns each kind of Fnd
 * failure into a ServerException record on that context, usually followed by an
 * ExecutionAbortException. Timeout and trace settings come from application configuration; they
 * are held in static fields and reread at most once every ten minutes.
 */
using System;
using Weltador.Fnd;
using Weltador.Fnd.AccessProvider.PLSQL;
using Weltador.Fnd.AccessProvider;
using Weltador.Fnd.Data;
using System.Globalization;
using System.Diagnostics;
using System.Text;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting.Execution.Properties;
using Weltador.Cloud.Utils;

namespace Weltador.Cloud.Scripting.Execution
{
    /// <summary>
    /// The default IConnectionFactory.
    /// </summary>
    public class FndConnectionFactory : IConnectionFactory
    {
        /// <summary>
        /// Adapts one FndConnection to IConnection; the application version passed in is kept only
        /// so it can be handed on to clones.
        /// </summary>
        private class FndFactoryConnection : IConnection
        {
            private FndConnection mConnection;
            private ApplicationVersion mVersion;

            /// <summary>
            /// Builds a connection from a URL and credentials, then applies the timeout and trace
            /// settings the factory read from configuration when it was called.
            /// </summary>
            public FndFactoryConnection(string url, string user, string password, ApplicationVersion version, TimeSpan timeout, bool logToFile)
            {
                mVersion = version;
                Trace.TraceInformation("Creating Connection");
                mConnection = new FndConnection(true) { ConnectionString = url };
					 mConnection.SetCredentials( user, password );
                Trace.TraceInformation("Connection Created.");

                //These should always be set.
                mConnection.CatchExceptions = false;
                mConnection.InteractiveMode = false;

                // A positive timeout is passed on in milliseconds, so 30 seconds from
                // configuration becomes 30000. Zero leaves the connection's own default untouched,
                // and a negative value sets -1, logged here as an infinite timeout.
                if (timeout > TimeSpan.Zero)
                {
                    Trace.TraceInformation(String.Format(CultureInfo.InvariantCulture, "Setting ConnectionTimeout to: '{0}' seconds.", (int)timeout.TotalSeconds));
                    mConnection.ConnectionTimeout = (int)timeout.TotalMilliseconds;
                }
                else if (timeout < TimeSpan.Zero)
                {
                    Trace.TraceInformation("Setting Infinite ConnectionTimeout");
                    mConnection.ConnectionTimeout = -1;
                }

                // File logging turns on debug mode with translation and server tracing, while each
                // per-category log level listed below is switched off.
                if (logToFile)
                {
                    mConnection.DebugSettings.DebugMode = true;
                    mConnection.DebugSettings.TranslationsTraceEnabled = true;
                    mConnection.DebugSettings.ServerTraceEnabled = true;

                    mConnection.DebugSettings.ApplicationCodeLogLevel = LogLevel.Off;
                    mConnection.DebugSettings.CallSequenceLogLevel = LogLevel.Off;
                    mConnection.DebugSettings.DBAccessSequenceLogLevel = LogLevel.Off;
                    mConnection.DebugSettings.SkeletonArgumentsLogLevel = LogLevel.Off;
                    mConnection.DebugSettings.StubArgumentsLogLevel = LogLevel.Off;
                    mConnection.DebugSettings.DBAccessSequenceLogLevel = LogLevel.Off;
                }
            }

            public string Locale
            {
                get
                {
                    return mConnection.Locale;
                }
                set
                {
                    mConnection.Locale = value;
                }
            }

            /// <summary>
            /// Both ClearParameters and AddParameter work on the connection's ApplicationContext,
            /// so after a clear only parameters added later are present.
            /// </summary>
            public void ClearParameters()
            {
                mConnection.ApplicationContext.Clear();
            }

            public void AddParameter(string key, string value)
            {
                mConnection.ApplicationContext.Add(key, value);
            }

            /// <summary>
            /// Goes through the private constructor, which works on a clone of the wrapped
            /// FndConnection and marks that clone anonymous.
            /// </summary>
            public IConnection Clone()
            {
                return new FndFactoryConnection(mConnection, mVersion);
            }

            /// <summary>
            /// Checks the credentials by running a one-row select against dual. Returns null on
            /// success or an error text on failure, without throwing, except for system errors that
            /// do not look like a failed login; those are rethrown.
            /// </summary>
            public string Authenticate()
            {
                // table stays null on every failure path, and that is what the code after the try
                // blocks tests to decide whether to produce an error.
                FndDataTable table = null;
                Exception exception = null;
                String error = null;

                try
                {
                    Trace.TraceInformation("Running dummy select.");
                    FndPLSQLSelectCommand select = new FndPLSQLSelectCommand(mConnection);
                    select.CommandText = "select 'goose' from dual";
                    select.MaxRows = 1;
                    table = select.ExecuteReader();
                }
                catch (FndSecurityException e)
                {
                    Trace.TraceError("FndSecurityException: " + e.Message + (e.InnerException != null ? e.InnerException.Message : ""));
                    exception = e;
                }
                catch (FndSystemException e)
                {
                    Trace.TraceError("FndSystemException: " + e.Message + (e.InnerException != null ? e.InnerException.Message : ""));
                    // This error text is always overwritten below, because table is still null on
                    // this path.
                    error = ExecuteBase.FormatExceptionMessage(e);
                    exception = e.GetBaseException();

                    if (exception == null) throw;

                    // Only an inner message containing javax.ejb.EJBAccessException, or an
                    // innermost FndSecurityException, counts as a failed login; any other system
                    // error propagates to the caller.
                    if (!(e.InnerException != null && (e.InnerException.Message.Contains("javax.ejb.EJBAccessException") || exception.GetType().Equals(typeof(FndSecurityException)))))
                    {
                        throw;
                    }
                }
                catch (Exception e)
                {
                    // Any other exception is kept as its innermost cause and turned into an error
                    // text rather than thrown.
                    exception = e.GetBaseException();
                }

                if (table == null)
                {
                    if (exception != null && exception.Message != null)
                    {
                        // Line breaks are flattened so the error stays on one line: a CR LF
                        // between two words ends up as a single space.
                        error = exception.Message.Replace("\r", "").Replace("\n", " ");
                    }
                    else
                    {
                        error = Resources.UnknownAuthenticationError;
                    }
                    Trace.TraceError("Failed Auth: " + error);
                }

                return error;
            }

            public void Invoke(string intface, string operation, object request, object response)
            {
                mConnection.Invoke(intface, operation, request, response);
            }

            public void Invoke(string intface, string operation, object request)
            {
                mConnection.Invoke(intface, operation, request);
            }

            public ICommand CreateCommand()
            {
                // Commands and selects are built on this wrapper's own FndConnection, not on a
                // clone of it.
                return new FndFactoryCommand(mConnection);
            }

            public ISelect CreateSelect()
            {
                return new FndFactorySelect(mConnection);
            }

            public String LastTraceOutput
            {
                get
                {
                    // Null when the connection has no server output yet; otherwise the last server
                    // trace text.
                    return mConnection.LastServerOutput == null ? null : mConnection.LastServerOutput.ServerTraceLastOutput;
                }
            }

            /// <summary>
            /// Used only by Clone: rejects a null source, works on a clone of it and marks that
            /// clone anonymous.
            /// </summary>
            private FndFactoryConnection(FndConnection connection, ApplicationVersion version)
            {
                if (connection == null) throw new ArgumentNullException("connection");

                mConnection = connection.Clone();
                mConnection.Anonymous = true;
                mVersion = version;
            }
        }

        /// <summary>
        /// Wraps an FndPLSQLCommand bound to the given connection; values are bound through the
        /// shared AddBindVariable helper.
        /// </summary>
        private class FndFactoryCommand : ICommand
        {
            private FndPLSQLCommand mCommand;

            public FndFactoryCommand(FndConnection connection)
            {
                mCommand = new FndPLSQLCommand();
					 mCommand.Connection = connection;
            }

            public String CommandText
            {
                get
                {
                    return mCommand.CommandText;
                }
                set
                {
                    mCommand.CommandText = value;
                }
            }

            public void AddParameter(string name, object value, ParameterDirection direction)
            {
                AddBindVariable(name, value, direction, mCommand);
            }

            /// <summary>
            /// Both lookups read the command's bind variables, either by the name given to
            /// AddParameter or by position, and convert the Fnd value through TypeConverter.
            /// </summary>
            public Object GetParameterValue(string name)
            {
                return TypeConverter.Convert(mCommand.BindVariables[name]);
            }

            public Object GetParameterValue(int index)
            {
                return TypeConverter.Convert(mCommand.BindVariables[index]);
            }

            public void ExecuteNonQuery()
            {
                mCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same shape as FndFactoryCommand but over a select command, with row paging and a reader
        /// that produces a ServerResultSet.
        /// </summary>
        private class FndFactorySelect : ISelect
        {
            private FndPLSQLSelectCommand mSelect;

            public FndFactorySelect(FndConnection connection)
            {
                mSelect = new FndPLSQLSelectCommand(connection);
            }

            public int SkipRows
            {
                get
                {
                    return mSelect.SkipRows;
                }
                set
                {
                    mSelect.SkipRows = value;
                }
            }

            public int MaxRows
            {
                get
                {
                    return mSelect.MaxRows;
                }
                set
                {
                    mSelect.MaxRows = value;
                }
            }

            /// <summary>
            /// Converts the Fnd data table returned by the select into a ServerResultSet.
            /// </summary>
            public ServerResultSet ExecuteReader()
            {
                return ServerResultSet.CreateFrom(mSelect.ExecuteReader());
            }

            public string CommandText
            {
                get
                {
                    return mSelect.CommandText;
                }
                set
                {
                    mSelect.CommandText = value;
                }
            }

            public void AddParameter(string name, object value, ParameterDirection direction)
            {
                // AddBindVariable takes an FndPLSQLCommand, so passing the select command here
                // compiles only because the select command derives from it.
                AddBindVariable(name, value, direction, mSelect);
            }

            public Object GetParameterValue(string name)
            {
                return TypeConverter.Convert(mSelect.BindVariables[name]);
            }

            public Object GetParameterValue(int index)
            {
                return TypeConverter.Convert(mSelect.BindVariables[index]);
            }

            public void ExecuteNonQuery()
            {
                mSelect.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Created once, on first access to Instance; because the constructor is private, this is
        /// the only way to obtain the factory.
        /// </summary>
        static private Lazy<IConnectionFactory> gInstance = new Lazy<IConnectionFactory>(() => 
        {
             return new FndConnectionFactory();
        });

        public static IConnectionFactory Instance
        {
            get
            {
                return gInstance.Value;
            }
        }

        /// <summary>
        /// Reading ConnectionTimeout and LogToFile here may reload configuration, so changed
        /// settings reach connections created afterwards, while existing connections keep the
        /// values they started with.
        /// </summary>
        public IConnection CreateConnection(string url, string user, string password, ApplicationVersion version)
        {
            return new FndFactoryConnection(url, user, password, version, ConnectionTimeout, LogToFile);
        }

        /// <summary>
        /// Runs the callback and records any failure on the context as a ServerException for call.
        /// Each caught exception then aborts execution with an ExecutionAbortException that wraps
        /// the original. The one exception is a direct FndSecurityException, which is recorded as
        /// an authentication error and then swallowed. That catch comes after the
        /// FndSystemException catch, so it cannot be a subtype of it.
        /// </summary>
        public void TryExecute(Action<ExecutionContext> executeCB, ExecutionContext ec, ServerBase call)
        {
            if (executeCB == null) throw new ArgumentNullException("executeCB");
            if (ec == null) throw new ArgumentNullException("ec");

            try
            {
                executeCB(ec);
            }
            catch (FndConnectionFailedException e)
            {
                Trace.TraceError(e.Message);
                // Connection failures are reported with a fixed resource message instead of the
                // exception text.
                ec.AddServerException(call, ServerException.StatusType.Fatal, Resources.ApplicationServerConnectionFailure);
                throw new ExecutionAbortException(String.Empty, e);
            }
            catch (FndApplicationException e)
            {
                Trace.TraceError(e.Message);
                ec.AddServerException(call, ServerException.StatusType.Fatal, ExecuteBase.FormatExceptionMessage(e));
                throw new ExecutionAbortException(String.Empty, e);
            }
            catch (FndSystemException e)
            {
                // A system exception counts as a failed login when its innermost cause is an
                // FndSecurityException or its inner message names javax.ejb.EJBAccessException. In
                // that case the pooled connection for the context's user and server URL is removed
                // before the error is recorded.
                var baseException = e.GetBaseException();
                if (baseException != null && baseException.GetType().Equals(typeof(FndSecurityException)))
                {
                    Trace.TraceError(baseException.Message);
                    ec.AuthenticationFailed();
                    ec.AddServerException(call, ServerException.StatusType.AuthenticationError, ExecuteBase.FormatExceptionMessage(baseException));
                }
                else
                {
                    if (e.InnerException != null && e.InnerException.Message.Contains("javax.ejb.EJBAccessException"))
                    {
                        Trace.TraceError(baseException.Message);
                        ec.AuthenticationFailed();
                        ec.AddServerException(call, ServerException.StatusType.AuthenticationError, ExecuteBase.FormatExceptionMessage(e));
                    }
                    else
                    {
                        Trace.TraceError(e.Message);
                        ec.AddServerException(call, ServerException.StatusType.Fatal, ExecuteBase.FormatExceptionMessage(e));
                    }
                }
                // Every branch of the system exception case still aborts, the authentication ones
                // included.
                throw new ExecutionAbortException(String.Empty, e);
            }
            catch (FndSecurityException e)
            {
                // Unlike the system exception case, a direct security exception is not rethrown,
                // so the caller goes on after the pooled connection is dropped and the error
                // recorded.
                Trace.TraceError(e.Message);
                ec.AuthenticationFailed();
                ec.AddServerException(call, ServerException.StatusType.AuthenticationError, ExecuteBase.FormatExceptionMessage(e));
            }
            catch (Exception e)
            {
                // Any other exception is recorded with Error status rather than Fatal, and then
                // execution is aborted.
                String message = ExecuteBase.FormatExceptionMessage(e);
                Trace.TraceError(message);
                ec.AddServerException(call, ServerException.StatusType.Error, message);
                throw new ExecutionAbortException(String.Empty, e);
            }
        }

        /// <summary>
        /// Decrypts the token with the named key container and reads the resulting bytes as UTF-8
        /// text.
        /// </summary>
        public String DecryptPassword(string keyContainerName, String token)
        {
            Trace.TraceInformation("Decrypting Authtoken");
            var password = EncryptionUtils.Asymetric.Decrypt(keyContainerName, token);
            Trace.TraceInformation("Got passwordBytes");
            var passwordString = Encoding.UTF8.GetString(password);
            return passwordString;
        }

        // Lazy-load new configs after a 10 min period
        static DateTime _lastChecked = DateTime.MinValue;
        static readonly TimeSpan _checkPeriod = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Defaults used until configuration supplies a parseable value: a zero timeout, which
        /// keeps the connection's default, and no file logging.
        /// </summary>
        static TimeSpan _timeout = TimeSpan.Zero;
        static bool _logToFile = false;

        /// <summary>
        /// Both properties refresh the shared static settings first, so every instance returns the
        /// same values.
        /// </summary>
        public TimeSpan ConnectionTimeout
        {
            get
            {
                CheckConfiguration();
                return _timeout;
            }
        }

        public bool LogToFile
        {
            get
            {
                CheckConfiguration();
                return _logToFile;
            }
        }

        /// <summary>
        /// Rereads AccessProviderConnectionTimeout (in seconds) and LogToFile from appSettings once
        /// the last check is more than ten minutes old. Starting from DateTime.MinValue means the
        /// first call always loads. A missing or unparseable entry keeps the previous value, so
        /// removing a setting does not reset it to its default.
        /// </summary>
        static void CheckConfiguration()
        {
            var now = DateTime.UtcNow;

            if (_lastChecked + _checkPeriod < now)
            {
                // The timestamp is updated before parsing, so a failed parse is not retried until
                // the next period.
                _lastChecked = now;

                int iTimeout;
                if (Int32.TryParse(System.Configuration.ConfigurationManager.AppSettings["AccessProviderConnectionTimeout"], out iTimeout))
                {
                    _timeout = TimeSpan.FromSeconds(iTimeout);
                }

                bool bLogToFile;
                if (Boolean.TryParse(System.Configuration.ConfigurationManager.AppSettings["LogToFile"], out bLogToFile))
                {
                    _logToFile = bLogToFile;
                }
            }
        }

        private FndConnectionFactory()
            : base()
        {
        }

        /// <summary>
        /// Add a FndBindVariable to the FndCommand
        /// </summary>
        /// <param name="name">The bindvariable's name.</param>
        /// <param name="value">The value of the bindvariable</param>
        /// <param name="direction">Whether the value is an In, Out or InOut parameter.</param>
        /// <param name="cmd">The FndCommand to add the parameter to</param>
        private static void AddBindVariable(string name, Object value, ParameterDirection direction, FndPLSQLCommand cmd)
        {
            // Picks the Fnd variable type from the runtime type of value. Any type not tested
            // below, null included, adds no bind variable at all.
            var FndDirection = ToFndBindVariableDirection(direction);

            if (value is Double)
            {
                // NaN is bound as a number attribute created without a value.
                if (Double.IsNaN((double)value))
                {
                    cmd.BindVariables.Add(new FndBindVariable(FndDirection, name, new FndNumberAttribute()));
                }
                else
                {
                    cmd.BindVariables.AddFndNumberVariable(name, (Double)value, FndDirection);
                }
            }
            else if (value is Int32)
            {
                cmd.BindVariables.AddFndNumberVariable(name, (Int32)value, FndDirection);
            }      
            else if (value is string)
            {
                cmd.BindVariables.AddFndTextVariable(name, (string)value, FndDirection);
            }
            else if (value is DateTime)
            {
                // DateTime.MinValue is likewise bound as a timestamp attribute created without a
                // value.
                if((DateTime)value == DateTime.MinValue)
                {
                    cmd.BindVariables.Add(new FndBindVariable(FndDirection, name, new FndTimeStampAttribute()));
                }
                else
                {
                    cmd.BindVariables.AddFndTimeStampVariable(name, (DateTime)value, FndDirection);
                }
            }
            else if (value is Byte[])
            {
                Byte[] bytes = (Byte[])value;
                // A one-byte array whose byte equals the first byte of StorageLiteral.EmptyBlob is
                // bound as null. This reverses ExecuteStorage.GetValue, which hands out EmptyBlob
                // for a null literal with type token -21.
                cmd.BindVariables.AddFndBinaryVariable(name, (bytes.Length == 1 && StorageLiteral.EmptyBlob[0] == bytes[0]) ? null : bytes, FndDirection);
            }
        }

        /// <summary>
        /// Out and InOut map to their Fnd counterparts; In and any other value become In.
        /// </summary>
        private static FndBindVariableDirection ToFndBindVariableDirection(ParameterDirection direction)
        {
            switch (direction)
            {
                case ParameterDirection.Out:
                    return FndBindVariableDirection.Out;
                case ParameterDirection.InOut:
                    return FndBindVariableDirection.InOut;
                default:
                    return FndBindVariableDirection.In;
            }
        }
    }
}
