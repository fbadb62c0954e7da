/*
 * Carries a user name, an authentication token, a message, a status and an originator between the
 * two ends of a remote script as a ServerAuthentication block. The public constructor fills the
 * outgoing values with status Pending, while FromScript uses the private constructor and fills
 * every field from lexer tokens. ToScript chooses its layout from the customer uplink version held
 * in ServerBase: from 4.4 the user name is quoted, and from 4.11 the originator is written as a
 * FndTextAttribute line. FromScript accepts both quoted and bare user names and treats the
 * originator line as optional, so it reads the older and the newer layouts.
 */
namespace Weltador.Cloud.Scripting
{
    /// <summary>
    /// Represents the authentication server call
    /// This call is used to authenticate a user based on
    /// an authentication token sent from the Weltador.Cloud.Deskop
    /// </summary>
    public class ServerAuthentication : ServerBase
    {
        /// <summary>
        /// The authentication statuses
        /// </summary>
        public enum Status
        {
            Pending,
            OK,
            Failed,
            Undefined,
            /// <summary>
            /// ERROR is an alias with the same value as Failed, so StatusToText writes it as
            /// StatusFailed and it can never be told apart from Failed.
            /// </summary>
            ERROR = Failed
        }
        
        /// <summary>
        /// Every instance gets this fixed block name, and FromScript reads no name token, unlike
        /// the other server calls.
        /// </summary>
        private const string ServerAuthenticationName = "frameworkServerAuth";
        
        protected string mAuthUser;
        protected string mAuthToken;
        protected Status mAuthStatus;
        protected string mAuthMessage;
        protected string mOriginator;
        
        public string AuthUser
        {
            get { return mAuthUser; }
        }

        public string AuthToken
        {
            get { return mAuthToken; }
        }

        public Status AuthStatus
        {
            get { return mAuthStatus; }
            set { mAuthStatus = value; }
        }

        public string AuthMessage
        {
            get { return mAuthMessage; }
            set { mAuthMessage = value; }
        }

        public string Originator
        {
            get { return mOriginator; }
        }
        
        /// <summary>
        /// Creates a new instance of the ServerAuthentication class
        /// </summary>
        /// <param name="authUser">The name of the user to authenticate</param>
        /// <param name="authToken">An authentication token generated with the user's password</param>
        public ServerAuthentication(string authUser, string authToken, string originator) : base (ServerAuthenticationName)
        {
            mAuthUser = authUser;
            mAuthToken = authToken;
            mOriginator = originator;
            mAuthStatus = Status.Pending;
        }
        
        private ServerAuthentication() : base (ServerAuthenticationName)
        {
            mAuthStatus = Status.Pending;
        }
        
        bool IncludeOriginator()
        {
            // Example: version 4.11 or 5.0 gives true and 4.10 gives false. With the ServerBase
            // defaults (1.0.0) it stays false until CustomerUplinkVersion is set.
            return (mCustomerUplinkVersionMajor > 4 || 
                   (mCustomerUplinkVersionMajor == 4 && 
                    mCustomerUplinkVersionMinor >= 11));
        }
        
        /// <summary>
        /// Creates a new instance from script lexemes
        /// </summary>
        /// <param name="lex"></param>
        /// <returns></returns>
        public static new ServerAuthentication FromScript(ILex lex)
        {
            ServerAuthentication call = new ServerAuthentication();

            // No name precedes the opening brace in this block.
            call.ExpectToken(lex, '{');

            call.ExpectToken(lex, Lex.TOKENS.AUTH_USER);
            // The token is consumed either way. A quoted literal (4.4 and later layout) is
            // unquoted first, and for any other token its raw value is taken as the bare name.
            // Both are then URL-decoded.
            if (lex.GetNextToken() == Lex.TOKENS.QUOTED_LIT)
            {
                call.mAuthUser = ScriptUtils.UrlDecode(ScriptUtils.LitFromQuotedLit(lex.Value));
            }
            else
            {
                call.mAuthUser = ScriptUtils.UrlDecode(lex.Value);
            }

            call.ExpectToken(lex, Lex.TOKENS.AUTH_TOKEN);
            // The token value is stored as read, without unquoting or URL decoding.
            call.mAuthToken = lex.Value;

            call.ExpectToken(lex, Lex.TOKENS.AUTH_MESSAGE);
            call.ExpectToken(lex, Lex.TOKENS.QUOTED_LIT);
            call.mAuthMessage = ScriptUtils.UrlDecode(ScriptUtils.LitFromQuotedLit(lex.Value));

            call.ExpectToken(lex, Lex.TOKENS.AUTH_STATUS);
            int status     = lex.GetNextToken();
            // Any token other than the three status tokens yields Status.Undefined instead of a
            // parse error.
            call.AuthStatus = TokenToStatus(status);
            
            // This token decides the layout. FNDTEXTATTRIBUTE means an originator follows and the
            // closing brace is read after it. Otherwise this token must already be the closing
            // brace, and mOriginator stays null.
            int nextToken = lex.GetNextToken();
            if (nextToken == Lex.TOKENS.FNDTEXTATTRIBUTE)
            {
                call.ExpectToken(lex, Lex.TOKENS.QUOTED_LIT);
                call.mOriginator = ScriptUtils.UrlDecode(ScriptUtils.LitFromQuotedLit(lex.Value));
                nextToken = lex.GetNextToken();
            }
            
            if (nextToken != '}')
            {
                call.ThrowUnexpectedTokenException(lex, '}', nextToken);
            }

            return call;
        }

        public override string ToScript(bool debugOutput)
        {
            // Example: 4.3 gives false and writes AuthUser name unquoted, while 4.4 or 5.0 gives
            // true and writes AuthUser "name".
            bool upgraded = mCustomerUplinkVersionMajor > 4 || (mCustomerUplinkVersionMajor == 4 && mCustomerUplinkVersionMinor >= 4);
            
            string s  = "";
            s +=    "\tServerAuthentication\n";
            s +=    "\t{\n";
            s +=        "\t\tAuthUser" + (upgraded ? " \"" : " ") + ScriptUtils.UrlEncode(mAuthUser) + (upgraded ? "\"\n" : "\n");
            // With debugOutput the token is replaced by a placeholder, so a debug script does not
            // carry the real token.
            s +=        "\t\tAuthToken " + (debugOutput ? "<encrypted data>" : mAuthToken) + "\n";
            s +=        "\t\tAuthMessage \"" + ScriptUtils.UrlEncode(mAuthMessage) + "\"\n";
            s +=        "\t\tAuthStatus " + StatusToText(mAuthStatus) + "\n";
            if (IncludeOriginator())
            {
                s +=    "\t\tFndTextAttribute \"" + ScriptUtils.UrlEncode(mOriginator) + "\"\n";
            }
            s +=    "\t}\n";
            
            return s;
        }

        private static string StatusToText(Status status)
        {
            switch (status)
            {
                case Status.Pending:
                    return "StatusPending";
                case Status.OK:
                    return "StatusOk";
                case Status.Failed:
                    return "StatusFailed";
            }
            // Undefined falls through to here and is written as an empty status text.
            return "";
        }
        
        private static Status TokenToStatus(int token)
        {
            switch (token)
            {
                case Lex.TOKENS.AUTH_PENDING:
                    return Status.Pending;
                case Lex.TOKENS.AUTH_OK:
                    return Status.OK;
                case Lex.TOKENS.AUTH_FAILED:
                    return Status.Failed;
                default:
                    return Status.Undefined;
            }
        }
    }
}
