using System;
using System.Linq;
using System.Globalization;

namespace Weltador.Cloud.Scripting.Execution
{
	/// <summary>
	/// Class <c>ExecuteStorage</c> is an object that handles the Server Storage given to it at creation.
	/// </summary>
	public class ExecuteStorage : ExecuteBase
	{
        private ServerStorage mStorage;
        public ServerStorage ServerStorage { get { return mStorage; } }

        /// <summary>
		/// Contructor to make ExecuteStorage.
		/// </summary>
        /// <param name="call">The ServerStorage that this object will use.</param>
        public ExecuteStorage(ServerStorage call, IConnectionFactory factory)
            : base(false, call, factory)
        {
            mStorage = call;
		}

        /// <summary>
        /// Left empty because the value is read through AddAsBindVariable and written through
        /// UpdateStorageWith.
        /// </summary>
        protected override void Execute(ExecutionContext ec)
        {
            // Nothing to do here
        }

        /// <summary>
        /// A literal returns its own value, and a parameter or result-set reference is resolved
        /// against ec.ServerCommands. Any other storage kind yields null.
        /// </summary>
        private object GetValue(ExecutionContext ec)
        {
            StorageLiteral literal = mStorage.Storage as StorageLiteral;
            if (literal != null)
            {
                // For the -21 type token a null value is replaced by StorageLiteral.EmptyBlob.
                // FndConnectionFactory.AddBindVariable binds a one-byte array matching
                // EmptyBlob[0] as null again.
                if (literal.TypeToken == -21)
                {
                    return literal.Value ?? StorageLiteral.EmptyBlob;
                }
                return literal.Value;
            }
            StorageParameterReference named = mStorage.Storage as StorageParameterReference;
            if (named != null)
            {
                return (Dereference(ec, named)).Value;
            }
            StorageResultSetReference resultSet = mStorage.Storage as StorageResultSetReference;
            if (resultSet != null)
            {
                return (Dereference(ec, resultSet)).Value;
            }
            return null;
        }

        /// <summary>
        ///  Method to add the value of this storage to the underlying
        /// command's bindvariables.
        /// </summary>
        /// <param name="name">The bindvariable's name.</param>
        /// <param name="cmd">The command onto which the bindvariable should be
        /// added.</param>
        public void AddAsBindVariable(ExecutionContext ec, string name, ICommand cmd)
        {
            if (cmd == null)
            {
                throw new ArgumentNullException("cmd");
            }

            object value = GetValue(ec);
            cmd.AddParameter(name, value, ParameterDirection.InOut);
        }

        /// <summary>
        /// Method to add the value of this storage to the underlying
        /// command's bindvariables.
        /// </summary>
        /// <param name="name">The bindvariable's name.</param>
        /// <param name="cmd">The command onto which the bindvariable should be
        /// added.</param>
        /// <param name="direction">Whether the value is an In, Out or InOut
        /// parameter.</param>
        public void AddAsBindVariable(ExecutionContext ec, string name, ICommand cmd, ParameterDirection direction)
        {
            if (cmd == null)
            {
                throw new ArgumentNullException("cmd");
            }

            object value = GetValue(ec);
            cmd.AddParameter(name, value, direction);
        }

        /// <summary>
        /// Update the storage with the result from a function call
        /// </summary>
        /// <param name="obj">The bound parameter to add.</param>
        public void UpdateStorageWith(object obj)
        {
            // Only the Storage object changes. A literal is updated in place and type-checked
            // again. A reference is replaced by a named literal, so later reads return obj instead
            // of resolving the reference again. Any other storage kind is left unchanged.
            if (mStorage.Storage is StorageLiteral)
            {
                StorageLiteral literal = mStorage.Storage as StorageLiteral;
                literal.Value = obj;
                literal.TypeCheck();
            }
            else if (mStorage.Storage is StorageParameterReference)
            {
                StorageParameterReference named = mStorage.Storage as StorageParameterReference;
                // Keeps the reference's Name, which is what Dereference compares against
                // TargetLiteralName.
                mStorage.Storage = new StorageNamedLiteral(named.Name, obj);
            }
            else if (mStorage.Storage is StorageResultSetReference)
            {
                StorageResultSetReference resultSet = mStorage.Storage as StorageResultSetReference;
                mStorage.Storage = new StorageNamedLiteral(resultSet.Name, obj);
            }
        }

