/*
 * Adds nothing to PropagatedException but its type, so catch blocks can tell it apart from the
 * security and system kinds.
 */
using System;

namespace Weltador.Cloud.Scripting
{
   public class PropagatedApplicationException : PropagatedException
   {
      public PropagatedApplicationException(DateTime timestamp, String source, String message)
         : base(timestamp, source, message)
      {
      }
   }
}
