/*
 * Base class for executors of server calls. A parent node creates a child list and runs each child
 * in order, and each run goes through the factory's TryExecute together with the call object.
 */
using System;
using System.Collections.Generic;

namespace Weltador.Cloud.Scripting.Execution
{
	public class ExecuteBase
	{
		protected ICollection<ExecuteBase> Executors { get; private set; }
      protected bool Parent { get; private set; }
      protected IConnectionFactory Factory { get; private set; }

      public ServerBase Call { get; private set; }

      public ExecuteBase(bool parent, ServerBase call, IConnectionFactory factory)
		{
         Parent = parent;
         Call = call;
         Factory = factory;
			// Executors stays null for non-parent nodes, so only parents may touch it.
			if (Parent) Executors = new List<ExecuteBase>();
		}

      /// <summary>
      /// Returns the innermost exception's message, or an empty string for null.
      /// </summary>
      public static string FormatExceptionMessage(Exception e)
      {
         if (e == null) return string.Empty;

         return e.GetBaseException().Message;
      }

      /// <summary>
      /// Passes the virtual Execute as a delegate, so the derived override is the one the factory
      /// runs.
      /// </summary>
      public void TryExecute(ExecutionContext ec)
      {
         Factory.TryExecute(Execute, ec, Call);
      }

		/// <summary>
		/// The base version runs children only; leaf subclasses override it.
		/// </summary>
		protected virtual void Execute(ExecutionContext ec)
		{
			if (Parent)
			{
				foreach (ExecuteBase executor in Executors)
				{
					executor.TryExecute(ec);
				}
			}
		}
	}
}
