/*
 * Adds a name to a typed literal so it can be bound by name. The constructors reuse the base type
 * inference or parsing. ToScript writes the type keyword, the name and the quoted value, the same
 * sequence ServerStorage.FromScript reads back.
 */
using System.Text;

namespace Weltador.Cloud.Scripting
{
   //For server to server communication
   public class StorageNamedLiteral : StorageLiteral
   {
      private string mName;

      #region Public Accessors
      public string Name
      {
         get { return mName; }
         set { mName = value; }
      }
      #endregion

      public StorageNamedLiteral(string name, object value)
         : base(value)
      {
         mName = name;
      }

      public StorageNamedLiteral(int typeToken, string name, string quotedValue)
         : base(typeToken, quotedValue)
      {
         mName = name;
      }

      public override string ToScript(bool debugOutput)
      {
         string type = Lex.TokenToLexeme(this.mTypeToken);
         string val = TypeConverter.Convert(mValue, debugOutput);
         StringBuilder sb = new StringBuilder(type);
         sb.Append(' ');
         sb.Append(mName);
         sb.Append(" \"");
         sb.Append(val);
         sb.Append('"');
         return sb.ToString();
      }
   }
}
