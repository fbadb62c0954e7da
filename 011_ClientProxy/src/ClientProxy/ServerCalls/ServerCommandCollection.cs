/*
 * Holds one server transaction: a name, the user it runs as, the client locale and an ordered list
 * of server calls. It converts the transaction to and from the text script format. FromScript
 * reads the header in a fixed order, then hands each call keyword to the matching call class's own
 * parser. ToScript writes the same shape back and first passes its uplink version down to every
 * child. CheckAndThrow turns the first ServerException entry with a recognised status into a
 * propagated exception.
 */
using System.Threading;
using System.Linq;
using System.Collections.Generic;

namespace Weltador.Cloud.Scripting
{
   #region ServerCommandCollection

   public class ServerCommandCollection : ServerBase
   {
      private string mRunAs;
      private string mClientLocale;
      private List<ServerBase> mServerCalls;

      public List<ServerBase> ServerCalls
      {
         get { return mServerCalls; }
      }

      public string RunAs
      {
         get { return mRunAs; }
         set { mRunAs = value; }
      }

      public string ClientLocale
      {
         get { return mClientLocale; }
         set { mClientLocale = value; }
      }

      /// <summary>
      /// Searches linearly by Name and returns the first match, or null when no call has that name.
      /// </summary>
      public ServerBase this[string name]
      {
         get
         {
            foreach (ServerBase sb in mServerCalls)
            {
               if (sb.Name == name)
                  return sb;
            }
            return null;
         }
      }

      //Only to be called from FromScript
      public ServerCommandCollection(string name)
         : base(name)
      {
         // RunAs defaults to the fixed value ANNONYMOUS until FromScript or the setter replaces
         // it.
         mRunAs = "ANNONYMOUS";
         // The locale defaults to the current thread's UI culture name.
         mClientLocale = Thread.CurrentThread.CurrentUICulture.ToString();
         mServerCalls = new List<ServerBase>();
      }

      public ServerCommandCollection(string name, string locale)
         : base(name)
      {
         mRunAs = "ANNONYMOUS";
         mClientLocale = locale;
         mServerCalls = new List<ServerBase>();
      }

      public static ServerCommandCollection FromScript(ILex lex)
      {
         int token;
         // The placeholder name is overwritten by the name token read next.
         ServerCommandCollection scc = new ServerCommandCollection("TEMP");

         scc.ExpectToken(lex, Lex.SYM_NAME);
         scc.mName = lex.Value;
         scc.ExpectToken(lex, (int)'{');
         scc.ExpectToken(lex, Lex.NAME_RUNAS);

         // RunAs may arrive quoted or bare, matching the two forms ToScript writes depending on
         // the uplink version. A quoted value has its quotes stripped before URL decoding.
         if ((token = lex.GetNextToken()) == Lex.LIT_STRING)
         {
            scc.RunAs = ScriptUtils.UrlDecode(ScriptUtils.LitFromQuotedLit(lex.Value));
         }
         else
         {
            scc.RunAs = ScriptUtils.UrlDecode(lex.Value);
         }

         scc.ExpectToken(lex, Lex.NAME_CLIENTLOCALE);
         scc.ExpectToken(lex, Lex.LIT_STRING);
         // Strips the surrounding quotes the same way LitFromQuotedLit does.
         string locale=lex.Value.Substring(1, lex.Value.Length - 2);
         
         scc.ClientLocale = ScriptUtils.UrlDecode(locale);

         // Reads calls until the lexer returns token 0. A closing brace is skipped rather than
         // ending the loop, and any other unknown token aborts with a parse exception.
         while ((token = lex.GetNextToken()) != '\0')
         {
            switch (token)
            {
               case '}':
                  break;
               case Lex.NAME_EXCEPTION:
                  scc.AddServerCall(ServerException.FromScript(lex));
                  break;
               case Lex.NAME_SERVERBLOCK:
                  scc.AddServerCall(ServerBlock.FromScript(lex));
                  break;
               case Lex.NAME_SERVERACTIVITY:
                  scc.AddServerCall(ServerActivity.FromScript(lex));
                  break;
               case Lex.NAME_SERVERAUTHENTICATION:
                  scc.AddServerCall(ServerAuthentication.FromScript(lex));
                  break;
               case Lex.NAME_SERVERMETHOD:
                  scc.AddServerCall(ServerMethod.FromScript(lex));
                  break;
               case Lex.NAME_SERVERSELECT:
                  scc.AddServerCall(ServerSelect.FromScript(lex));
                  break;
               default:
                  throw new ScriptParseException("Error: in [transaction] Unexpected token near: " + lex.GetSnippet(30));
            }
         }

         return scc;
      }

      public override string ToScript(bool debugOutput)
      {
         // RunAs is quoted only from uplink version 4.4 on. Version 4.3 gives false, 4.4 and 5.0
         // give true, and the default -1.-1 gives false.
         bool quoted = mCustomerUplinkVersionMajor > 4 || (mCustomerUplinkVersionMajor == 4 && mCustomerUplinkVersionMinor >= 4);
         string script = "ServerTransaction " + mName + "\n";
         script += "{\n";
         script += "\tRunAs" + (quoted ? " \"" : " ") + ScriptUtils.UrlEncode(mRunAs) + (quoted ? "\"\n" : "\n");
         script += "\tClientLocale \"" + ScriptUtils.UrlEncode(mClientLocale) + "\"\n";
         foreach (ServerBase sb in mServerCalls)
         {
            // Each child gets this transaction's version string, for example "4.4", which its
            // setter splits and parses. The children therefore serialize for the same uplink
            // version.
            sb.CustomerUplinkVersion = this.CustomerUplinkVersion;
            script += sb.ToScript(debugOutput);
         }
         script += "}\n";

         return script;
      }

      public void AddServerCall(ServerBase call)
      {
         mServerCalls.Add(call);
      }

      public void CheckAndThrow()
      {
         // Only ServerException entries are examined. The first one whose status is listed throws,
         // so later entries are not reached, and a status not listed in the switch is passed over.
         foreach (ServerBase sb in mServerCalls)
         {
            if (sb is ServerException)
            {
               ServerException se = sb as ServerException;
               switch (se.Status)
               {
                  case ServerException.StatusType.Application:
                     {
                        throw new PropagatedApplicationException(se.UTCTimestamp, se.ExceptionIn, se.Message);
                     }
                  case ServerException.StatusType.System:
                  case ServerException.StatusType.General:
                  case ServerException.StatusType.Fatal:
                  case ServerException.StatusType.Error:
                     {
                        throw new PropagatedSystemException(se.UTCTimestamp, se.ExceptionIn, se.Message);
                     }
                  case ServerException.StatusType.Security:
                  case ServerException.StatusType.AuthenticationError:
                     {
                        throw new PropagatedSecurityException(se.UTCTimestamp, se.ExceptionIn, se.Message);
                     }
               }
            }
         }
      }
   }

   #endregion ServerCommandCollection
}
