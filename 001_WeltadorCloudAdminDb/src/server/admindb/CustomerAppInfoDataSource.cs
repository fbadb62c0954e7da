/*
 * Reads customer app info rows, optionally narrowed to the service orders that approve the vendor
 * given to the constructor, and finds a user's enabled app installs that are not on the app's
 * latest version. Each Select method builds a query, passes it through the vendor filter and only
 * then materializes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
   public class CustomerAppInfoDataSource:CloudadminDataSource
    {
       /// <summary>
       /// Null means no vendor filter is applied.
       /// </summary>
       private string vendor_id;
       public CustomerAppInfoDataSource(string vendor_id)
       {
           this.vendor_id = vendor_id;
       }

       public List<CustomerAppInfo> Select()
       {
          var res = Context.customer_app_info.Select(so => so);
          return FilterByCustomerApprovedVendor(res).ToList();
       }

       public List<CustomerAppInfo> SelectByServiceOrderId(int serviceOrderId)
       {
           var res = Context.customer_app_info.Where(so => so.service_order_id == serviceOrderId);
           return FilterByCustomerApprovedVendor(res).ToList();

       }

       public List<CustomerAppInfo> SelectByApplication(string appName)
       {
           var res = Context.customer_app_info.Where(so => so.app_name == appName);
           return FilterByCustomerApprovedVendor(res).ToList();
       }

       public List<CustomerAppInfo> SelectByApplicationAndServiceOrderId(string appName, int serviceOrderId)
       {
           var res = Context.customer_app_info.Where(so => so.app_name == appName && so.service_order_id == serviceOrderId);
           return FilterByCustomerApprovedVendor(res).ToList();

       }

       /// <summary>
       /// Loads the vendor's approval rows, collects their service order ids into a set, where
       /// duplicates collapse, and adds a Contains filter to the query; a vendor with no approvals
       /// yields no rows.
       /// </summary>
       private IQueryable<CustomerAppInfo> FilterByCustomerApprovedVendor(IQueryable<CustomerAppInfo> result)
       {
           // filter by vendor access.. there may be a better way but I separated this so it does not become a processing bottleneck
           if (vendor_id != null)
           {
               CustomerApprovedVendorDataSource cavs = new CustomerApprovedVendorDataSource();
               List<CustomerApprovedVendor> customers = cavs.SelectByVendor(vendor_id);
               HashSet<int> customerIds = new HashSet<int>();
               foreach (CustomerApprovedVendor customer in customers)
               {
                   customerIds.Add(customer.service_order_id);
               }
               result = result.Where(item => customerIds.Contains(item.service_order_id));
           }
           return result;
       }

       /// <summary>
       /// Works in memory over all visible app info: for each of the user's service orders it
       /// groups rows by app name and then by service instance.
       /// </summary>
       public List<CustomerAppInfo> outdatedAppUsers(string userID)
       {
           ServiceOrderDataSource sds = new ServiceOrderDataSource();
           IEnumerable<ServiceOrder> serviceOrders = sds.SelectForUser(userID);
           List<CustomerAppInfo> outdatedApps = new List<CustomerAppInfo>();
           //App version values in customer app info
           IEnumerable<CustomerAppInfo> appInfo = Select();
           foreach (ServiceOrder order in serviceOrders)
           {
               foreach (var res in appInfo.Where(c => c.service_order_id == order.service_order_id).ToList().GroupBy(a => a.app_name))
               {
                   CloudAppVersionDataSource cds = new CloudAppVersionDataSource();
                   foreach (var group in res.GroupBy(a => a.service_instance_id))
                   {
                       // Takes the highest-ordered version among rows that are both enabled and
                       // admin_enabled; a group with none is skipped.
                       CustomerAppInfo outdated = group.OrderBy(i => i.version).LastOrDefault(a => a.enabled && a.admin_enabled);
                       if (outdated != null)
                       {
                           // getLatestVersion reloads every app version on each call.
                           string latestVersion = cds.getLatestVersion(outdated.app_name);
                           // Any version string that differs from the latest, not only an older
                           // one, counts as outdated.
                           if (outdated.version != latestVersion)
                               outdatedApps.Add(outdated);
                       }
                   }
               }
           }
           return outdatedApps;
       }
    }
}
