/*
 * Base type for values bound into server calls. It also holds shared static helpers that classify
 * lexer type tokens and .NET values, convert quoted literal text into typed values and recognise
 * the one-byte empty-blob marker. ICloudScript is the one method each script element uses to write
 * itself back as text.
 */
using System;

namespace Weltador.Cloud.Scripting
{
   //For server to server communication
   interface ICloudScript
   {
      string ToScript(bool debugOutput);
   }

   public class StorageBase : ICloudScript
   {
      private const int EMPTY_BLOB_MARKER = 42;

      /// <summary>
      /// Returns a new one-element array, holding only the marker byte, on each call.
      /// </summary>
      public static byte[] EmptyBlob
      {
         get
         {
            return new byte[] { EMPTY_BLOB_MARKER };
         }
      }

      public StorageBase()
      {
      }

      public virtual string ToScript(bool debugOutput)
      {
         return "";
      }

      /// <summary>
      /// Returns true only for an array of exactly one byte equal to the marker, so any one-byte
      /// blob with that value counts as empty. Null gives false.
      /// </summary>
      internal static bool IsEmptyBlob(byte[] blob)
      {
         return (blob != null && blob.Length == 1) ? blob[0] == EMPTY_BLOB_MARKER : false;
      }

      public static StorageBase FromScript(ILex lex)
      {
         return new StorageBase();
      }

      #region pseudo-static methods

      internal static bool IsValidTypeToken(int token)
      {
         switch (token)
         {
            case Lex.TYPE_BLOB:
            case Lex.TYPE_DATE:
            case Lex.TYPE_NUMBER:
            case Lex.TYPE_STRING:
            case Lex.REFERENCE:
               return true;
            default:
               return false;
         }
      }

      internal static bool IsValidStorageType(object obj)
      {
         if(obj is int || obj is double || obj is DateTime || obj is string || obj is byte[])
            return true;
         else
            return false;
      }

      /// <summary>
      /// Strips the quotes and parses by type. BLOB decodes Base64, and NUMBER always yields a
      /// double, with empty text giving NaN. STRING URL-decodes unless empty. DATE parses
      /// invariantly, with empty text giving DateTime.MinValue. Any other token, including
      /// REFERENCE, gives null.
      /// </summary>
      internal static object ToTokenType(int type, string quotedValue)
      {
         object result = null;

         switch(type)
         {
            case Lex.TYPE_BLOB:
               result = ScriptUtils.ByteArrayFromBase64(ScriptUtils.LitFromQuotedLit(quotedValue));
               break;
            case Lex.TYPE_NUMBER:
               result = ScriptUtils.DoubleFromQuotedLiteral(quotedValue);
               break;
            case Lex.TYPE_STRING:
               string str = ScriptUtils.LitFromQuotedLit(quotedValue);
               result = (String.IsNullOrEmpty(str)) ? str : ScriptUtils.UrlDecode(str);
               break;
            case Lex.TYPE_DATE:
               result = ScriptUtils.DateTimeFromQuotedLit(quotedValue);
               break;
         }
         return result;
      }

      /// <summary>
      /// With null, a non-negative typeToken yields TYPE_STRING and a negative one is returned
      /// unchanged. Int, float and double all map to TYPE_NUMBER.
      /// </summary>
      internal static int GetTypeToken(object o, int typeToken = 0)
      {
         if (o == null)
         {
            return (typeToken >= 0) ? Lex.TYPE_STRING : typeToken;
         }
         Type t = o.GetType();
         if (t == typeof(double) || t == typeof(int) || t == typeof(float))
            return Lex.TYPE_NUMBER;
         else if (t == typeof(string))
            return Lex.TYPE_STRING;
         else if (t == typeof(DateTime))
            return Lex.TYPE_DATE;
         else if (t == typeof(byte[]))
            return Lex.TYPE_BLOB;
         else
            throw new ArgumentException("Unsupported C# storage type.");
      }
      #endregion
   }
}
