using Weltador.Cloud.ObjectModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Web;
using System.Web.UI.HtmlControls;

namespace Weltador.Cloud.AdminDb
{
   /// <summary>
   /// Provides access to log categories.
   /// </summary>
   public class SystemLogUtil
   {
      /// <summary>
      /// Returns a dictionary of category values and their descriptions.
      /// </summary>
      /// <returns></returns>
      public static IDictionary<string, string> GetCategoryList()
      {
         var dict = new Dictionary<string, string>();
         // Enum member names are never empty, so this key cannot collide with a name added below.
         dict.Add("", ""); // this will provide the empty entry when binding data to drop-down list

         // Enum.GetValues yields one entry per named member, so two names sharing one value give
         // the same name twice and Add throws ArgumentException.
         foreach (LogCategory c in Enum.GetValues(typeof(LogCategory)))
         {
            string name = Enum.GetName(typeof(LogCategory), c);
            // Keys are member names and values are the display text, e.g. a member with
            // [Description("Login")] maps to "Login".
            dict.Add(name, ToStringEnums(c));
         }
         return dict;
      }

      /// <summary>
      /// Returns a dictionary of source values and their descriptions.
      /// </summary>
      /// <returns></returns>
      public static IDictionary<string, string> GetSourceList()
      {
         var dict = new Dictionary<string, string>();
         dict.Add("", "");

         foreach (LogSource s in Enum.GetValues(typeof(LogSource)))
         {
            string name = Enum.GetName(typeof(LogSource), s);
            dict.Add(name, ToStringEnums(s));
         }
         return dict;
      }

      /// <summary>
      /// Returns the description attribute value of a given enum value or the enum value name itself when no description attribute can be found
      /// </summary>
      /// <param name="en"></param>
      /// <returns></returns>
      public static string ToStringEnums(Enum en)
      {
         // A value with no single named member renders as a number or a comma list, finds no
         // member, and falls through to ToString.
         MemberInfo[] memInfo = en.GetType().GetMember(en.ToString());
         if (memInfo != null && memInfo.Length > 0)
         {
            object[] attribs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attribs != null && attribs.Length > 0)
            {
               return ((DescriptionAttribute)attribs[0]).Description;
            }
         }
         return en.ToString();
      }

      /// <summary>
      /// Returns parsed value of type T
      /// </summary>
      /// <param name="value"></param>
      /// <param name="defaultValue"></param>
      /// <returns></returns>
      public static T ParseEnum<T>(string value, T defaultValue)
          where T : struct
      {
         try
         {
            T result;
            // Matching ignores case and also accepts numeric text. Null or unmatched text gives
            // the default.
            if (!Enum.TryParse<T>(value, true, out result))
               return defaultValue;
            return result;
         }
         catch (Exception)
         {
            // Reached when T is a struct but not an enum, since TryParse throws ArgumentException
            // then.
            return defaultValue;
         }
      }
   }
}
