using System;
using System.Text;

namespace Weltador.Cloud.Base
{
    /// <summary>
    /// Contains Methods utilities for Exception Objects
    /// </summary>
    public static class ExceptionUtil
    {
        /// <summary>
        /// Formats an exception message with environment variables
        /// </summary>
        /// <param name="e"> The Exception Object </param>
        public static String FormatExceptionMessage(Exception e)
        {
            // Only the first inner exception's message is included. For an exception that was
            // never thrown, StackTrace is null and the line reads "Stack Trace: .".
            StringBuilder sb = new StringBuilder(e.Message + Environment.NewLine);

            if (e.InnerException != null)
            {
                sb.Append(string.Format("InnerException: {0}.", e.InnerException.Message));
                sb.Append(Environment.NewLine);
            }
            sb.Append(string.Format("Stack Trace: {0}.", e.StackTrace));
            sb.Append(Environment.NewLine);

            return sb.ToString();
        }
    }
}
