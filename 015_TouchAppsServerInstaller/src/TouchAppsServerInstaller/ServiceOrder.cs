/*
 * Data holder for a service order's customer ID and name, with default placeholder values.
 */
using System;

namespace TouchAppsServerInstaller
{
   class ServiceOrder
   {
      public const String DEFAULT_ID = "Contoso Customer ID";

      public const String DEFAULT_NAME = "Contoso Customer ID";

      public int ServiceOrderID { get; set; }
      public String CustomerID { get; set; }
      public String CustomerName { get; set; }
   }
}
