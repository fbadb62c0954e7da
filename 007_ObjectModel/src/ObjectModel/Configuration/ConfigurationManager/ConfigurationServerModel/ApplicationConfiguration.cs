using System;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

namespace Weltador.Cloud.ObjectModel
{
   /// <summary>
   /// Base for configuration objects. Public properties marked with ConfigurationParameterAttribute
   /// get their attribute default on construction. They are cached in sorted order for lookup by
   /// name, and detail lists are reached through dot-separated paths.
   /// </summary>
   [Serializable]
   public class AppConfigurationBase
   {
      /// <summary>
      /// One entry per public instance property carrying ConfigurationParameterAttribute, paired
      /// with its first such attribute. Filled once by the constructor and sorted by the
      /// attribute's own ordering.
      /// </summary>
      private List<Pair<PropertyInfo, ConfigurationParameterAttribute>> reflectedPropertyCache;

      /// <summary>
      /// Gets the reflected property cache.
      /// </summary>
      /// <returns></returns>
      public List<Pair<PropertyInfo, ConfigurationParameterAttribute>> GetReflectedFieldCache()
      {
         // Returns the live list, not a copy, so changing it changes what GetPropertyInfo and
         // GetPropertyValue can find.
         return reflectedPropertyCache;
      }

      /// <summary>
      /// Last Modified
      /// </summary>
      public DateTime LastModified
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets a value indicating whether [mandatory two factor authentication].
      /// </summary>
      [XmlIgnore]
      public bool MandatoryTwoFactorAuthentication { get; set; }
      /// <summary>
      /// Constructor
      /// </summary>
      public AppConfigurationBase()
      {
         // The list must exist before CreateFieldCache adds to it. In C# the derived field
         // initializers run before this base constructor, so the defaults set here replace them.
         // Derived constructor bodies run afterwards and can still override. XmlSerializer also
         // goes through this constructor, so values absent from the XML keep their attribute
         // defaults.
         reflectedPropertyCache = new List<Pair<PropertyInfo, ConfigurationParameterAttribute>>(); 
         CreateFieldCache();
      }

      /// <summary>
      /// Orders cache entries by their attribute alone; the property itself plays no part in the
      /// order.
      /// </summary>
      private class AppConfigurationBaseComparer : IComparer<Pair<PropertyInfo, ConfigurationParameterAttribute>>
      {
         public int Compare(Pair<PropertyInfo, ConfigurationParameterAttribute> xOrg, Pair<PropertyInfo, ConfigurationParameterAttribute> yOrg)
         {
            ConfigurationParameterAttribute x = xOrg.Second;
            ConfigurationParameterAttribute y = yOrg.Second;
            return x.CompareTo(y);
         }
      }

      /// <summary>
      /// Deserializes the specified configuration.
      /// Needed for DataSlices, which use old deserializer. If we remove DataSlices and use 
      /// Session.Deserialize everywhere, we can remove this method.
      /// </summary>
      /// <param name="s">The s.</param>
      /// <returns></returns>
      public AppConfigurationBase Deserialize(string s)
      {
         // Uses the runtime type so derived properties are read. The result is a new instance, and
         // this instance is left unchanged.
         XmlSerializer xs = new XmlSerializer(this.GetType());
         StringReader sr = new StringReader(s);
         return (AppConfigurationBase)xs.Deserialize(sr);
      }

      private void CreateFieldCache()
      {
         // GetType() is the runtime type, so derived and inherited public properties are all
         // scanned.
         PropertyInfo[] allPropertyInfos = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
         foreach (PropertyInfo pi in allPropertyInfos)
         {
            // Inherited attributes count. When several are present only the first is used. A
            // property with none is neither defaulted nor cached, so the name lookups and
            // AddDetail cannot reach it.
            ConfigurationParameterAttribute[] atts = (ConfigurationParameterAttribute[])pi.GetCustomAttributes(typeof(ConfigurationParameterAttribute), true);
            if (atts.Length == 0) continue;
            ConfigurationParameterAttribute att = atts[0];
            // Initialize with default value
            pi.SetValue(this, att.DefaultValue, null);
            reflectedPropertyCache.Add(new Pair<PropertyInfo, ConfigurationParameterAttribute>(pi, att));
         }
         // Sorting makes the cache order independent of reflection order, which GetProperties does
         // not guarantee.
         reflectedPropertyCache.Sort(new AppConfigurationBaseComparer());
      }

