/*
 * Extension methods on FndDataRow that look up a named entry by passing the name as a one-element
 * array to FndDataColumn.GetValue, then cast or copy the result. They differ in how failures come
 * back: GetTable(name) and GetValue(name) return null on any exception, the FndAttribute overload
 * returns the given default, and the table-filling GetTable lets exceptions through.
 */
using Weltador.Fnd.Data;

namespace Weltador.Cloud.Scripting
{
   public static class FndDataRowExtensions
   {
      // Get functions that makes use of FndDataColumn.GetValue

      public static FndDataTable GetTable(this FndDataRow dataRow, string name)
      {
         // Any exception, including a failed cast when the result is not a table, yields null.
         try
         {
            FndAttributeType type = default(FndAttributeType);
            object value = new object();
            FndDataColumn.GetValue(new[] { name }, dataRow, ref type, ref value);
            return (FndDataTable) value;
         }
         catch
         {
            return null;
         }
      }

      /// <summary>
      /// Fills the supplied table through LoadDataTable; failures, including a result that is not
      /// an FndDataTable, reach the caller unchanged.
      /// </summary>
      public static void GetTable(this FndDataRow dataRow, string name, FndDataTable table)
      {
         try
         {
            FndAttributeType type = default(FndAttributeType);
            object value = new object();
            FndDataColumn.GetValue(new[] { name }, dataRow, ref type, ref value);
            table.LoadDataTable((FndDataTable)value);
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// Raw result of the lookup, or null on any exception.
      /// </summary>
      public static object GetValue(this FndDataRow dataRow, string name)
      {
         try
         {
            FndAttributeType type = default(FndAttributeType);
            object value = new object();
            FndDataColumn.GetValue(new[] {name}, dataRow, ref type, ref value);
            return value;
         }
         catch
         {
            return null;
         }
      }

      /// <summary>
      /// Gives the result as FndAttribute, or null if it is another type; defaultValue is used only
      /// when the lookup throws.
      /// </summary>
      public static FndAttribute GetValue(this FndDataRow dataRow, string name, FndAttribute defaultValue)
      {
         try
         {
            FndAttributeType type = default(FndAttributeType);
            object value = new object();
            FndDataColumn.GetValue(new[] { name }, dataRow, ref type, ref value);
            return value as FndAttribute;
         }
         catch
         {
            return defaultValue;
         }
      }
   }
}
