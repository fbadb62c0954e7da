/*
 * Reads and writes ServiceOrder rows of Context.service_order_tab on the object context inherited
 * from CloudadminDataSource. The query methods filter orders by order id, by customer id, by a
 * user linked to the owning customer through organization_user_tab, or by vendor approvals and
 * transaction log entries, and call ToList, Any or FirstOrDefault so each query runs before the
 * method returns. The Get methods switch the entity set to NoTracking for one query and restore
 * the previous merge option in finally, so the orders they return are not tracked by the context.
 * Update and Delete attach such orders before saving, and Insert adds an order and saves it,
 * detaching it again if the save fails.
 */
namespace Weltador.Cloud.AdminDb
{
    using System;
    using System.Linq;
    using System.Data.Objects;
    using System.Web.SessionState;
    using System.Collections.Generic;
    using System.Web.Configuration;
    using System.Web.Security;

    public class ServiceOrderDataSource : CloudadminDataSource
    {
        #region Constructors

        public ServiceOrderDataSource()
            : base()
        { }

        #endregion // Constructors
        #region Select Methods

        /// <summary>
        /// Returns every row of service_order_tab in a single query, with no filter.
        /// </summary>
        public IEnumerable<ServiceOrder> Select()
        {
            var query = from so in Context.service_order_tab
                        select so;
            return query.ToList();

        }

        /// <summary>
        /// Return service orders where the searchString match the customer id, customer name.
        /// The welcome screen indicates that you can also search for contact name. Therefore, I have also 
        /// added some conditions to be able to search for the contact names
        /// </summary>
        /// <param name="searchString"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public IEnumerable<ServiceOrder> SearchCustomers(String searchString, string userID = null)
        {
            // The search string is lowercased once here, and each column is lowercased inside the
            // query, so matching ignores case: "ACME" matches a customer name "Acme Ltd". A null
            // searchString throws at this line before any query runs.
            String lowerSearchString = searchString.ToLower();
            // With a userID, only orders whose owning customer is linked to that user are
            // searched; without one, every order is searched. Null columns are skipped by the
            // explicit null checks, and the join adds one result per matching link row.
            if(userID != null)
            {
                var query = from so in Context.service_order_tab
                            join ou in Context.organization_user_tab on so.owning_weltador_customer_id equals ou.weltador_customer_id
                            where (ou.user_id == userID && ((so.weltador_customer_id != null && so.weltador_customer_id.ToLower().Contains(lowerSearchString)) ||
                                  (so.weltador_customer_name != null && so.weltador_customer_name.ToLower().Contains(lowerSearchString))
                                      || (so.admin_contact_name != null && so.admin_contact_name.ToLower().Contains(lowerSearchString))
                                      || (so.cust_tech_contact_name != null && so.cust_tech_contact_name.ToLower().Contains(lowerSearchString))
                                      || (so.weltador_tech_contact_name != null && so.weltador_tech_contact_name.ToLower().Contains(lowerSearchString))))
                            select so;
                return query.ToList();
            }
            else
            {

                var query = from so in Context.service_order_tab
                            where (so.weltador_customer_id != null && so.weltador_customer_id.ToLower().Contains(lowerSearchString)) ||
                                  (so.weltador_customer_name != null && so.weltador_customer_name.ToLower().Contains(lowerSearchString))
                                      || (so.admin_contact_name != null && so.admin_contact_name.ToLower().Contains(lowerSearchString))
                                      || (so.cust_tech_contact_name != null && so.cust_tech_contact_name.ToLower().Contains(lowerSearchString))
                                      || (so.weltador_tech_contact_name != null && so.weltador_tech_contact_name.ToLower().Contains(lowerSearchString))
                            select so;
                return query.ToList();
            }
        }

        public IEnumerable<ServiceOrder> SelectForUser(String userID)
        {
            // Orders whose owning customer has a row in organization_user_tab for this user. There
            // is no Distinct, so an order appears once per matching link row.
            var query = from so in Context.service_order_tab
                        join ou in Context.organization_user_tab on so.owning_weltador_customer_id equals ou.weltador_customer_id
                        where (ou.user_id == userID)
                        select so;
            return query.ToList();

        }

        public IEnumerable<ServiceOrder> SelectForVendorUsage(String vendorID)
        {
            // Each transaction log entry of the owning customer produces one joined row, and the
            // vendor may be recorded either as vendor or as client vendor.
            var query = from so in Context.service_order_tab
                        join tl in Context.transaction_log on so.owning_weltador_customer_id equals tl.weltador_customer_id
                        where (tl.vendor_id == vendorID || tl.client_vendor_id == vendorID)
                        select so;
            // Distinct collapses the repeats of an order that come from its many log entries.
            return query.Distinct().ToList();

        }

        public bool IsMyCustomer(int serviceOrderID, String userID)
        {

            var query = from so in Context.service_order_tab
                        join ou in Context.organization_user_tab on so.owning_weltador_customer_id equals ou.weltador_customer_id
                        where (ou.user_id == userID && so.service_order_id == serviceOrderID)
                        select so;
            // True only when the order exists and its owning customer is linked to the user. Any
            // stops at the first match.
            return query.Any();

        }

