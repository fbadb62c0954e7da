/*
 * Exception that tells ExecuteBase processing to stop. FndConnectionFactory.TryExecute throws it
 * with an empty message after recording the failure on the ExecutionContext, wrapping the original
 * exception. It has the four usual exception constructors, serialization included.
 */
using System;
using System.Runtime.Serialization;

namespace Weltador.Cloud.Scripting.Execution
{
    /// <summary>
    /// An Exception used to stop the execution of further ExecuteBase objects.
    /// </summary>
    [Serializable]
    public class ExecutionAbortException : Exception
    {
        public ExecutionAbortException()
        {
        }

        public ExecutionAbortException(string message)
            : base(message)
        {
        }

        public ExecutionAbortException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ExecutionAbortException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
