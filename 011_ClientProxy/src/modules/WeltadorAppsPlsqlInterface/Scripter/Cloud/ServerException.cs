using System;

namespace Weltador.Cloud.Scripting
{
    /// <summary>
    /// Represents the exception server call
    /// This call is used to report an exception that occured whilst processing
    /// any of the other server calls
    /// </summary>
    public class ServerException : ServerBase
    {
        /// <summary>
        /// Status names are written with ToString and read back with Enum.Parse, so renaming a
        /// member stops scripts that carry the old name from parsing. Member order does not affect
        /// the script.
        /// </summary>
        public enum StatusType
        {
            /// <summary>
            /// This error is an exception from the business layer
            /// It should be presented to the user in the Weltador.Cloud.Desktop
            /// </summary>
            Application,
            
            /// <summary>
            /// This error is the result of a system exception - not likely to be
            /// something that the user can do anything about. It should be
            /// logged to RSSA and in the case of a local session then the
            /// error should be presented to the remote support personnel.
            /// </summary>
            System,
            
            /// <summary>
            /// This error is an exception from the database and is not directly
            /// related to the business processing itself
            /// </summary>
            General,
            
            /// <summary>
            /// This error is an exception from security.
            /// </summary>
            Security,

            /// <summary>
            /// The call could not be run: the application server failed or could not be reached.
            /// </summary>
            Fatal,

            /// <summary>
            /// The application server refused the user's credentials.
            /// </summary>
            AuthenticationError,

            /// <summary>
            /// Any other error whilst running the call.
            /// </summary>
            Error
        }
        
        // Script blocks support
        private const string ServerExceptionTimestamp   = "ServerExceptionTimestamp";
        /// <summary>
        /// These names are compared exactly in FromScript and must match what ToScript writes.
        /// </summary>
        private const string ServerExceptionStatus      = "ServerExceptionStatus";
        private const string ServerExceptionMessage     = "ServerExceptionMessage";
        private const string ServerExceptionIn          = "ServerExceptionIn";

        private DateTime mUTCTimestamp;
        private string   mExceptionIn;
        private StatusType mStatus;
        private string   mMessage;

        public DateTime UTCTimestamp 
        { 
            get { return mUTCTimestamp; }
        }

        public string ExceptionIn 
        { 
            get { return mExceptionIn; }
        }

        public StatusType Status 
        { 
            get { return mStatus; }
        }

        public string Message 
        { 
            get { return mMessage;}
        }
        
        /// <summary>
        /// This constructor is used by FromScript. The name stays empty and the fields keep their
        /// defaults until they are parsed.
        /// </summary>
        public ServerException()
        {
        }
        
        /// <summary>
        /// Creates a new instance of an Exception server call
        /// </summary>
        /// <param name="call">The ServerBase object which generated the exception</param>
        /// <param name="type">The type of exception</param>
        /// <param name="message">A description of the exception</param>
        public ServerException(ServerBase call, StatusType type, string message)
        {
            // The timestamp is kept in UTC so that it does not depend on the local time zone.
            mUTCTimestamp = System.DateTime.UtcNow;
            // A null call is recorded as "Unknown location.".
            mExceptionIn = call != null ? call.Name : "Unknown location.";
            mStatus  = type;
            mMessage = message;
        }
        
        public override string ToScript(bool debugOutput)
        {
            // FromScript reads these four named literals in exactly this order and throws on any
            // other order.
            var ts = new StorageNamedLiteral(ServerExceptionTimestamp, this.UTCTimestamp);
            var sn = new StorageNamedLiteral(ServerExceptionIn, this.mExceptionIn);
            var st = new StorageNamedLiteral(ServerExceptionStatus, this.mStatus.ToString());
            var sm = new StorageNamedLiteral(ServerExceptionMessage, this.mMessage);

            string s =  "\tServerException\n" +
                        "\t{\n" +
                             "\t\t" + ts.ToScript(debugOutput) + "\n" +
                             "\t\t" + sn.ToScript(debugOutput) + "\n" +
                             "\t\t" + st.ToScript(debugOutput) + "\n" +
                             "\t\t" + sm.ToScript(debugOutput) + "\n" +
                        "\t}\n";
                
            return s;
        }
        
        public static new ServerException FromScript(ILex lex)
        {
            ServerException serverException = new ServerException();

            serverException.ExpectToken(lex, '{');

            int token = lex.GetNextToken();
            // Each entry must parse as a StorageNamedLiteral; otherwise nl is null and reading its
            // Name throws.
            StorageNamedLiteral nl = ServerStorage.FromScript(lex, token).Storage as StorageNamedLiteral;
            if (nl.Name != ServerExceptionTimestamp)
            {
                throw new ScriptParseException("Unexpeted named literal found when expecting ServerExceptionTimestamp near " + lex.GetSnippet(30));
            }
            // The literal must have parsed as a DateTime, or this cast throws
            // InvalidCastException.
            serverException.mUTCTimestamp = (DateTime)nl.Value;
            
            token = lex.GetNextToken();
            nl = ServerStorage.FromScript(lex, token).Storage as StorageNamedLiteral;
            if (nl.Name != ServerExceptionIn)
            {
                throw new ScriptParseException("Unexpected named literal found when expecting ServerExceptionIn near " + lex.GetSnippet(30));
            }
            // A value that is not a string becomes null.
            serverException.mExceptionIn = nl.Value as string;

            token = lex.GetNextToken();
            nl = ServerStorage.FromScript(lex, token).Storage as StorageNamedLiteral;
            if (nl.Name != ServerExceptionStatus)
            {
                throw new ScriptParseException("Unexpected named literal found when expecting ServerExceptionStatus near " + lex.GetSnippet(30));
            }
            // Enum.Parse is case-sensitive and throws ArgumentException for a name not in
            // StatusType.
            serverException.mStatus = (StatusType)Enum.Parse(typeof(StatusType), (string)nl.Value);

            token = lex.GetNextToken();
            nl = ServerStorage.FromScript(lex, token).Storage as StorageNamedLiteral;
            if (nl.Name != ServerExceptionMessage)
            {
                throw new ScriptParseException("Unexpected named literal found when expecting ServerExceptionMessage near " + lex.GetSnippet(30));
            }
            serverException.mMessage = nl.Value as string;

            serverException.ExpectToken(lex, '}');

            return serverException;
        }
    }
}
