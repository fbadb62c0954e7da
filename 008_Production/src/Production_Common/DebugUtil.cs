/*
 * Writes timestamped, thread-tagged diagnostic messages to System.Diagnostics.Trace and also to
 * the console or to a Windows event log. The static state is shared process-wide: console output
 * is on by default, and LogToEventLog turns it off and redirects output to the given event log.
 * Console output takes precedence, so setting ConsoleOutput back to true silences the event log
 * without clearing it. Each output kind has its own console colour.
 */
using System;
using System.Threading;
using System.Diagnostics;

namespace Weltador.Cloud.Uplink
{
   public static class DebugUtil
   {
      /// <summary>
      /// Event log text is cut to this many characters before it is written.
      /// </summary>
      private const int MAX_EVENT_MESSAGE_SIZE = 10000;
      private static bool mConsoleOutput = true;
      private static EventLog mEventLog = null;

      public static bool ConsoleOutput
      {
         get
         {
            return mConsoleOutput;
         }
         set
         {
            mConsoleOutput = value;
         }
      }

      /// <summary>
      /// Calling this with null turns off console output and leaves only the Trace output.
      /// </summary>
      public static void LogToEventLog( EventLog log )
      {
         mConsoleOutput = false;
         mEventLog = log;
      }

      private static void ToConsole( string message, ConsoleColor color )
      {
         // Locking Console.Out keeps a colour change and its line together when several threads
         // write at once.
         lock( Console.Out )
         {
            Console.ForegroundColor = color;
            Console.Out.WriteLine( message );
         }
      }

      private static string FormatEventLogMessage( string message )
      {
         if( !String.IsNullOrEmpty( message ) )
         {
            // A 12000-character message is written as its first 10000 characters; null or empty
            // becomes "".
            return message.Substring( 0, Math.Min( message.Length, MAX_EVENT_MESSAGE_SIZE ) );
         }
         return "";
      }      

      public static void TraceMessage( string message )
      {
         // The prefix is "{" + managed thread id + "} " + local time + ": ", for example "{7}
         // <time>: text".
         string preMessage = "{" + Thread.CurrentThread.ManagedThreadId + "} " + DateTime.Now.ToString() + ": " + message;
         Trace.TraceInformation( preMessage );
         if( mConsoleOutput == true )
         {
            ToConsole( preMessage, ConsoleColor.Gray );
         }
         else if( mEventLog != null )
         {
            mEventLog.WriteEntry(FormatEventLogMessage(preMessage));
         }
      }

      public static void TraceError( string message )
      {
         string preMessage = "{" + Thread.CurrentThread.ManagedThreadId + "} " + DateTime.Now.ToString() + ": " + message;
         Trace.TraceError( preMessage );
         if( mConsoleOutput == true )
         {
            ToConsole( preMessage, ConsoleColor.Red );
         }
         else if( mEventLog != null )
         {
            mEventLog.WriteEntry(FormatEventLogMessage(preMessage), EventLogEntryType.Error);
         }
      }

      public static void TraceRequestScript( string message )
      {
         // On the console, the prefix and the script go out as two lines in the same colour; Trace
         // and the event log get them joined by ": " and a newline.
         string preMessage = "{" + Thread.CurrentThread.ManagedThreadId + "} " + DateTime.Now.ToString();
         Trace.TraceInformation( preMessage + ": \n" + message );
         if( mConsoleOutput == true )
         {
            ToConsole( preMessage, ConsoleColor.Yellow );
            ToConsole( message, ConsoleColor.Yellow );
         }
         else if( mEventLog != null )
         {
            mEventLog.WriteEntry(FormatEventLogMessage(preMessage + ": \n" + message));
         }
      }

      public static void TraceResponseScript( string message )
      {
         string preMessage = "{" + Thread.CurrentThread.ManagedThreadId + "} " + DateTime.Now.ToString();
         Trace.TraceInformation( preMessage + ": \n" + message );
         if( mConsoleOutput == true )
         {
            ToConsole( preMessage, ConsoleColor.Green );
            ToConsole( message, ConsoleColor.Green );
         }
         else if( mEventLog != null )
         {
            mEventLog.WriteEntry(FormatEventLogMessage(preMessage + ": \n" + message));
         }
      }
   }
}
