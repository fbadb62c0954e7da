/*
 * Wraps a single storage item so it can sit in a call's bind list and be parsed from or written to
 * the script format. The item is a literal, a named literal or a reference. FromScript is handed
 * the token its caller already read and uses it to decide which storage class to build. ToScript
 * defers to that storage.
 */
using System.Globalization;

namespace Weltador.Cloud.Scripting
{
   public class ServerStorage : ServerBase
   {
      private StorageBase mStorage;

      public StorageBase Storage
      {
         get { return mStorage; }
         set { mStorage = value;}
      }

      public ServerStorage()
      {
      }

      /// <summary>
      /// Storage subclasses are kept as given, and raw int, double, DateTime, string or byte[]
      /// values are wrapped in a StorageLiteral. A plain StorageReference, a StorageBase or any
      /// other type leaves Storage null, and ToScript then writes an empty string.
      /// </summary>
      public ServerStorage(object obj)
      {
         if (obj is StorageNamedLiteral)
         {
            mStorage = obj as StorageNamedLiteral;
         }
         else if (obj is StorageParameterReference)
         {
            mStorage = obj as StorageParameterReference;
         }
         else if (obj is StorageResultSetReference)
         {
            mStorage = obj as StorageResultSetReference;
         }
         else if (obj is StorageLiteral)
         {
            mStorage = obj as StorageLiteral;
         }
         else if (StorageBase.IsValidStorageType(obj))
         {
            StorageLiteral sl = new StorageLiteral(obj);
            mStorage = sl;
         }
      }

      public static ServerStorage FromScript(ILex lex, int token1)
      {
         ServerStorage ss = new ServerStorage();

         // After the reference token, name '.' name name builds a parameter reference, and name
         // '[' row ',' col ']' name builds a result-set reference. In both cases the last name
         // read becomes Name and the first becomes Target, so the output of their ToScript parses
         // back.
         if (token1 == Lex.REFERENCE)
         {
            ss.ExpectToken(lex, Lex.SYM_NAME);
            string sRef = lex.Value;

            int token2 = lex.GetNextToken();
            if (token2 == '.')
            {
               ss.ExpectToken(lex, Lex.SYM_NAME);
               string target = lex.Value;
               ss.ExpectToken(lex, Lex.SYM_NAME);
               StorageParameterReference spRef = new StorageParameterReference(lex.Value, sRef, target);
               ss.Storage = spRef;
            }
            else if (token2 == '[')
            {
               ss.ExpectToken(lex, Lex.LIT_NUMBER);
               int row = int.Parse(lex.Value, CultureInfo.InvariantCulture);
               ss.ExpectToken(lex, ',');
               ss.ExpectToken(lex, Lex.LIT_NUMBER);
               int col = int.Parse(lex.Value, CultureInfo.InvariantCulture);
               ss.ExpectToken(lex, ']');
               ss.ExpectToken(lex, Lex.SYM_NAME);
               StorageResultSetReference rsRef = new StorageResultSetReference(lex.Value, sRef, row, col);
               ss.Storage = rsRef;
            }
            else
               throw new ScriptParseException("Unexpect token after target name in back reference near: " + lex.GetSnippet(30));
         } //if token1 == Lex.REFERENCE
         else if (StorageBase.IsValidTypeToken(token1))
         {
            int token2 = lex.GetNextToken();
            // A type token followed by a name and a quoted value gives a named literal. A type
            // token followed directly by a quoted value gives an unnamed literal.
            if (token2 == Lex.SYM_NAME)
            {
               string name = lex.Value;
               if (lex.GetNextToken() != Lex.LIT_STRING)
                  throw new ScriptParseException("Unable to parse value for named storage location near: " + lex.GetSnippet(30));
               string value = lex.Value;

               StorageNamedLiteral sl = new StorageNamedLiteral(token1, name, value);
               ss.Storage = sl;
            }
            else if (token2 == Lex.LIT_STRING)
            {
               string value = lex.Value;
               StorageLiteral sl = new StorageLiteral(token1, value);
               ss.Storage = sl;
            }
            else
               throw new ScriptParseException("Unable to parse storage variable near: " + lex.GetSnippet(30));
         }
         else
            throw new ScriptParseException("Unable to parse storage variable near: " + lex.GetSnippet(30));

         return ss;
      }

      public override string ToScript(bool debugOutput)
      {
         if (mStorage != null)
            return mStorage.ToScript(debugOutput);
         else
            return "";
      }
   }
}
