/*
 * Runs a server block as a single command on a pooled connection. Each block parameter is bound by
 * name, and output values are copied back by position after execution.
 */
using System;
using System.Collections.Generic;

namespace Weltador.Cloud.Scripting.Execution
{
	internal class ExecuteBlock : ExecuteBase
	{
      private ServerBlock mServerBlock;
      private List<ExecuteStorage> mExecuteArguments;

      /// <summary>
      /// One ExecuteStorage per block parameter, in the same order as the block's parameters, so
      /// index i lines up in Execute.
      /// </summary>
      public ExecuteBlock(ServerBlock block, IConnectionFactory factory) : base(false, block, factory)
      {
         mServerBlock = block;
         mExecuteArguments = new List<ExecuteStorage>();
         foreach (ServerStorage parameter in mServerBlock.Parameters)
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
            string procedure = mServerBlock.BlockSource;
            for (int i = 0; i < mServerBlock.Parameters.Count; i++)
            {
               // Each parameter's storage is expected to be a StorageNamedLiteral whose name
               // matches a bind placeholder in the block source.
               StorageNamedLiteral namedLiteral = mServerBlock.Parameters[i].Storage as StorageNamedLiteral;
               mExecuteArguments[i].AddAsBindVariable(ec, namedLiteral.Name, command);
            }
            // Only the exact Environment.NewLine sequence is replaced with a space.
            command.CommandText = procedure.Replace(Environment.NewLine, " ");
            command.ExecuteNonQuery();
            for (int i = 0; i < mServerBlock.Parameters.Count; i++)
            {
               // Output values are read by index, so they must come back in the order the
               // parameters were bound.
               mExecuteArguments[i].UpdateStorageWith(command.GetParameterValue(i));
            }
         }
         finally
         {
            ec.ReleasePooledConnection(ci);
         }
		}
	}
}
