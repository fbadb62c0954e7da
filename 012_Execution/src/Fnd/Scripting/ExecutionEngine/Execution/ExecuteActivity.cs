/*
 * Runs a server activity call on a pooled connection, first turning any query string in the
 * operation name into connection parameters. The connection is cleared and released even when the
 * call throws.
 */
using System;

namespace Weltador.Cloud.Scripting.Execution
{
	public class ExecuteActivity : ExecuteBase
	{
      private ServerActivity mServerActivity;

      public ExecuteActivity(ServerActivity serverActivity, IConnectionFactory factory) : base(false, serverActivity, factory)
      {
         mServerActivity = serverActivity;
      }

      /// <summary>
      /// For "Op?a=1&amp;b=2" this adds parameters a=1 and b=2 and returns "Op". Each pair needs an
      /// '=', or param[1] throws IndexOutOfRangeException.
      /// </summary>
      private string AddContextParameters(IConnection conn)
      {
         int pos = mServerActivity.Operation.IndexOf("?", StringComparison.Ordinal);

         // With '?' at position 0 no parameters are added, yet the empty text before it is still
         // returned below.
         if (pos > 0)
         {
            string[] querryParams = mServerActivity.Operation.Substring(pos + 1).Split(new char[] { '&' });

            foreach (var querryParam in querryParams)
            {
               string[] param = querryParam.Split(new char[] { '=' });
               conn.AddParameter(param[0], param[1]);
            }
         }

         return (pos != -1) ? mServerActivity.Operation.Substring(0, pos) : mServerActivity.Operation;
      }

      protected override void Execute(ExecutionContext ec)
		{
			if (ec == null) throw new ArgumentNullException("ec");

         ConnectionInfo ci = ec.GetPooledConnection();
         try
         {
            string operation = AddContextParameters(ci.Connection);
            ci.Connection.Invoke(mServerActivity.Interface, operation, mServerActivity.RequestBody, mServerActivity.ResponseBody);
         }
         finally
         {
            // Parameters are cleared before release so the next user of the pooled connection
            // starts without them.
            ci.Connection.ClearParameters();
            ec.ReleasePooledConnection(ci);
         }
      }
	}
}
