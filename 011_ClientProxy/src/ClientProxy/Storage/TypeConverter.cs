/*
 * Maps between data-layer column and attribute types, .NET types and the script's type keywords,
 * and converts values between them. GetClientType and GetTypeLexeme translate types, and the
 * Convert overloads translate values. NaN, Int32.MinValue, Int64.MinValue and DateTime.MinValue
 * serve as no-value sentinels in both directions, so an empty script literal and a null value
 * agree. Convert(object, bool) is the writer used by the storage ToScript methods, and
 * Convert(object, Type) turns values into a requested .NET type.
 */
using System;
using System.Globalization;
using Weltador.Fnd.Data;
using Weltador.Fnd.AccessProvider.PLSQL;
using System.Collections.Generic;

namespace Weltador.Cloud.Scripting
{
   public class TypeConverter
   {
      #region Converters that return a static type

      /// <summary>
      /// Object-date and timestamp columns both map to DateTime, and any other column type throws
      /// ScriptParseException.
      /// </summary>
      public static Type GetClientType(FndDataColumn col)
      {
         if (col.Type == FndAttributeType.AlphaColumnType)
            return typeof(string);
         else if (col.Type == FndAttributeType.NumberColumnType)
            return typeof(double);
         else if (col.Type == FndAttributeType.ObjectDateColumnType)
            return typeof(DateTime);
         else if (col.Type == FndAttributeType.TimeStampColumnType)
            return typeof(DateTime);
         else if (col.Type == FndAttributeType.BinaryColumnType)
            return typeof(byte[]);
         else
            throw new ScriptParseException("[TypeConverter] Unsupported type FndAttributeType: " + col.Type);
      }

      /// <summary>
      /// Expects the keyword exactly as written, case-sensitive. An unknown keyword throws
      /// ArgumentException.
      /// </summary>
      public static Type GetClientType(string lexemeType)
      {
         if (lexemeType == "VARCHAR2")
            return typeof(string);
         else if (lexemeType == "NUMBER")
            return typeof(double);
         else if (lexemeType == "DATE")
            return typeof(DateTime);
         else if (lexemeType == "BLOB")
            return typeof(byte[]);
         else if (lexemeType == "Results")
            return typeof(ServerResultSet);
         else
            throw new ArgumentException("Unsupported server storage type.");
      }

      /// <summary>
      /// Timestamp columns are declared as DATE too, so timestamps and dates produce the same
      /// keyword.
      /// </summary>
      public static string GetTypeLexeme(FndDataColumn col)
      {
         if (col.Type == FndAttributeType.AlphaColumnType)
            return "VARCHAR2";
         else if (col.Type == FndAttributeType.NumberColumnType)
            return "NUMBER";
         else if (col.Type == FndAttributeType.ObjectDateColumnType)
            return "DATE";
         else if (col.Type == FndAttributeType.TimeStampColumnType)
            return "DATE";
         else if (col.Type == FndAttributeType.BinaryColumnType)
            return "BLOB";
         else
            throw new ScriptParseException("[TypeConverter] Unsupported type FndAttributeType: " + col.Type);
      }

      /// <summary>
      /// Int and float share NUMBER with double, and GetClientType maps NUMBER back to double, so
      /// the exact numeric type is not kept.
      /// </summary>
      public static string GetTypeLexeme(Type type)
      {
         if (type == typeof(double) || type == typeof(int) || type == typeof(float))
            return "NUMBER";
         else if (type == typeof(string))
            return "VARCHAR2";
         else if (type == typeof(DateTime))
            return "DATE";
         else if (type == typeof(byte[]))
            return "BLOB";
         else if (type == typeof(ServerResultSet))
            return "Results";
         else
            throw new ArgumentException("Unsupported C# storage type.");
      }

      #endregion

      #region Converters where the type is determined at runtime

      /// <summary>
      /// Passes NaN and DateTime.MinValue to the numeric and date getters, the same no-value
      /// sentinels used elsewhere here. An attribute type not listed throws ScriptParseException.
      /// </summary>
      public static object Convert(FndAttribute fndAttr)
      {
         if (fndAttr is FndNumberAttribute)
         {
            return (fndAttr as FndNumberAttribute).GetValue(double.NaN);
         }
         else if (fndAttr is FndTextAttribute)
         {
            return (fndAttr as FndTextAttribute).GetValue();
         }
         else if (fndAttr is FndDateAttribute)
         {
            return (fndAttr as FndDateAttribute).GetValue(DateTime.MinValue);
         }
         else if (fndAttr is FndTimeStampAttribute)
         {
            return (fndAttr as FndTimeStampAttribute).GetValue(DateTime.MinValue);
         }
         else if (fndAttr is FndBinaryAttribute)
         {
            return (fndAttr as FndBinaryAttribute).GetValue();
         }
         else
            throw new ScriptParseException("[TypeConverter] Unsupported type " + fndAttr.GetType());
      }

