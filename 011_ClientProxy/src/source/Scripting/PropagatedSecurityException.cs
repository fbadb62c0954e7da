/*
 * Adds only its type to PropagatedException, letting handlers catch this kind separately.
 */
using System;

namespace Weltador.Cloud.Scripting
{
   public class PropagatedSecurityException : PropagatedException
   {
      public PropagatedSecurityException(DateTime timestamp, String source, String message) : base(timestamp, source, message){}
   }

}
