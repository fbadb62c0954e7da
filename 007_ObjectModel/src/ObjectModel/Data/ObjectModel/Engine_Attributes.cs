using System;

namespace Weltador.Cloud.ObjectModel
{
   /// <summary>
   /// Marks the main configuration class.
   /// </summary>
   [AttributeUsage(AttributeTargets.Class)]
   public class MainConfigurationAttribute : Attribute
   {
   }

   /// <summary>
   /// Boolean column field. The text markers default to "TRUE" and "FALSE". Named arguments are
   /// applied after the constructor, so they override these defaults.
   /// </summary>
   [AttributeUsage(AttributeTargets.Property)]
   public class BooleanFieldAttribute : FieldAttribute
   {
      /// <summary>
      /// BooleanFields use this on the Client to interpret their values sent from the server
      /// </summary>
      public string BooleanTrue { get; set; }

      /// <summary>
      /// BooleanFields use this on the Client to interpret their values sent from the server
      /// </summary>
      public string BooleanFalse { get; set; }

      /// <summary>
      /// Unique attribute variable name.
      /// This must correspond to the Fnd Client design for each view
      /// </summary>
      public BooleanFieldAttribute(string columnName)
         : base(columnName)
      {
         BooleanTrue = "TRUE";
         BooleanFalse = "FALSE";
         // Fixes the data type after the base constructor has run.
         DataType = DataType.Boolean;
      }
   }

   /// <summary>
   /// Declares no AttributeUsage of its own, so the usage rules come from FieldAttribute.
   /// </summary>
   public class ChildResourceFieldAttribute : FieldAttribute
   {
      public ChildResourceFieldAttribute()
         : base()
      {
      }
   }
}
