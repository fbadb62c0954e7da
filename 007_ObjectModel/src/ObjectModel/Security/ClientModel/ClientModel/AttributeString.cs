/*
 * Keeps name/value pairs in one flat string, each added as name, FieldSeperator, value,
 * RecordSeperator. Typed AddAttribute and SetValue overloads turn values into text with ToString,
 * and typed GetValue overloads parse the text back, reporting a missing or unparsable value
 * through a sentinel. Lookups go through FindAttribute, which scans the whole string on each call.
 */
using System;
using System.Text;

namespace Weltador.Cloud.ObjectModel
{
   /// <summary>
   /// Builds and parses attribute strings made of name/value pairs.
   /// Each pair has the format: Name Field Seperator Value Record Seperator
   /// </summary>
   public class AttributeString
   {
      public const char RecordSeperator = '\u001E';
      public const char FieldSeperator = '\u001F';

      private string mAttr;

      public AttributeString()
      {
         mAttr = "";
      }
      public AttributeString(string attr)
      {
         mAttr = attr;
      }

      /// <summary>
      /// No check for an existing name is made, so adding a name twice keeps both pairs and lookups
      /// find the first. A name or value containing either separator would shift later parsing.
      /// </summary>
      public void AddAttribute(string name, string value)
      {
         value = ToCheckedString(value);
         mAttr = mAttr + name + FieldSeperator + value + RecordSeperator;
      }

      public void AddAttribute(string name, object value)
      {
         AddAttribute(name, ToCheckedString(value));
      }

      public void AddAttribute(string name, double value)
      {
         AddAttribute(name, ToCheckedString(value));
      }

      public void AddAttribute(string name, Int32 value)
      {
         AddAttribute(name, ToCheckedString(value));
      }

      public void AddAttribute(string name, DateTime value)
      {
         string v = ToCheckedString(value);
         AddAttribute(name, v);
      }

      public void GetValue(string name, out string value)
      {
         int pos = FindAttribute(name);
         if (pos < 0)
         {
            value = null;
            return;
         }
         // The extra 1 skips the field separator. For "B" in A FS 1 RS B FS 22 RS, FindAttribute
         // returns 4, pos becomes 6, the record separator is at 8 and the value is "22".
         pos = pos + name.Length + 1;
         int end = mAttr.IndexOf(RecordSeperator, pos);
         value = (end < 0) ? null : mAttr.Substring(pos, end - pos);
      }

      public void GetValue(string name, out DateTime value)
      {
         string str;
         GetValue(name, out str);
         if (String.IsNullOrEmpty(str))
         {
            value = DateTime.MinValue;
         }
         else
         {
            if (DateTime.TryParse(str, out value) == false)
               value = DateTime.MinValue;
         }
      }

      public void GetValue(string name, out double value)
      {
         string str;
         GetValue(name, out str);
         // Missing and empty values end as NaN because TryParse also fails on them; the Int32
         // overload does the same with Int32.MinValue.
         if (String.IsNullOrEmpty(str))
         {
            value = Double.NaN;
         }
         if (Double.TryParse(str, out value) == false)
            value = Double.NaN;
      }

      public void GetValue(string name, out Int32 value)
      {
         string str;
         GetValue(name, out str);
         if (String.IsNullOrEmpty(str))
         {
            value = Int32.MinValue;
         }
         if (Int32.TryParse(str, out value) == false)
            value = Int32.MinValue;
      }

      public void SetValue(string name, string value)
      {
         int pos = FindAttribute(name);
         if (pos < 0)
         {
            AddAttribute(name, value);
            return;
         }
         pos = pos + name.Length + 1;
         int end = mAttr.IndexOf(RecordSeperator, pos);

         // The new value is spliced between the prefix up to pos and the remainder starting at the
         // old record separator, so other pairs keep their place.
         StringBuilder sb = new StringBuilder(mAttr.Length);
         sb.Append(mAttr.Substring(0, pos));
         sb.Append(value);
         sb.Append(mAttr.Substring(end));
         mAttr = sb.ToString();
      }

      public void SetValue(string name, DateTime value)
      {
         SetValue(name, value.ToString());
      }

      public void SetValue(string name, double value)
      {
         SetValue(name, ToCheckedString(value));
      }

      public void SetValue(string name, Int32 value)
      {
         SetValue(name, ToCheckedString(value));
      }

      private int FindAttribute(string name)
      {
         string key = name + FieldSeperator;
         // A match counts only at the start or right after a record separator, so "B" does not
         // match inside "AB"; the comparison is ordinal and case-sensitive.
         if (mAttr.StartsWith(key, StringComparison.Ordinal))
            return 0;
         int pos = mAttr.IndexOf(RecordSeperator + key, StringComparison.Ordinal);
         return (pos < 0) ? -1 : pos + 1;
      }

      private string ToCheckedString(object obj)
      {
         if (obj == null)
         {
            return "";
         }
         else
         {
            return obj.ToString();
         }
      }

      public override string ToString()
      {
         return mAttr;
      }
   }
}
