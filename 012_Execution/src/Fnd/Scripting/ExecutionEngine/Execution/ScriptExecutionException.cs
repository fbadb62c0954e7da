/*
 * Exception type for script execution failures, with the standard constructors and the
 * serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Weltador.Cloud.Scripting.Execution
{
   [Serializable]
   public class ScriptExecutionException : Exception
   {
      public ScriptExecutionException()
      {
      }

      public ScriptExecutionException(string message) : base(message)
      {
      }

      public ScriptExecutionException(string message, Exception innerException) : base(message, innerException)
      {
      }

      /// <summary>
      /// Needed so a [Serializable] exception can be rebuilt during deserialization.
      /// </summary>
      protected ScriptExecutionException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
   }
}
