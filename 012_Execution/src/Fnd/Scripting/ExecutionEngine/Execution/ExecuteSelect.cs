/*
 * Runs a paged select on a pooled connection and stores its result set on the ServerSelect. For
 * each child select it adds a column, binds the child's parent-link values from each row, runs the
 * child on the same connection, and puts the child result into that row's cell. Children with
 * their own children recurse the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


namespace Weltador.Cloud.Scripting.Execution
{
	public class ExecuteSelect : ExecuteBase
	{
      private ServerSelect mServerSelect;
      private List<ExecuteStorage> mBindVariables;

      public ExecuteSelect(ServerSelect call, IConnectionFactory factory) : base(false, call, factory)
      {
         mServerSelect = call;
         mBindVariables = new List<ExecuteStorage>();
         foreach (ServerStorage bindVariable in mServerSelect.BindVariables)
         {
            mBindVariables.Add(new ExecuteStorage(bindVariable, factory));
         }
      }

		protected override void Execute(ExecutionContext ec)
		{
         if (ec == null) throw new ArgumentNullException("ec");

         ConnectionInfo ci = ec.GetPooledConnection();
         try
         {
            // The connection overload lets child selects reuse this connection instead of taking
            // another from the pool.
            Execute(ec, ci.Connection);
         }
         finally
         {
            ec.ReleasePooledConnection(ci);
         }
      }

      private void Execute(ExecutionContext ec, IConnection conn)
      {
         ISelect select = conn.CreateSelect();
         select.CommandText = mServerSelect.Statement;
         // Page is zero-based: page 2 with page size 50 skips 100 rows and returns at most 50.
         select.SkipRows = mServerSelect.Page * mServerSelect.PageSize;
         select.MaxRows = mServerSelect.PageSize;

         foreach (ExecuteStorage bindVariable in mBindVariables)
         {
            string name = null;
            // Only named literals and parameter references carry a name; any other storage kind
            // throws ScriptExecutionException.
            if (bindVariable.ServerStorage.Storage is StorageNamedLiteral)
            {
               name = (bindVariable.ServerStorage.Storage as StorageNamedLiteral).Name;
            }
            else if (bindVariable.ServerStorage.Storage is StorageParameterReference)
            {
               name = (bindVariable.ServerStorage.Storage as StorageParameterReference).Name;
            }
            if (name == null)
            {
               throw new ScriptExecutionException(string.Format(CultureInfo.InvariantCulture, "Unable to find bind variable name in ServerSelect {0}.", mServerSelect.Name));
            }
            // Select bind variables are bound as input only, so no values are read back.
            bindVariable.AddAsBindVariable(ec, name, select, ParameterDirection.In);
         }
         ServerResultSet set = select.ExecuteReader();
         mServerSelect.ResultSet = set;
         // Child columns are added only after the parent result set exists, because the parent's
         // rows supply the child bind values.
         if (mServerSelect.ChildSelects.Count > 0)
         {
            foreach (ServerSelect childSelect in mServerSelect.ChildSelects)
            {
               set.AddColumn(childSelect.Name);
            }
            for (int row = 0; row < set.RowCount; row++)
            {
               foreach (ServerSelect childSelect in mServerSelect.ChildSelects)
               {
                  // The same child ServerSelect object is reused for every row, so its bind
                  // variables and ResultSet are overwritten each time; the row cell keeps that
                  // row's result set.
                  ServerSelect arguments = PrepareChildSelect(row, childSelect);
                  ServerSelect executed = ExecuteChildSelect(ec, arguments, conn);
                  set[row, executed.Name] = executed.ResultSet;
               }
            }
         }
      }

      private ServerSelect PrepareChildSelect(int row, ServerSelect childSelect)
      {
         // Earlier rows' bind variables are cleared, and each parent-link name is used both as the
         // column read from the parent row and as the bind variable name.
         childSelect.BindVariables.Clear();
         foreach (string key in childSelect.ParentLinks)
         {
            object value = mServerSelect.ResultSet[row, key];
            StorageNamedLiteral bindVariable = new StorageNamedLiteral(key, value);
            childSelect.BindVariables.Add(new ServerStorage(bindVariable));
         }
         return childSelect;
      }

      private ServerSelect ExecuteChildSelect(ExecutionContext ec, ServerSelect childSelect, IConnection conn)
      {
         // A fresh executor is built per row so its bind-variable storage matches the bind
         // variables just prepared.
         ExecuteSelect executeChildSelect = new ExecuteSelect(childSelect, Factory);
         executeChildSelect.Execute(ec, conn);
         return executeChildSelect.mServerSelect;
      }
	}
}
