// Stand-in for the Weltador.Fnd ERP access provider: the debug settings, application context and server
// output of a connection.
using System;
using System.Collections.Generic;

namespace Weltador.Fnd.AccessProvider
{
    /// <summary>
    /// Debug settings of a connection. With ServerTraceEnabled the server's notices of the last call are
    /// kept in FndConnection.LastServerOutput.
    /// </summary>
    public class FndDebugSettings
    {
        internal FndDebugSettings()
        {
        }

        public bool DebugMode { get; set; }

        public bool TranslationsTraceEnabled { get; set; }

        public bool ServerTraceEnabled { get; set; }

        public LogLevel ApplicationCodeLogLevel { get; set; }

        public LogLevel CallSequenceLogLevel { get; set; }

        public LogLevel DBAccessSequenceLogLevel { get; set; }

        public LogLevel SkeletonArgumentsLogLevel { get; set; }

        public LogLevel StubArgumentsLogLevel { get; set; }

        internal FndDebugSettings Clone()
        {
            return (FndDebugSettings)MemberwiseClone();
        }
    }

    /// <summary>
    /// Name/value parameters sent with every call of a connection. The server reads them as the
    /// transaction-local settings fnd_context.&lt;name&gt; (current_setting('fnd_context.name', true)).
    /// </summary>
    public class FndApplicationContext
    {
        private readonly List<KeyValuePair<string, string>> mItems = new List<KeyValuePair<string, string>>();

        internal FndApplicationContext()
        {
        }

        public void Add(string name, string value)
        {
            if (name == null) throw new ArgumentNullException("name");
            mItems.Add(new KeyValuePair<string, string>(name, value));
        }

        public void Clear()
        {
            mItems.Clear();
        }

        internal IList<KeyValuePair<string, string>> Items
        {
            get { return mItems; }
        }
    }

    /// <summary>
    /// What the server wrote during the last call.
    /// </summary>
    public class FndServerOutput
    {
        internal FndServerOutput(string serverTrace)
        {
            ServerTraceLastOutput = serverTrace;
        }

        /// <summary>The server's trace (its notices) of the last call.</summary>
        public string ServerTraceLastOutput { get; private set; }
    }
}
