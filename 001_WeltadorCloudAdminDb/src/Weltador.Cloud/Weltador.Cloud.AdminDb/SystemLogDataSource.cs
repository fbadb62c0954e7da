using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.AdminDb
{
   /// <summary>
   /// Provides the access to the <see cref="SystemLog"/> table in the Cloud Admin database.
   /// </summary>
   public class SystemLogDataSource : CloudadminDataSource
   {
      /// <summary>
      /// Returns all system logs based on the provided search criteria.
      /// </summary>
      /// <param name="category"></param>
      /// <param name="source"></param>
      /// <param name="userID"></param>
      /// <param name="vendorID"></param>
      /// <param name="fromDate"></param>
      /// <param name="toDate"></param>
      /// <returns></returns>
      public IEnumerable<SystemLogView> SelectForVendor(string category, string source, string userID, string vendorID, DateTime? fromDate, DateTime? toDate)
      {
         var customers = new List<string>();
         ServiceOrderDataSource sods = new ServiceOrderDataSource();
         IEnumerable<ServiceOrder> serviceOrderList = new List<ServiceOrder>();

         // Super users get every customer's logs (customer list null), and vendorID is ignored for
         // them.
         if (AccessControl.IsSuperUser(userID))
            return Select(category, source, null, fromDate, toDate);
         
         // A vendor id takes precedence. The user's own orders are used only when no vendor id is
         // given.
         if (!string.IsNullOrEmpty(vendorID))
            serviceOrderList = sods.SelectForVendorUsage(vendorID);
         else
            serviceOrderList = sods.SelectForUser(userID);
         customers.AddRange(serviceOrderList.OrderBy(c => c.weltador_customer_name).Select(x => x.weltador_customer_id).ToList());
         // This early return is required because Select treats an empty list as no customer filter
         // and would return every customer's logs.
         if (customers.Count == 0)
            return Enumerable.Empty<SystemLogView>();

         return Select(category, source, customers, fromDate, toDate);
      }

      /// <summary>
      /// Returns all system logs based on the provided search criteria.
      /// </summary>
      /// <param name="category"></param>
      /// <param name="source"></param>
      /// <param name="customerID"></param>
      /// <param name="fromDate"></param>
      /// <param name="toDate"></param>
      /// <returns></returns>
      public IEnumerable<SystemLogView> SelectForCustomer(string category, string source, string customerID, DateTime? fromDate, DateTime? toDate)
      {
         var customers = new List<string>();
         // A null customerID leaves the list empty, and Select then returns logs of all customers.
         if (customerID != null)
            customers.Add(customerID);

         return Select(category, source, customers, fromDate, toDate);
      }

      /// <summary>
      /// Returns all system logs based on the provided search criteria.
      /// </summary>
      /// <param name="category"></param>
      /// <param name="source"></param>
      /// <param name="customers"></param>
      /// <param name="fromDate"></param>
      /// <param name="toDate"></param>
      /// <returns></returns>
      public IEnumerable<SystemLogView> Select(string category, string source, List<string> customers, DateTime? fromDate, DateTime? toDate)
      {
         IQueryable<SystemLog> systemLogs = Context.system_log_tab;

         // Empty text or "all" in any case means no category filter.
         if (!string.IsNullOrEmpty(category) && !category.Equals("all", StringComparison.OrdinalIgnoreCase))
            systemLogs = systemLogs.Where(x => x.Category == category);

         if (!string.IsNullOrEmpty(source) && !source.Equals("all", StringComparison.OrdinalIgnoreCase))
            systemLogs = systemLogs.Where(x => x.Source == source);

         if (customers != null && customers.Count > 0)   // if it's an WELTADOR employee, show all events.
            systemLogs = systemLogs.Where(x => customers.Contains(x.WeltadorCustomerID));

         if (fromDate != null)
            systemLogs = systemLogs.Where(x => x.LogDate > fromDate);

         if (toDate != null)
            systemLogs = systemLogs.Where(x => x.LogDate < toDate);

         systemLogs = systemLogs.OrderByDescending(x => x.LogDate);
         // ToList runs the query first because the enum parsing and description lookup run in
         // memory. Unparseable category text shows as Other, and unparseable source text shows as
         // Web.
         return systemLogs.ToList().Select(x => new SystemLogView
         {
            LogDate = x.LogDate,
            Category = SystemLogUtil.ToStringEnums(SystemLogUtil.ParseEnum<LogCategory>(x.Category, LogCategory.Other)),
            Source = SystemLogUtil.ToStringEnums(SystemLogUtil.ParseEnum<LogSource>(x.Source, LogSource.Web)),
            WeltadorCustomerID = x.WeltadorCustomerID,
            Message = x.Message
         });
      }

      /// <summary>
      /// Creates a new instance of <see cref="SystemLog"/> containing specified values, and inserts it into the database.
      /// </summary>
      /// <param name="category"></param>
      /// <param name="source"></param>
      /// <param name="customerID"></param>
      /// <param name="message"></param>
      public void CreateLogEntry(LogCategory category, LogSource source, string customerID, string message)
      {
         try
         {

            // Logging must never fail the caller. Any error, including one from SaveChanges, ends
            // in the trace below.
            var log = new SystemLog()
            {
               LogDate = NowUtc,
               Source = source.ToString(),
               Category = category.ToString(),
               Message = message,
               WeltadorCustomerID = customerID,
               SystemID = ""
            };

            Context.system_log_tab.AddObject(log);
            try
            {
               Context.SaveChanges();
            }
            catch
            {
               // Detaching keeps a rejected entry out of later SaveChanges calls on the same
               // context.
               Context.system_log_tab.Detach(log);
               throw;
            }
         }
         catch (Exception ex)
         {
            // GetBaseException gives the innermost exception, which usually holds the database
            // error text.
            Trace.TraceError(ex.GetBaseException().Message);
         }
      }
   }
}
