/*
 * A typed value bound into a server call, written as a type keyword followed by a quoted value. It
 * is built either from a .NET value, whose type token is inferred, or from a parsed type token and
 * quoted text. Both paths turn the empty-blob marker or an empty blob literal into a null value,
 * which ToScript writes as empty quotes.
 */
using System;
using System.Text;

namespace Weltador.Cloud.Scripting
{
   //For server to server communication
   public class StorageLiteral : StorageBase
   {
      protected int mTypeToken;
      protected object mValue;

      public StorageLiteral(object value)
      {
         mTypeToken = GetTypeToken(value);
         //The empty blob is only used within SP calls and the object is assumed to be byte[]
         if(mTypeToken == Lex.TYPE_BLOB && IsEmptyBlob((byte[]) value))
            mValue = null;
         else
            mValue = value;
      }

      public StorageLiteral(int type, string quotedValue)
      {
         mTypeToken = type;
         //The empty blob is only used within SP calls
         if(mTypeToken == Lex.TYPE_BLOB)
         {
            if (String.IsNullOrEmpty(ScriptUtils.LitFromQuotedLit(quotedValue)))
            {
               mValue = null;
               return;
            }
         }         
         // Uses ToTokenType, so a parsed NUMBER is always a double even if it was written from an
         // int.
         mValue = ToTokenType(TypeToken, quotedValue);
      }

      #region Public accessors

      public int TypeToken
      {
         get { return mTypeToken; }
         set { mTypeToken = value; }
      }

      public object Value
      {
         get { return mValue; }
         set { mValue = value; }
      }
      #endregion

      public override string ToScript(bool debugOutput)
      {
         string type = Lex.TokenToLexeme(this.mTypeToken);
         // A null value converts to null, which StringBuilder appends as nothing, giving an empty
         // quoted value.
         string val = TypeConverter.Convert(mValue, debugOutput);
         
         StringBuilder sb = new StringBuilder(type);
         sb.Append(" \"");
         sb.Append(val);
         sb.Append('"');
         return sb.ToString();
      }

      public void TypeCheck()
      {
         // Throws when the value's runtime type does not match the stored token, for example
         // TYPE_NUMBER holding a string. Named literals report their name in the message.
         if (mTypeToken != GetTypeToken(mValue, mTypeToken))
         {
            if (this is StorageNamedLiteral)
            {
               StorageNamedLiteral namedLiteral = this as StorageNamedLiteral;
               throw new System.FormatException(string.Format("Literal '{0}' has invalid format. Literal value: '{1}'.", namedLiteral.Name, (mValue!=null)?mValue.ToString():"(null)"));
            }
            else
            {
               throw new System.FormatException(string.Format("Literal has invalid format. Literal value: '{0}'.", (mValue!=null)?mValue.ToString():"(null)"));
            }
         }
      }
   }
}