      /// <summary>
      /// Returns the first item whose Name matches exactly (case-sensitive) and skips items that
      /// are not INamedConfiguration. It returns null when nothing matches or the match is not an
      /// AppConfigurationBase.
      /// </summary>
      private AppConfigurationBase GetItemInList(IList list, string name)
      {
         foreach (Object item in list)
         {
            INamedConfiguration cc = item as INamedConfiguration;
            if (cc == null) continue;
            if (cc.Name == name)
               return item as AppConfigurationBase;
         }
         return null;
      }

      /// <summary>
      /// Every element is expected to implement INamedConfiguration; names are compared
      /// case-sensitively.
      /// </summary>
      private bool DetailNameExists(IList list, string name)
      {
         foreach (object obj in list)
         {
            var item = obj as INamedConfiguration;
            if (item.Name == name)
            {
               return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Returns the prefix itself when it is free, otherwise the first free numbered form.
      /// Example: with "Name" and "Name1" taken, the result is "Name2".
      /// </summary>
      private string GetUniqueName(IList list, string namePrefix)
      {
         if (!DetailNameExists(list, namePrefix)) return namePrefix;
         int i = 1;
         while (DetailNameExists(list, namePrefix + i)) i++;
         return namePrefix + i;
      }

      /// <summary>
      /// Pushes the segments in reverse so Pop returns them in their original order. "A.B.C" pops
      /// "A", then "B", then "C". Empty segments are kept.
      /// </summary>
      private static Stack<string> StackDetailPath(string detailPath)
      {
         string[] split = detailPath.Split(new char[] { '.' });
         Stack<string> s = new Stack<string>();
         for (int i = split.Length - 1; i >= 0; i--)
            s.Push(split[i]);
         return s;
      }

      /// <summary>
      /// This method is using reflection.
      /// The Call to GetPropertyInfo(name) needs to be renewed for each call.
      /// Also, it is hard to find usages for the properties. For a big project it is 
      /// therefore suggested to use plain old getters and setters instead, since the code will 
      /// be increased only one line per property and make the code more readable and efficient.
      /// </summary>
      public PropertyInfo GetPropertyInfo(string name)
      {
         // Searches only cached (attributed) properties, so an unattributed public property gives
         // null. Matching is case-sensitive.
         foreach (var pair in reflectedPropertyCache)
         {
            PropertyInfo pi = pair.First;
            if (pi.Name == name)
               return pi;
         }
         return null;
      }

      /// <summary>
      /// This method is using reflection.
      /// The Call to GetPropertyInfo(name) needs to be renewed for each call.
      /// Also, it is hard to find usages for the properties. For a big project it is 
      /// therefore suggested to use plain old getters and setters instead, since the code will 
      /// be increased only one line per property and make the code more readable and efficient.
      /// </summary>
      public Object GetPropertyValue(string name)
      {
         // Null is returned both for an unknown name and for a property whose current value is
         // null.
         foreach (var pair in reflectedPropertyCache)
         {
            if (pair.First.Name == name)
               return pair.First.GetValue(this, null);
         }
         return null;
      }

      /// <summary>
      /// Serializes this instance.
      /// Needed for DataSlices, which use old serializer. If we remove DataSlices and use 
      /// Session.Serialize everywhere, we can remove this method.
      /// </summary>
      /// <returns></returns>
      public string Serialize()
      {
         // Writes the runtime type's serializable public properties.
         // MandatoryTwoFactorAuthentication is left out because of XmlIgnore.
         XmlSerializer xs = new XmlSerializer(this.GetType());
         StringWriter sw = new StringWriter();
         xs.Serialize(sw, this);
         sw.Close();
         return sw.ToString();
      }

      /// <summary>
      /// Adds a detail item.
      /// </summary>
      /// <param name="listName">Name of list.</param>
      /// <returns>Object representing the detail.</returns>
      public INamedConfiguration AddDetail(string listName)
      {
         PropertyInfo pi = GetPropertyInfo(listName);
         // Diagnostics only. Any exception here, including the one raised when pi is null, is
         // logged and swallowed so the null check below still runs.
         try
         {
            Log("(pi == null)", (pi == null).ToString());
            Log("pi.PropertyType", pi.PropertyType.FullName);
            Log("pi.PropertyType.BaseType", pi.PropertyType.BaseType.FullName);
            Log("pi.PropertyType.BaseType.GetGenericArguments().Length", pi.PropertyType.BaseType.GetGenericArguments().Length.ToString());
            Log("pi.PropertyType.BaseType.GetGenericArguments()[0]", pi.PropertyType.BaseType.GetGenericArguments()[0].FullName);
         }
         catch (Exception ex)
         {
            Log(ex.Message, ex.StackTrace);
         }
         if (pi == null)
            return null;
         // The property type must derive from a generic base whose first type argument is the
         // detail type, e.g. class Details : List<Detail>.
         Type listType = pi.PropertyType;
         // The type T has to be the only type argument of the open generic type List<T>, otherwise Exception is thrown.
         // T is the only argument for List<T> therefore [0]
         Type detailType = listType.BaseType.GetGenericArguments()[0];
         Object listObj = pi.GetValue(this, null);
         // A missing list is created and stored back on this object, so the new detail stays
         // attached.
         if (listObj == null)
         {
            listObj = Activator.CreateInstance(listType);
            pi.SetValue(this, listObj, null);
         }
         IList list = (IList)listObj;

         if (list != null)
         {
				// The detail type needs a public parameterless constructor. Its own constructor
				// applies parameter defaults, which may already set Name.
				var obj = Activator.CreateInstance(detailType);
				AppConfigurationBase detail = obj as AppConfigurationBase;
				var cfg = detail as INamedConfiguration;
				// A detail type that is not INamedConfiguration yields null and adds nothing.
				if (cfg == null)
					return null;
            // With no name preset the prefix is "Name". If "Name" is already taken the detail
            // becomes "Name1".
            cfg.Name = GetUniqueName(list, cfg.Name ?? "Name");
            list.Add(cfg);
            return detail as INamedConfiguration;
         }
         return null;
      }

      /// <summary>
      /// Logs the specified title.
      /// </summary>
      public void Log(string title, string detail)
      {
         // Output reaches only the registered Trace listeners.
         Trace.WriteLine("TRACE from Notify Me: " + title + " = " + detail);
      }

      /// <summary>
      /// Deletes the detail.
      /// </summary>
      /// <param name="detailPath">Path of detail.</param>
      /// <returns>True if detail existed.</returns>
      public bool DeleteDetail(string detailPath)
      {
         // The first path segment names a list property and the second names an item in it. Any
         // further segments are resolved recursively on that item. Example: "Lists.Item" removes
         // Item from Lists, and "Lists.Item.Sub.Child" recurses with "Sub.Child".
         if (string.IsNullOrEmpty(detailPath) || detailPath.IndexOf('.') < 0) // Need at least two path elements
            return false;
         Stack<string> path = StackDetailPath(detailPath);
         string tail = path.Pop();
         string head = path.Pop();
         PropertyInfo pi = GetPropertyInfo(tail);
         if (pi == null) return false;
         IList list = (IList)pi.GetValue(this, null);
         // A null list or an unknown item name gives false rather than an exception.
         AppConfigurationBase detail = list == null ? null : GetItemInList(list, head);
         if (detail == null) return false;
         if (path.Count == 0)
         {
            list.Remove(detail);
            return true;
         }

         // Remaining segments are rejoined with dots. A single leftover segment has no dot, so the
         // recursive call returns false.
         string newPath = String.Empty;
         foreach (string s in path)
            newPath += s + ".";
         return detail.DeleteDetail(newPath.TrimEnd(new char[] { '.' }));
      }

      /// <summary>
      /// Gets the detail.
      /// </summary>
      /// <param name="detailPath">Path of detail.</param>
      /// <returns>Detail, if detail did exist.</returns>
      public AppConfigurationBase GetDetail(string detailPath)
      {
         // Same path rules as DeleteDetail. Example: "Lists.Item" returns Item from Lists.
         if (string.IsNullOrEmpty(detailPath) || detailPath.IndexOf('.') < 0) // Need at least two path elements
            return null;
         Stack<string> path = StackDetailPath(detailPath);
         string tail = path.Pop();
         string head = path.Pop();
         PropertyInfo pi = GetPropertyInfo(tail);
         if (pi == null) return null;
         IList list = (IList)pi.GetValue(this, null);
         // A null list or an unknown item name gives null rather than an exception.
         AppConfigurationBase detail = list == null ? null : GetItemInList(list, head);
         if (detail == null) return null;
         if (path.Count == 0)
            return detail;

         string newPath = String.Empty;
         foreach (string s in path)
            newPath += s + ".";
         return detail.GetDetail(newPath.TrimEnd(new char[] { '.' }));
      }
   }
}
