using System.Text;

using Weltador.Fnd.Data;

namespace Weltador.Cloud.Scripting
{
    /// <summary>
    /// Represents the Activity server call
    /// 
    /// An Activity server call is the encapsulation of a piece of uplink activity
    /// </summary>
    public class ServerActivity : ServerBase
    {
        private string    mInterface;
        private string    mOperation;
        private FndDataRow mRequestBody;
        private FndDataRow mResponseBody;
        
        /// <summary>
        /// The name of the Uplink Activity Interface to use
        /// </summary>
        public string Interface
        {
            get { return mInterface; }
            set { mInterface = value; }
        }
        
        /// <summary>
        /// The name of the Uplink Activity Operation to use
        /// </summary>
        public string Operation
        {
            get { return mOperation; }
            set { mOperation = value; }
        }
        
        /// <summary>
        /// The request body to use with the activity
        /// 
        /// This is an FndDataRow class.
        /// </summary>
        public FndDataRow RequestBody
        {
            get { return mRequestBody; }
            set { mRequestBody = value; }
        }
        
        /// <summary>
        /// The response body received from the request activity
        /// 
        /// This will be of the same format as the request body
        /// </summary>
        public FndDataRow ResponseBody
        {
            get { return mResponseBody; }
            set { mResponseBody = value; }
        }
        
        /// <summary>
        /// True only for uplink 4.7.4583 or later. For example, 4.7.4582 gives false, while
        /// 4.7.4583, 4.8.0 and 5.0.0 give true. The major version defaults to 1, so this stays
        /// false until CustomerUplinkVersion is set.
        /// </summary>
        private bool UseDataRowTerminator
        {
            get
            {
                return (mCustomerUplinkVersionMajor > 4 ||
                        (mCustomerUplinkVersionMajor == 4 &&
                         (mCustomerUplinkVersionMinor > 7 ||
                          (mCustomerUplinkVersionMinor == 7 &&
                           mCustomerUplinkVersionBuild >= 4583))));
            }
        }
        
        /// <summary>
        /// Creates a new instance of the ServerActivity class
        /// </summary>
        /// <param name="name">The name of the call</param>
        public ServerActivity(string name) : base (name)
        {
            mRequestBody = new FndDataRow();
            mResponseBody = new FndDataRow();
        }
        
        /// <summary>
        /// Turns the call into a script
        /// </summary>
        /// <param name="debugOutput">if true will the script will contain human-readable script</param>
        /// <returns></returns>
        public override string ToScript(bool debugOutput)
        {
            // The block is written as the keyword and name, then a braced body holding the
            // interface, the operation and the two data row bodies.
            string s = "\t" + nameof(ServerActivity) + " " + mName + "\n";

            s +=   "\t{\n";
            s +=       "\t\tActivityInterface \"" + mInterface + "\";\n";
            s +=       "\t\tActivityOperation \"" + mOperation + "\";\n";

            s +=       "\t\tRequestBody\n";
            s +=       "\t{\n";

            // The body bytes are embedded as UTF-8 text. FromScript turns the text back into bytes
            // with UTF8.GetBytes, so the body must survive a UTF-8 round trip.
            byte[] b = RequestBody.SaveBytes();
            s +=       Encoding.UTF8.GetString(b);
            // U+00FF marks the end of the data row text for newer uplinks. FromScript expects a
            // DATAROW_TERMINATOR token only when the lexer's own UseDataRowTerminator is set, so
            // the writer's version and the lexer's setting must agree.
            if (UseDataRowTerminator) s += "\u00FF";

            s +=       "\t}\n";
            s +=       "\t\tResponseBody\n";
            s +=       "\t{\n";

            b = ResponseBody.SaveBytes();
            s +=       Encoding.UTF8.GetString(b);
            if (UseDataRowTerminator) s += "\u00FF";

            s +=       "\t}\n";
            s +=   "\t}\n";
    
            return s;
        }
        
        /// <summary>
        /// Creates a new instance of ServerActivity from 
        /// the lexemes output by the lexer.
        /// </summary>
        /// <param name="lex"></param>
        /// <returns></returns>
        public static new ServerActivity FromScript(ILex lex)
        {
            // This is a placeholder name that is replaced at once by the parsed NAME. It must not
            // contain a space, because the base constructor rejects spaces.
            ServerActivity obj = new ServerActivity("ParsingServerActivity");

            obj.ExpectToken(lex, Lex.TOKENS.NAME);
            obj.mName = lex.Value;
            obj.ExpectToken(lex, '{');

            obj.ExpectToken(lex, Lex.TOKENS.ACTIVITY_INTERFACE);
            obj.ExpectToken(lex, Lex.TOKENS.QUOTED_LIT);
            obj.mInterface = ScriptUtils.LitFromQuotedLit(lex.Value);
            obj.ExpectToken(lex, ';');
        
            obj.ExpectToken(lex, Lex.TOKENS.ACTIVITY_OPERATION);
            obj.ExpectToken(lex, Lex.TOKENS.QUOTED_LIT);
            obj.mOperation = ScriptUtils.LitFromQuotedLit(lex.Value);
            obj.ExpectToken(lex, ';');

            obj.ExpectToken(lex, Lex.TOKENS.REQUEST_BODY);
            // After REQUEST_BODY, lex.Value holds the body text, which is loaded into the row
            // created by the constructor.
            byte[] b = Encoding.UTF8.GetBytes(lex.Value);
            obj.mRequestBody.LoadBytes(b);
            
            if (lex.UseDataRowTerminator) 
            {
                obj.ExpectToken(lex, Lex.TOKENS.DATAROW_TERMINATOR);
            }
            
            // Only the closing brace of the request body is read as a separate token here.
            obj.ExpectToken(lex, '}');

            obj.ExpectToken(lex, Lex.TOKENS.RESPONSE_BODY);
            b = Encoding.UTF8.GetBytes(lex.Value);
            obj.mResponseBody.LoadBytes(b);
            
            if (lex.UseDataRowTerminator)
            {
                obj.ExpectToken(lex, Lex.TOKENS.DATAROW_TERMINATOR);
            }

            // The first brace closes the response body and the second closes the ServerActivity
            // block.
            obj.ExpectToken(lex, '}');
            obj.ExpectToken(lex, '}');

            return obj;
        }
    }
}
