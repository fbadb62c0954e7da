/*
 * Exception carrying a message, a Source string and a UTC timestamp stored as given. The three
 * Propagated subclasses pass their arguments straight through.
 */
using System;

namespace Weltador.Cloud.Scripting
{
   public class PropagatedException : Exception
   {
      DateTime mUTCTimestamp;

      public DateTime UTCTimeStamp
      {
         get { return mUTCTimestamp; }
      }

      public PropagatedException(DateTime utcTimestamp, String source, String message)
         : base(message)
      {
         mUTCTimestamp = utcTimestamp;
         Source = source;
      }
   }
}