        public ServiceOrder Get(int serviceOrderID)
        {
         // The current merge option is saved so the finally block can restore it even if the query
         // throws. With NoTracking, the returned order stays outside the context, so a later
         // Update or Delete can attach it.
         MergeOption currentMergeOption = Context.service_order_tab.MergeOption;
            Context.service_order_tab.MergeOption = MergeOption.NoTracking;
            try
            {
         
                IQueryable<ServiceOrder> query = from so in Context.service_order_tab
                                                 where so.service_order_id == serviceOrderID
                                                 select so;
                // Returns null when no order has this id.
                return query.FirstOrDefault();
            }
            finally
            {
                Context.service_order_tab.MergeOption = currentMergeOption;
            }
        }

        /// <summary>
        /// Matches the order's own weltador_customer_id, while Select(String) matches
        /// owning_weltador_customer_id instead.
        /// </summary>
        public ServiceOrder Get(String weltadorCustomerID)
        {
            MergeOption currentMergeOption = Context.service_order_tab.MergeOption;
            Context.service_order_tab.MergeOption = MergeOption.NoTracking;
            try
            {
                IQueryable<ServiceOrder> query = from so in Context.service_order_tab
                                                 where so.weltador_customer_id == weltadorCustomerID
                                                 select so;
                return query.FirstOrDefault();
            }
            finally
            {
                Context.service_order_tab.MergeOption = currentMergeOption;
            }
        }

        public ServiceOrder GetForSystem(String systemID)
        {
            MergeOption currentMergeOption = Context.service_order_tab.MergeOption;
            Context.service_order_tab.MergeOption = MergeOption.NoTracking;
            try
            {
                // Finds the order that owns the service instance whose cloud_installation_id
                // equals systemID. The result is null when no instance matches.
                var query = from so in Context.service_order_tab
                            join si in Context.service_instance_tab on so.service_order_id equals si.service_order_id
                            where si.cloud_installation_id == systemID
                            select so;
                return query.FirstOrDefault();
            }
            finally
            {
                Context.service_order_tab.MergeOption = currentMergeOption;
            }
        }

        public IEnumerable<ServiceOrder> Select(String weltadorCustomerID)
        {
            // Filters on the owning customer, so it returns every order owned by that customer,
            // possibly none.
            IQueryable<ServiceOrder> query = from so in Context.service_order_tab
                                             where so.owning_weltador_customer_id == weltadorCustomerID
                                             select so;
            return query.ToList();
        }

        public bool Exist(String weltadorCustomerID)
        {
            // Checks the same column that Get(String) matches.
            IQueryable<ServiceOrder> query = from so in Context.service_order_tab
                                             where so.weltador_customer_id == weltadorCustomerID
                                             select so;
            return query.Any();
        }

        public IEnumerable<ServiceOrder> Select(int serviceOrderID)
        {
            // Returns an empty list when no order has this id, whereas Get(int) returns null.
            IQueryable<ServiceOrder> query = from so in Context.service_order_tab
                                             where so.service_order_id == serviceOrderID
                                             select so;
            return query.ToList();
        }

        public IEnumerable<ServiceOrder> SelectForVendor(String vendor_id)
        {
            // Orders for which the vendor appears in customer_approved_vendor_tab, with one entry
            // per approval row.
            var query = from so in Context.service_order_tab
                        join av in Context.customer_approved_vendor_tab on so.service_order_id equals av.service_order_id
                        where av.vendor_id == vendor_id
                        select so;

            return query.ToList();
        }

        #endregion // Select Methods

        #region Delete Methods

        public void Delete(ServiceOrder order)
        {
            // Orders returned by Get are detached, so they are attached here first because
            // DeleteObject needs a tracked entity.
            if (order.EntityState == System.Data.EntityState.Detached)
            {
                Context.service_order_tab.Attach(order);
            }
            Context.service_order_tab.DeleteObject(order);
            try
            {
                Context.SaveChanges();
            }
            catch (System.Data.OptimisticConcurrencyException)
            {
                // On a concurrency conflict, the order is detached so that the pending delete does
                // not stay in the context. The exception is not rethrown, and the method returns
                // normally.
                Context.service_order_tab.Detach(order);
            }
        }

        #endregion // Delete Methods

        #region Update Methods

        public void Update(ServiceOrder order)
        {
            // Attach throws if the context already tracks an entity with the same key. Marking the
            // entity Modified makes SaveChanges write all of its properties, not only the changed
            // ones.
            Context.service_order_tab.Attach(order);
            Context.ObjectStateManager.ChangeObjectState(order, System.Data.EntityState.Modified);
            Context.SaveChanges();
        }

        public void Attach(ServiceOrder order)
        {
            Context.service_order_tab.Attach(order);
        }

        public void Detach(ServiceOrder order)
        {
            Context.service_order_tab.Detach(order);
        }

        #endregion // Update Methods

        #region Insert Methods


        public void Insert(ServiceOrder order)
        {
            // A null order adds nothing, yet SaveChanges still runs and saves any other pending
            // changes in the context.
            if (order != null)
            {
                Context.service_order_tab.AddObject(order);
            }

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // The failed order is detached so the next SaveChanges does not try to insert it
                // again, and then the original exception is rethrown.
                if (order != null)
                {
                    Context.service_order_tab.Detach(order);
                }
                throw;
            }
        }

        #endregion // Insert Methods
    }
}
