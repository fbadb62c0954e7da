/*
 * Static helpers that turn the script format's quoted literals, Base64 text and URL-encoded text
 * into .NET values and back. The Storage and ServerCalls classes call them while parsing and
 * writing scripts. An empty literal maps to a sentinel: Int32.MinValue, DateTime.MinValue or NaN.
 */
using System;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;
using System.Web;

namespace Weltador.Cloud.Scripting
{
   public static class ScriptUtils
   {
      #region Type Conversion Utilities
      /// <summary>
      /// Drops the first and last character, so "abc" in quotes gives abc. The input must be at
      /// least two characters long, otherwise Substring throws.
      /// </summary>
      public static string LitFromQuotedLit(string ql)
      {
         return ql.Substring(1, ql.Length - 2);
      }

      public static int IntFromQuotedLit(string ql)
      {
         string l = ScriptUtils.LitFromQuotedLit(ql);
         if (l != "")
            return int.Parse(l, CultureInfo.InvariantCulture);
         else
            return Int32.MinValue;
      }

      public static DateTime DateTimeFromQuotedLit(string ql)
      {
         string l = ScriptUtils.LitFromQuotedLit(ql);
         if (l != "")
            return DateTime.Parse(l, CultureInfo.InvariantCulture);
         else
            return DateTime.MinValue;
      }

      public static double DoubleFromQuotedLiteral(string ql)
      {
         string l = LitFromQuotedLit(ql);
         if (l != "")
            return double.Parse(l, CultureInfo.InvariantCulture);
         else
            return double.NaN;
      }

      /// <summary>
      /// Adds back missing Base64 padding. A length of 6 leaves remainder 2 and gets "==", and a
      /// length of 7 gets "=". Remainder 1 is left as is and fails in the decoder.
      /// </summary>
      public static byte[] ByteArrayFromBase64(string base64Text)
      {
         int x = base64Text.Length % 4;
         if (x == 2)
            base64Text += "==";
         else if (x == 3)
            base64Text += "=";
         return Convert.FromBase64CharArray(base64Text.ToCharArray(), 0, base64Text.Length);
      }

      public static string Base64FromByteArray(byte[] binaryData)
      {
         return Convert.ToBase64String(binaryData, Base64FormattingOptions.None);
      }

      public static string ToBase64String(string text)
      {
         return ScriptUtils.Base64FromByteArray(Encoding.UTF8.GetBytes(text));
      }

      public static string FromBase64String(string base64Text)
      {
         return Encoding.UTF8.GetString(ScriptUtils.ByteArrayFromBase64(base64Text));
      }
      #endregion

      #region UrlEncoding

      public static string UrlEncode(string text)
      {
         return HttpUtility.UrlEncode(text);
      }

      public static string UrlDecode(string text)
      {
         return HttpUtility.UrlDecode(text);
      }
      #endregion      
   }
}
