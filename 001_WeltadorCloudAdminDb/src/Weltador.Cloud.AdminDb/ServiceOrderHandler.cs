/*
 * Reads and updates cloud admin records, with each method opening its own short-lived
 * cloudadminEntities context and returning null or an empty list when nothing matches. A service
 * instance is found by its cloud installation id, and it leads to a service order and from there
 * to that order's transaction orders. setTransactionExecuted follows this chain to choose one
 * transaction order, lowers its remaining quantity, and saves it together with a new log entry in
 * a fresh context. GetLastTransaction reads those log entries back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Objects;

namespace Weltador.Cloud.AdminDb
{
    public class ServiceOrderHandler
    {
        /// <summary>
        /// Returns the first matching service order or null; no ordering is applied, so with
        /// several matches the chosen row depends on the database.
        /// </summary>
        public static ServiceOrder GetOrder(string weltadorCustomerId) {
            ServiceOrder serviceInstance = null;

            using(cloudadminEntities cloudadminDb = new cloudadminEntities()) {
                ObjectSet<ServiceOrder> orders = cloudadminDb.service_order_tab;
                IQueryable<ServiceOrder> query = orders.Where(so => so.weltador_customer_id == weltadorCustomerId);
                if (query.Count() > 0)
                {
                    serviceInstance = query.First();
                }
            }
            return serviceInstance;       
        }

        /// <summary>
        /// Returns false for every client system id.
        /// </summary>
        public static bool IsHardLimitReached(string clientSystemId)
        {
            return false;
        }

        /// <summary>
        /// get all the transaction orders associated with this systems service order,
        /// sorted by expire_date descending.
        /// </summary>
        private static List<TransactionOrder> GetTransactionOrders(string clientSystemId)
        {
            ServiceInstance serviceInstance = null;
            List<TransactionOrder> tOrders = new List<TransactionOrder>();

            using (cloudadminEntities cloudadminDb = new cloudadminEntities()) { 
                ObjectSet<ServiceInstance> serviceInstances = cloudadminDb.service_instance_tab;
                IQueryable<ServiceInstance> query = serviceInstances.Where(si => si.cloud_installation_id == clientSystemId);

                if (query.Count() > 0)
                {
                    serviceInstance = query.First();
                    // The service order is reached through the instance's navigation property
                    // while the context is still open, and its id then selects the transaction
                    // orders.
                    int serviceOrderId = serviceInstance.service_order_tab.service_order_id;

                    IOrderedQueryable<TransactionOrder> qTransactionOrders =
                        cloudadminDb.transaction_order_tab.
                            Where(to => to.service_order_id == serviceOrderId).
                            OrderByDescending(to => to.expire_date);

                    if (qTransactionOrders.Count() > 0)
                    {
                        tOrders = qTransactionOrders.ToList();
                    }
                }
            }
            return tOrders;
        }

        public static ServiceInstance GetServiceInstance(string cloudInstId)
        {
            ServiceInstance serviceInstance = null;

            using(cloudadminEntities cloudadminDb = new cloudadminEntities()) {
                ObjectSet<ServiceInstance> serviceInstances = cloudadminDb.service_instance_tab;
                IQueryable<ServiceInstance> query = serviceInstances.Where(si => si.cloud_installation_id == cloudInstId);
                if (query.Count() > 0)
                {
                    serviceInstance = query.First();
                }
            }
            return serviceInstance;
        }
        public static void setTransactionExecuted(string clientSystemId, TransactionLog logEntry)
        {
            List<TransactionOrder> tOrders = GetTransactionOrders(clientSystemId);
            TransactionOrder validTransactionOrder =null;
            DateTime now = DateTime.Now;
            
            // Orders run from latest to earliest expiry. The first unexpired order is taken, and
            // each later unexpired order with remaining_quantity above 0 replaces it. Example with
            // now in September: A (December, 0 left), B (November, 5), C (October, 2) selects A,
            // then B, then C.
            foreach(TransactionOrder tOrder in tOrders) {
                //Yes the transaction order is is not expired 
                if (tOrder.expire_date >= now)
                {
                    if (validTransactionOrder == null)
                    {
                        validTransactionOrder = tOrder;
                    }
                    //not the first transaction order and the current remaining credits are not empty
                    else if (tOrder.remaining_quantity > 0)
                    {
                        validTransactionOrder = tOrder;
                    }
                }
                //transactionOrder is expired and no transaction order has been selected for use 
                //then the order is still ok for processing ( do not reduce remaining credits as they will dissappear at the order refreshment)
                else {
                    // An expired order is taken only when no unexpired order came before it, which
                    // in this ordering means every order is expired; the latest of them is chosen
                    // and the loop ends. Expired orders reached after a selection are passed over.
                    if (validTransactionOrder == null) {
                        validTransactionOrder = tOrder;
                        break;
                    }
                }
            }

            if (validTransactionOrder != null)
            {                 
                //No need to reduce for test installs.
                ServiceInstanceDataSource dataSource = new ServiceInstanceDataSource();
                ServiceInstance instance = dataSource.Get(clientSystemId);
                // Test installations, where is_test is not 0, keep their quantity, but the order
                // and the log entry are still saved.
                if(instance.is_test == 0)
                    validTransactionOrder.remaining_quantity = validTransactionOrder.remaining_quantity - 1;

                UpdateTransactionOrder(validTransactionOrder, logEntry);
            }
        }

        /// <summary>
        /// update the paased in transaction order
        /// </summary>
        private static void UpdateTransactionOrder(TransactionOrder tOrder, TransactionLog logEntry)
        {
            using(cloudadminEntities cloudadmin = new cloudadminEntities()) {
                // Re-attach the non-transient entities.
                cloudadmin.transaction_order_tab.Attach(tOrder);
                cloudadmin.ObjectStateManager
                   .ChangeObjectState(tOrder, System.Data.EntityState.Modified);

                // The log entry is attached and then set to Added, so it is inserted as a new row,
                // and both changes go out in the one SaveChanges call.
                cloudadmin.transaction_log_tab.Attach(logEntry);
                cloudadmin.ObjectStateManager.
                    ChangeObjectState(logEntry, System.Data.EntityState.Added);

                cloudadmin.SaveChanges();
            }
        }

        private delegate void MailMethodDeligate(bool SendMail, string SystemId, bool SendTouchApps);

        public static TransactionLog GetLastTransaction(string systemID, string applicationName, string userID, string applicationTransactionId = null)
        {
            ServiceInstance serviceInstance = ServiceOrderHandler.GetServiceInstance(systemID);
            // An unknown system id returns null before any log query runs.
            if (serviceInstance == null)
                return null;
            using (cloudadminEntities cloudadminDb = new cloudadminEntities())
            {
                ObjectSet<TransactionLog> transactionLog = cloudadminDb.transaction_log_tab;
                // A null or empty applicationTransactionId drops that filter, and sorting by
                // tx_log_id descending puts the entry with the highest id first.
                var tLogs = transactionLog.
                    Where(tl => tl.service_instance_id == serviceInstance.service_instance_id &&
                            tl.application_name == applicationName &&
                            (string.IsNullOrEmpty(applicationTransactionId) || tl.application_transaction_id == applicationTransactionId) &&
                            tl.user_id == userID).
                    OrderByDescending(tl => tl.tx_log_id);
                if (tLogs.Count() > 0)
                {
                    TransactionLog tLog = tLogs.First();
                    return tLog;
                }
            }
            return null;
        }

    }
}
