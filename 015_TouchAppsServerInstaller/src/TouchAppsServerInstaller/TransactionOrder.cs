/*
 * Data holder for a transaction order under a service order: ordered and remaining quantities, a
 * validity window, and a default quantity.
 */
using System;

namespace TouchAppsServerInstaller
{
   class TransactionOrder
   {
      public const int DEFAULT_QUANTITY = 10000000;
      public int ServiceOrderID { get; set; }
      public int TransactionOrderID { get; set; }
      public int OrderedQuatnity { get; set; }
      public int RemainingQuantity { get; set; }
      public DateTime StartDate { get; set; }
      public DateTime ExpireDate { get; set; }
   }
}