        /// <summary>
        /// Only the first server call whose Name equals Target is used, and it either yields the
        /// cell or throws. Row and Col are zero-based, so with RowCount 3, Row 3 throws. If no call
        /// matches, a ScriptExecutionException is thrown.
        /// </summary>
        private static StorageNamedLiteral Dereference(ExecutionContext ec, StorageResultSetReference resultSetRef)
        {
            // Check each server call to see if the ref occurrs in the ServerCallParameters
            foreach (var serverCall in ec.ServerCommands.ServerCalls.Where(serverCall => serverCall.Name == resultSetRef.Target))
            {
                ServerSelect serverSelect = serverCall as ServerSelect;
                if (serverSelect == null)
                {
                    throw new ArgumentException("Invalid scripting object, StorageResultSetReferences are only supported on ServerSelects.");
                }
                else
                {
                    ServerResultSet resultSet = serverSelect.ResultSet;
                    if (resultSet.RowCount <= resultSetRef.Row)
                    {
                        throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                                                                  "The result set for {0} does not contain row {1} as defined in " +
                                                                  "StorageResultSetReference {2}.", serverSelect.Name, resultSetRef.Row,
                                                                  resultSetRef.Name));
                    }
                    else if (resultSet.ColumnCount <= resultSetRef.Col)
                    {
                        throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                                                                  "The result set for {0} does not contain colomn {1} as defined in " +
                                                                  "StorageResultSetReference {2}.", serverSelect.Name,
                                                                  resultSetRef.Col, resultSetRef.Name));
                    }
                    var literal = resultSet[resultSetRef.Row][resultSetRef.Col];
                    return new StorageNamedLiteral(resultSetRef.Name, literal);
                }
            }

            throw new ScriptExecutionException("Could not dereference variable: " + resultSetRef.Name);    
        }

        /// <summary>
        /// Only the first server call named Target is searched, because the break ends the loop.
        /// Its return value is checked first if it is a function, then its parameters. The matching
        /// StorageNamedLiteral itself is returned, not a copy.
        /// </summary>
        private static StorageNamedLiteral Dereference(ExecutionContext ec, StorageParameterReference namedRef)
        {
            //Check the first matching server call to see if the ref occurrs in the ServerCallParameters
            foreach (var serverCall in ec.ServerCommands.ServerCalls.Where(serverCall => serverCall.Name == namedRef.Target))
            {
                ServerMethod serverMethod = serverCall as ServerMethod;
                if (serverMethod == null)
                {
                    throw new ArgumentException("Invalid scripting object, StorageNamedReferences are only supported on ServerMethods.");
                }

                //Actually try to deference the access
                if (serverMethod.IsFunction && serverMethod.ReturnValue.Storage is StorageNamedLiteral)
                {
                    StorageNamedLiteral named = serverMethod.ReturnValue.Storage as StorageNamedLiteral;
                    if(named.Name == namedRef.TargetLiteralName)
                    {
                        return named;
                    }

                }

                foreach (var argument in serverMethod.Parameters)
                {
                    if (argument.Storage is StorageNamedLiteral)
                    {
                        StorageNamedLiteral named = argument.Storage as StorageNamedLiteral;
                        if(named.Name == namedRef.TargetLiteralName)
                        {
                            return named;
                        }
                    }
                }
                break;
            }

            throw new ScriptExecutionException("Could not dereference variable: " + namedRef.Name);
        }
	}
}
