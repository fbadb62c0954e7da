/*
 * Parses a script given as a string or a Stream into a ServerCommandCollection. It picks Lex or
 * StreamLexer for the input and passes the lexer to ServerCommandCollection.FromScript.
 */
using System;
using System.IO;

namespace Weltador.Cloud.Scripting
{
   public class Parser
   {
      public Parser()
      {
      }

      /// <summary>
      /// A string gets the in-memory Lex; any other object is cast to Stream and read by
      /// StreamLexer.
      /// </summary>
      ILex GetLexer(Object script, string customerUplinkVersion)
      {
         ILex lexer;
         if (typeof(System.String).Equals(script.GetType()))
            lexer = new Lex((String) script, customerUplinkVersion);
         else
            lexer = new StreamLexer((Stream) script, customerUplinkVersion);
         return lexer;
      }

      public ServerCommandCollection ParseScript(string script, string customerUplinkVersion)
      {
         return InternalParseScript(script, customerUplinkVersion);
      }

      public ServerCommandCollection ParseScript(Stream script, string customerUplinkVersion)
      {
         return InternalParseScript(script, customerUplinkVersion);
      }

      private ServerCommandCollection InternalParseScript(Object script, string customerUplinkVersion)
      {
         int lex;
         ServerCommandCollection com = null;

         ILex definedLex = GetLexer(script, customerUplinkVersion);

         // Each top-level token must be ServerTransaction, after which FromScript keeps reading
         // from the same lexer. Only the last collection is returned, and the result is null when
         // the script has no tokens.
         while ((lex = definedLex.GetNextToken()) != 0) 
         {
            if (lex != LexToken.TOK_TRANSACTION)
               throw new ScriptParseException("Parsing error. Scripts must begin with a transaction.");

            com = ServerCommandCollection.FromScript(definedLex);
         }
         return com;
      }
   }
}
