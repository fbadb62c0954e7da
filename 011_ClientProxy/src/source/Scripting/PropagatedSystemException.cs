/*
 * Adds only its type to PropagatedException, so handlers can catch this kind on its own.
 */
using System;

namespace Weltador.Cloud.Scripting
{
   public class PropagatedSystemException : PropagatedException
   {
      public PropagatedSystemException(DateTime timestamp, String source, String message)
         : base(timestamp, source, message)
      {
      }
   }

}
