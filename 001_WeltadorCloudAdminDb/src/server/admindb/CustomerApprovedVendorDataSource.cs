/*
 * Reads the customer approved vendor table, as all rows, by vendor, or as an existence check on a
 * service order and vendor pair, and inserts rows.
 */
using System.Collections.Generic;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
   public class CustomerApprovedVendorDataSource:CloudadminDataSource
    {
       public List<CustomerApprovedVendor> Select()
       {
           return Context.customer_approved_vendor_tab.Select(so => so).ToList();
       }

       public List<CustomerApprovedVendor> SelectByVendor(string vendor_id)
       {
           return Context.customer_approved_vendor_tab.Where(so => so.vendor_id == vendor_id).ToList();
       }

       public bool Exist(int service_order_id, string vendor_id)
       {
           return Context.customer_approved_vendor_tab.Where(so => (so.vendor_id == vendor_id && so.service_order_id == service_order_id)).Any();
       }

       /// <summary>
       /// Adds and saves; on a failed save the row is detached so later SaveChanges calls do not
       /// resend it, and the exception is rethrown.
       /// </summary>
       public void Insert2(CustomerApprovedVendor cav)
       {
           if (cav != null)
           {
               Context.customer_approved_vendor_tab.AddObject(cav);
           }

           try
           {
               Context.SaveChanges();
           }
           catch
           {
               if (cav != null)
               {
                   Context.customer_approved_vendor_tab.Detach(cav);
               }

               throw;
           }
       }
    }
}
