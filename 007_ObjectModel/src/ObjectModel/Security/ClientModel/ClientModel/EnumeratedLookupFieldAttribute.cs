using System;

namespace Weltador.Cloud.ObjectModel
{
   /// <summary>
   /// Field whose values are looked up in an enumeration view through a key column and a value column.
   /// </summary>
   [AttributeUsage(AttributeTargets.Property)]
   public class EnumerationLookupFieldAttribute : FieldAttribute
   {
      /// <summary>
      /// Set only in the constructor; there are no setters.
      /// </summary>
      private string mLookupViewName;
      private string mLookupKeyColumnName;
      private string mLookupValueColumnName;
      /// <summary>
      /// Lookup view name
      /// </summary>
      public string LookupViewName { get { return mLookupViewName; } }
      /// <summary>
      /// Lookup key column name
      /// </summary>
      public string LookupKeyColumnName { get { return mLookupKeyColumnName; } }
      /// <summary>
      /// Lookup value column name
      /// </summary>
      public string LookupValueColumnName { get { return mLookupValueColumnName; } }
      public EnumerationLookupFieldAttribute(string columnName, string lookupViewName, string keyColumnName, string valueColumnName) :
         base(columnName)
      {
         mLookupViewName = lookupViewName;
         mLookupKeyColumnName = keyColumnName;
         mLookupValueColumnName = valueColumnName;

         // Set after the base constructor, replacing whatever data type it assigned.
         DataType = DataType.EnumerationLookup;
      }

   }
}
