/*
 * Calls a server method through a generated command block on a pooled connection. It binds an
 * optional return value and one placeholder per argument, executes, then copies each bound value
 * back into its storage in binding order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Weltador.Cloud.Scripting.Execution
{
	public class ExecuteMethod : ExecuteBase
	{
      private ServerMethod mServerMethod;
      private ExecuteStorage mExecuteReturnValue;
      private List<ExecuteStorage> mExecuteArguments;

      public ExecuteMethod(ServerMethod method, IConnectionFactory factory) : base(false, method, factory)
		{
			if (method == null) throw new ArgumentNullException("method");

         mServerMethod = method;
         // A return-value storage is built even for non-functions; it is bound and read only when
         // IsFunction is set.
         mExecuteReturnValue = new ExecuteStorage(mServerMethod.ReturnValue, factory);
         mExecuteArguments = new List<ExecuteStorage>();
         foreach (ServerStorage parameter in mServerMethod.Parameters)
         {
            mExecuteArguments.Add(new ExecuteStorage(parameter, factory));
         }
      }

		protected override void Execute(ExecutionContext ec)
		{
			if (ec == null) throw new ArgumentNullException("ec");

         ConnectionInfo ci = ec.GetPooledConnection();
         try
         {
            ICommand command = ci.Connection.CreateCommand();
            StringBuilder builder = new StringBuilder();
            builder.Append("BEGIN ");
            // For a function named F with two parameters the text becomes "BEGIN :returnValue :=
            // F(:b0, :b1); END;". A procedure omits the assignment.
            if (mServerMethod.IsFunction)
            {
               builder.Append(":"); builder.Append("returnValue"); builder.Append(" := ");
               mExecuteReturnValue.AddAsBindVariable(ec, "returnValue", command);
            }
            builder.Append(mServerMethod.MethodName); builder.Append("(");
            for (int i = 0; i < mServerMethod.Parameters.Count; i++)
            {
               // Placeholders are named b0, b1 and so on by position, matching the order of
               // mExecuteArguments.
               string name = "b" + i.ToString(CultureInfo.InvariantCulture);
               builder.Append(":");builder.Append(name);
               // The separator is left off after the last argument, so zero parameters give "F()".
               if (i < mServerMethod.Parameters.Count - 1) { builder.Append(", "); }
               mExecuteArguments[i].AddAsBindVariable(ec, name, command);
            }
            builder.Append("); END;");
            command.CommandText = builder.ToString();
            command.ExecuteNonQuery();
            // p follows the order in which bind variables were added: the return value, if any,
            // takes index 0 and the arguments follow.
            int p = 0;
            if (mServerMethod.IsFunction)
            {
               mExecuteReturnValue.UpdateStorageWith(command.GetParameterValue(p++));
            }
            for (int i = 0; i < mServerMethod.Parameters.Count; i++)
            {
               mExecuteArguments[i].UpdateStorageWith(command.GetParameterValue(p++));
            }
         }
         finally
         {
            ec.ReleasePooledConnection(ci);
         }
      }
	}
}
