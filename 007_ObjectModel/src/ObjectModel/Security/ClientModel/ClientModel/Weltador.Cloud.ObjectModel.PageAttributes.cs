using System;
using System.Xml.Serialization;
using System.Reflection;
using Weltador.Fnd.Data;

namespace Weltador.Cloud.ObjectModel
{
   /// <summary>
   /// Defines a method of invoking a PLSQL package. An invocation is associated with handler, meaning
   /// that the semantics and logic of the invocation belongs to the handler. The attribute
   /// associates an handler with a name, so that the caller could refer to the invocation.
   /// Used to invoke server API on database server through WELTADOR Apps Engine 
   /// </summary>
   [AttributeUsage(AttributeTargets.Class)]
   public class PlsqlBlockAttribute : Attribute
   {
      /// <summary>
      /// Handler and method are fixed. Statement stays settable so a named argument can supply or
      /// replace the text.
      /// </summary>
      private readonly string mHandlerName;
      private readonly string mMethodName;
      private string mStatement;

      /// <summary>
      /// Unique Name for identifying each query and handlers 
      /// </summary>
      public string HandlerName { get { return mHandlerName; } }
      /// <summary>
      /// Unique Name for identifying each query and handlers 
      /// </summary>
      public string MethodName { get { return mMethodName; } }
      /// <summary>
      /// PLSQL code textual representation
      /// </summary>
      public string Statement
      {
         get { return mStatement; }
         set { mStatement = value; }
      }
      /// <summary>
      /// These are null unless set as named arguments.
      /// </summary>
      public string PreBlock { get; set; }
      public string PostBlock { get; set; }
      public string TransactionGrouping { get; set; }
      public string Entity { get; set; }

      /// <summary>
      /// Simple constructor requiring no resource lookup (Statement is empty). 
      /// </summary>
      public PlsqlBlockAttribute(string handlerName, string methodName)
      {
         mHandlerName = handlerName;
         mMethodName = methodName;
      }

      /// <summary>
      /// This constructor includes a lookup of a string value in a resource type.
      /// </summary>
      public PlsqlBlockAttribute(string handlerName, string methodName, Type resourceType, string resourceId)
      {
         mHandlerName = handlerName;
         mMethodName = methodName;
         // The resource is read whenever the attribute instance is created by reflection, not at
         // compile time.
         mStatement = GetResourceLookup(resourceType, resourceId);
      }

      private static string GetResourceLookup(Type resourceType, string resourceName)
      {
         // Looks up a static property, public or not. It gives an empty string when the type, name
         // or property is missing. The cast throws if the property is not a string.
         if ((resourceType != null) && (resourceName != null))
         {
            PropertyInfo pi = resourceType.GetProperty(resourceName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (pi != null)
            {
               return (string)pi.GetValue(null, null);
            }
         }
         return "";
      }
   }

   [AttributeUsage(AttributeTargets.Class)]
   public class EntityAttribute : Attribute
   {
      private readonly string mLuName;
      private readonly string mViewName;
      private readonly string mHandlerName;

      /// <summary>
      /// Backing field of the obsolete DefaultFrequency.
      /// </summary>
      internal int mDefaultFrequency;

      public string LuName { get { return mLuName; } }
      public string ViewName { get { return mViewName; } }
      public string HandlerName { get { return mHandlerName; } }

      public string PackageName { get; set; }
      public string TableName { get; set; }
      public string QueryStatement { get; set; }
      /// <summary>
      /// Left unset this holds 0, which is Incoming.
      /// </summary>
      public DeliveryType DeliveryMethod { get; set; }
      public bool OptionalEntity { get; set; }
      public bool SystemEntity { get; set; }
      public string OwnershipQuery { get; set; }
      public string PushGuardFunction { get; set; }
      [Obsolete("use DefaultSchedule")]
      public int DefaultFrequency
      {
         get { return mDefaultFrequency; }
         set { mDefaultFrequency = value; }
      }
      public string DefaultSchedule { get; set; }
      public string DefaultWhere { get; set; }
      public Type FilterOnEntity { get; set; }
      public bool WriteEnabled { get; set; }
      public string PreBlock { get; set; }
      public string PostBlock { get; set; }

      /// <summary>
      /// Specifies PLSQL code that has to be executed after a push notification is received 
      /// on the client. The code specified in this field is embedded into the implementation
      /// of the client side observer in a form of a boolean function with an argument
      /// 'moduleName'. The code must evaluate to 'true' if the client is interested in this
      /// module, otherwise it must evaluate to false. For example:
      /// <br>
      /// <pre>
      /// ClientEventNotification_Api.Get_Module_Id(:moduleName) = 'FNDBAS'
      /// </pre>
      /// <br>
      /// Due to implementation details everytime the '(' sign is used in the code in this field
      /// it has to be written in this form: {@code ('('}. The same is needed for the ')' sign which has to be
      /// written like this: {@code )')}.
      /// </summary>
      public string PushNotifyHook { get; set; }

      /// <summary>
      /// Determines whether to publish 'Created' events for this entity (default false).
      /// </summary>
      public bool PushNotifyOnCreate { get; set; }
      /// <summary>
      /// Determines whether to publish 'Modified' events for this entity (default false).
      /// </summary>
      public bool PushNotifyOnModify { get; set; }
      /// <summary>
      /// Determines whether to publish 'Removed' events for this entity (default false).
      /// </summary>
      public bool PushNotifyOnRemove { get; set; }
      public string TransactionGrouping { get; set; }
      public string SynchronizationGroup { get; set; }
      public string ObjversionFormat { get; set; }

      /// <summary>
      /// Numbers are explicit, so each member keeps its integer value if members are reordered.
      /// </summary>
      public enum DeliveryType
      {
         Incoming = 0,
         Push = 1,
         Batch = 2,
         OnDemand = 3,
         PushAndBatch = 4,
         NewBatch = 5,
         Schedule = 6,
         OnlineSynchronous = 7,
         OfflineSynchronous = 8,
         OfflineAsynchronous = 9,
         LU_ENTITY = 10,
         MODIFIED_DEPENDENCY_PUBLIC_CONN = 11,
         ALL_DEPENDENCY_PUBLIC_CONN = 12,
         NOT_AVAILABLE = 13
      }

      /// <summary>
      /// Defines a named entity having a view in the database, which maps a primary Key and a FndDataSet in the 
      /// client. Entities are storable, syncable and accessable through WELTADOR APPs and internal client API
      /// Used by App Engine and WELTADOR Apps
      /// </summary>
      public EntityAttribute(string luName, string viewName, string handlerName)
      {
         mLuName = luName;
         mViewName = viewName;
         mHandlerName = handlerName;

         // Already the default for bool. A named OptionalEntity = true is applied after this and
         // still wins.
         OptionalEntity = false;
      }
   }

   /// <summary>
   /// Binds a property to a named parameter and its direction.
   /// </summary>
   [AttributeUsage(AttributeTargets.Property)]
   public class ParameterAttribute : Attribute
   {
      private readonly string mParameterName;
      /// <summary>
      /// Holds the default Direction value unless a named argument sets it.
      /// </summary>
      private Direction mDirection;

      public string ParameterName { get { return mParameterName; } }
      public Direction Direction { get { return mDirection; } set { mDirection = value; } }


      public ParameterAttribute(string parameterName)
      {
         this.mParameterName = parameterName;
      }
   }
}