      public static object Convert(object value, Type toType)
      {
         // A null input becomes the sentinel of the target type, and other targets, including
         // int?, get null.
         if (value == null)
         {
            if (toType == typeof(double))
               return double.NaN;
            else if (toType == typeof(int))
               return int.MinValue;
            else if (toType == typeof(long))
               return long.MinValue;
            else if (toType == typeof(DateTime))
               return DateTime.MinValue;
            return null;
         }
         // An exact type match returns the value unchanged. Otherwise the value is converted
         // through its string form.
         if (value.GetType() == toType)
            return value;
         object result = null;
         string str = value.ToString();

         if(toType == typeof(int) && str != null)
         {
            // Both "NaN" and empty text map to int.MinValue, while "42" parses to 42.
            if (str == "NaN" || str.Length == 0)
                return int.MinValue;
            else
                result = int.Parse(str, CultureInfo.InvariantCulture);
         }
         else if (toType == typeof(Nullable<int>) && str != null)
         {
            // For int?, only "NaN" maps to null, and any other text must parse as an integer.
            if (str == "NaN")
                return null;
            else
               result = int.Parse(str, CultureInfo.InvariantCulture);
         }
         else if(toType == typeof(long) && str != null)
         {
            if (str == "NaN" || str.Length == 0)
                return Int64.MinValue;
            else
                result = long.Parse(str, CultureInfo.InvariantCulture);
         }
         else if (toType == typeof(Nullable<long>) && str != null)
         {
            if (str == "NaN")
                return null;
            else
               result = long.Parse(str, CultureInfo.InvariantCulture);
         }
         else if(toType == typeof(double) && str != null)
         {
            // No NaN case is needed here, because double.Parse with the invariant culture accepts
            // "NaN".
            result = double.Parse(str, CultureInfo.InvariantCulture);
         }
         else if(toType == typeof(DateTime) && str != null)
         {
            result = (str.Length == 0) ? DateTime.MinValue : DateTime.Parse(str, CultureInfo.InvariantCulture);
         }
         else if(toType == typeof(byte[]) && str != null)
         {
            // Goes through ByteArrayFromBase64, so unpadded Base64 text is accepted.
            result = ScriptUtils.ByteArrayFromBase64(str);
         }
         else if(toType == typeof(List<String>))
         {
            var list = new List<String>();
            // Expects value to be an object[]. Items that are not strings are added as null.
            foreach (var item in (value as object[]))
            {
               list.Add(item as string);
            }
            result = list;
         }
         // A target type not handled above, such as string from an int, yields null.
         return result;
      }

      public static object Convert(FndBindVariable bv)
      {
         // Delegates to whichever Convert overload matches the static type of bv.Value.
         return Convert(bv.Value);
      }

      public static string Convert(object value, bool debugOutput)
      {
         // Returns null for null, which the literal writers append as nothing.
         if(value == null)
            return null;
         Type toType = value.GetType();

         if (toType == typeof(DateTime))
         {
            DateTime dt = (DateTime) value;
            // DateTime.MinValue becomes empty text, which DateTimeFromQuotedLit turns back into
            // DateTime.MinValue. Int.MinValue is handled the same way below.
            if(dt == DateTime.MinValue)
               return "";
            return dt.ToString(CultureInfo.InvariantCulture);
         }
         else if (toType == typeof(double))
         {
            // NaN is written as "NaN", which DoubleFromQuotedLiteral parses back to NaN.
            return ((double) value).ToString(CultureInfo.InvariantCulture);
         }
         else if (toType == typeof(int))
         {
            int v = (int) value;
            return (v == int.MinValue) ? "" : v.ToString(CultureInfo.InvariantCulture);
         }
         else if (toType == typeof(long))
         {
            long v = (long) value;
            return (v == long.MinValue) ? "" : v.ToString(CultureInfo.InvariantCulture);
         }
         else if(toType == typeof(byte[]))
         {
            // Debug output shows only the byte count, for example "binary data [3 bytes]", so it
            // does not round-trip.
            return (debugOutput) ? string.Format("binary data [{0} bytes]", (value as byte[]).Length)
                                 : ScriptUtils.Base64FromByteArray((value as byte[]));
         }
         else if(toType == typeof(string))
         {
            // Strings are URL-encoded, matching the decode in ToTokenType, while debug output
            // leaves them readable.
            return (debugOutput) ? (value as string) : ScriptUtils.UrlEncode(value as string);
         }
         return value.ToString();
      }

      public static bool IsUrlEncodedType(Type type)
      {
          // Only strings are URL-encoded by Convert, so only they need decoding on the way back.
          return type == typeof(string);
      }

      public static string Convert(object value)
      {
         return Convert(value, false);
      }
      #endregion
   }
}
