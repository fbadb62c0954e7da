using System;

using Weltador.Fnd.Data;

namespace Weltador.Cloud.Scripting
{
    /// <summary>
    /// This is the base class for all Remote Script server calls.
    /// This contains common calls for script generation and parsing.
    /// </summary>
    public class ServerBase : ICloudScript
    {

        #region Properties

        /// <summary>
        /// The name of the script block
        /// </summary>
        internal string mName;
        
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        
        /// <summary>
        /// Version of the UPLINK component so that we can use newer scripting procedures
        /// only for newer version of the UPLINK
        /// </summary>
        internal int mCustomerUplinkVersionMinor = 0;
        
        /// <summary>
        /// Version of the UPLINK with which the script has been generated
        /// </summary>
        internal int mCustomerUplinkVersionBuild = 0;
       
        /// <summary>
        /// The getter always prints 0 as the fourth part. The setter splits on '.' and sets major,
        /// minor and build from as many parts as are present; missing parts keep their earlier
        /// values, and null is ignored. TryParse stores 0 for a part that is not a number, so
        /// "4.x.12" gives 4.0.12. The version checks in the subclasses compare against 4.x, so with
        /// the default major of 1 they all fail until this is set.
        /// </summary>
        public string CustomerUplinkVersion
        {
            get
            {
                return string.Format("{0}.{1}.{2}.{3}", mCustomerUplinkVersionMajor, mCustomerUplinkVersionMinor, mCustomerUplinkVersionBuild, 0);
            }
            set
            {
                if (value != null)
                {
                    string[] tokens = value.Split(new char[]{'.'});
                    if (tokens != null && tokens.Length >= 1)
                    {
                        int.TryParse(tokens[0], out mCustomerUplinkVersionMajor);
                    }
                    if (tokens != null && tokens.Length >= 2)
                    {
                        int.TryParse(tokens[1], out mCustomerUplinkVersionMinor);
                    }
                    if (tokens != null && tokens.Length >= 3)
                    {
                        int.TryParse(tokens[2], out mCustomerUplinkVersionBuild);
                    }
                }
            }
        }
        
        /// <summary>
        /// Version of the UPLINK with which the script has been generated
        /// </summary>
        internal int mCustomerUplinkVersionMajor = 1;
        
        #endregion Properties

        /// <summary>
        /// Default constructor
        /// </summary>
        public ServerBase()
        {
            mName = "";
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The name of the server block - must be unique to the remote script</param>
        public ServerBase(string name)
        {
            // The name is written unquoted after the block keyword, so spaces are rejected. A null
            // name throws from Contains.
            if (name.Contains(" "))
            {
                throw new ArgumentException("Transaction names cannot cnontain spaces: " + name);
            }
            mName = name;
        }
        
        public virtual string ToScript(bool debugOutput)
        {
            return "";
        }
        
        /// <summary>
        /// Returns an empty server call
        /// </summary>
        /// <param name="lex">WeltadorCloud.Scripting.Lex object</param>
        /// <returns></returns>
        public static ServerBase FromScript(ILex lex)
        {
            // The base call reads no tokens from the lexer.
            return new ServerBase("EmptyServerCall");
        }
        
        /// <summary>
        /// This consumes exactly one token. On a match, lex.Value belongs to that token, which the
        /// callers read right after this call.
        /// </summary>
        internal void ExpectToken(ILex lex, int expectedToken)
        {
            int token = lex.GetNextToken();
            if (token != expectedToken)
            {
                ThrowUnexpectedTokenException(lex, expectedToken, token);
            }
        }
        
        /// <summary>
        /// This always throws. The message gives the numeric codes and lexemes of both tokens, plus
        /// a snippet of the input near the lexer position.
        /// </summary>
        internal void ThrowUnexpectedTokenException(ILex lex, int expectedToken, int token)
        {
            string typeName = this.GetType().ToString();
            string expLexeme = Lex.TokenToLexeme(expectedToken);
            string foundLexeme = Lex.TokenToLexeme(token);
            
            throw new ScriptParseException(string.Format("Error in '{0}'. Expected token: '{1}', got token: '{2}', near '{3}'",
                typeName, expectedToken + ":" + expLexeme, token + ":" + foundLexeme,  lex.GetSnippet(30)));
        }
    }
}
