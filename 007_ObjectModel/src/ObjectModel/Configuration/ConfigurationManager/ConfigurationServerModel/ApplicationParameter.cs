using System;
using System.Xml.Serialization;

namespace Weltador.Cloud.ObjectModel
{
   /// <summary>
   /// Locale parameter that is used by an AppConfigurationManager to display a single parameter on a parameter list.
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
   public class AppParameterAttribute : Attribute
   {
      /// <summary>
      /// Parameter name
      /// </summary>
      public string Name
      {
         // AllowMultiple lets one class declare several parameters, one attribute each.
         get;
         set;
      }

      /// <summary>
      /// Parameter description
      /// </summary>
      public string Description
      {
         get;
         set;
      }

      /// <summary>
      /// Parameter domain name
      /// </summary>
      public string Domain
      {
         get;
         set;
      }

      /// <summary>
      /// Parameter domain description
      /// </summary>
      public string DomainDescription
      {
         get;
         set;
      }
      /// <summary>
      /// Default value of a parameter.
      /// </summary>
      public string DefaultValue
      {
         // Kept as text whatever ValueType says; converting it is up to the consumer.
         get;
         set;
      }
      /// <summary>
      /// Value type of a parameter.
      /// </summary>
      public ParamValueType ValueType
      {
         get;
         set;
      }

      /// <summary>
      /// Category of a parameter.
      /// </summary>
      /// <value>The category.</value>
      public string Category
      {
         get;
         set;
      }
   }
}
