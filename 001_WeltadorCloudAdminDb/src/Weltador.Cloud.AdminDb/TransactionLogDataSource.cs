/*
 * Reads, writes and purges transaction log rows through the Entity Framework Context inherited
 * from CloudadminDataSource. Most reads switch the queried object set to NoTracking for the length
 * of the query, then restore the previous MergeOption in a finally block. Entities they return are
 * therefore not attached to the context, and later calls on the same set see the original setting
 * again. Writes add entities and call SaveChanges, detaching them again if the save fails. The
 * purge instead loads tracked entities in batches so that it can delete them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    public class TransactionLogDataSource : CloudadminDataSource
    {
        public IEnumerable<TransactionLog> Select()
        {
            // Saving the previous option and restoring it in finally keeps the NoTracking switch
            // local to this call, even when the query throws.
            System.Data.Objects.MergeOption prevSetting = Context.transaction_log_tab.MergeOption;
            Context.transaction_log_tab.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            try
            {
                // ToList runs the query inside the try, while NoTracking is still in force.
                return Context.transaction_log_tab.Select(log => log).ToList();
            }
            finally
            {
                Context.transaction_log_tab.MergeOption = prevSetting;
            }
        }

        public IEnumerable<TransactionLog> Select(string vendor)
        {
            System.Data.Objects.MergeOption prevSetting = Context.transaction_log_tab.MergeOption;
            Context.transaction_log_tab.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            try
            {
                // A row matches when the vendor appears in either vendor_id or client_vendor_id.
                return Context.transaction_log_tab.Where(log => (log.vendor_id == vendor) || (log.client_vendor_id == vendor)).ToList();
            }
            finally
            {
                Context.transaction_log_tab.MergeOption = prevSetting;
            }
        }

        public IEnumerable<TransactionLog2> Select(DateTime fromUtc, DateTime toUtc, int? fromId, int maxRows)
        {
            // The lower bound is exclusive and the upper inclusive, so consecutive windows such as
            // (t0, t1] and (t1, t2] do not overlap.
            var source = Context.transaction_log_tab.Where(log => (log.timestamp > fromUtc) && (log.timestamp <= toUtc));
            // fromId supports paging: passing the last ID of the previous page returns only later
            // rows. For example, fromId 500 with maxRows 100 yields at most 100 rows, all with IDs
            // above 500, in ascending order.
            if (fromId.HasValue)
                source = source.Where(log => log.tx_log_id > fromId.Value);

            // This is an inner join on cloud_installation_id, so logs with no matching service
            // instance are left out and a log appears once per matching instance. Ordering by
            // tx_log_id before Take makes the cut-off row deterministic between pages.
            var result = source.Join(Context.service_instance_tab, log => log.cloud_installation_id, si => si.cloud_installation_id, (log, si) => new { log, si })
                .OrderBy(h => h.log.tx_log_id)
                .Select(h => new TransactionLog2
                {
                    ID = h.log.tx_log_id,
                    Timestamp = h.log.timestamp,
                    UserName = h.log.user_id,
                    AppName = h.log.application_name,
                    DeviceID = h.log.application_id,
                    ClientPlatform = h.log.client_platform,
                    Description = h.log.transaction_desc,
                    AppVersion = h.log.application_version,
                    PlatformVersion = h.log.platform_version,
                    SystemID = h.si.cloud_installation_id,
                    VendorID = h.log.vendor_id,
                    ClientVendorID = h.log.client_vendor_id,
                    Resource = h.log.resource,
                    CloudAppVersion = h.log.cloud_application_version,
                    TransactionID = h.log.application_transaction_id
                })
                .Take(maxRows);
            return result.ToList();
        }

        /// <summary>
        /// Returns the transaction log entries between two times, of one vendor (as vendor or client vendor), one
        /// customer and one system where these are given (null selects all).
        /// </summary>
        public IEnumerable<TransactionLogView> Select(string vendor, DateTime fromDate, DateTime toDate, string weltadorCustomerID, string systemID)
        {
            System.Data.Objects.MergeOption prevSetting = Context.transaction_log.MergeOption;
            Context.transaction_log.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            try
            {
                // Both bounds are exclusive here, unlike the paged overload, and rows come from
                // transaction_log rather than transaction_log_tab.
                var logs = Context.transaction_log.Where(log => (log.timestamp > fromDate) && (log.timestamp < toDate));
                // A null or empty argument leaves its filter out; each one given narrows the
                // result further, and all of them must hold together.
                if (!String.IsNullOrEmpty(vendor))
                    logs = logs.Where(log => (log.vendor_id == vendor) || (log.client_vendor_id == vendor));
                if (!String.IsNullOrEmpty(weltadorCustomerID))
                    logs = logs.Where(log => log.weltador_customer_id == weltadorCustomerID);
                if (!String.IsNullOrEmpty(systemID))
                    logs = logs.Where(log => log.cloud_installation_id == systemID);
                // Newest entries come first.
                return logs.OrderByDescending(log => log.timestamp).ToList();
            }
            finally
            {
                Context.transaction_log.MergeOption = prevSetting;
            }
        }

        public IEnumerable<TransactionLogView> SelectForSystem(string systemID, DateTime fromDate, DateTime toDate)
        {
            System.Data.Objects.MergeOption prevSetting = Context.transaction_log.MergeOption;
            Context.transaction_log.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            try
            {
                // systemID is compared as given, with no null or empty shortcut, and the result
                // has no ordering.
                return Context.transaction_log.Where(si => (si.cloud_installation_id == systemID) && (si.timestamp > fromDate) && (si.timestamp < toDate)).ToList();
            }
            finally
            {
                Context.transaction_log.MergeOption = prevSetting;
            }
        }

        public TransactionLog GetLastTransaction(String systemId, String applicationName, String userID, String applicationTransactionId)
        {
            System.Data.Objects.MergeOption prevSetting = Context.transaction_log_tab.MergeOption;
            Context.transaction_log_tab.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            try
            {
                var items = Context.transaction_log_tab.Where(tl => (tl.cloud_installation_id == systemId && tl.application_name == applicationName && tl.user_id == userID));
                // A null or empty applicationTransactionId drops this condition, so the latest
                // entry for the system, application and user is returned.
                if (!String.IsNullOrEmpty(applicationTransactionId))
                    items = items.Where(tl => tl.application_transaction_id == applicationTransactionId);
                // "Last" means the highest tx_log_id, not the newest timestamp; the result is null
                // when nothing matches. TransactionTracker compares this entry's timestamp against
                // its time limit.
                return items.OrderByDescending(tl => tl.tx_log_id).FirstOrDefault();
            }
            finally
            {
                Context.transaction_log_tab.MergeOption = prevSetting;
            }
        }

        public void Insert(TransactionLog log)
        {
            // With a null log nothing is added, yet SaveChanges still commits whatever else is
            // pending in the context.
            if (log != null)
                Context.transaction_log_tab.AddObject(log);
            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Detaching removes the failed entity so that a later SaveChanges on the same
                // context does not try to insert it again; throw then rethrows the original
                // exception.
                if (log != null)
                    Context.transaction_log_tab.Detach(log);
                throw;
            }
        }

        public void Insert(IEnumerable<TransactionLog> logs)
        {
            if (logs != null)
                foreach (var log in logs)
                    Context.transaction_log_tab.AddObject(log);
            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Every entry in logs is detached on failure, so none of the batch stays pending.
                if (logs != null)
                    foreach (var log in logs)
                        Context.transaction_log_tab.Detach(log);
                throw;
            }
        }

        public int DeleteOldLogs(DateTime beforeUtc)
        {
            int deleteCount = 0;
            while (true)
            {
                // Entities are loaded tracked because DeleteObject needs them attached. Each pass
                // takes up to 5000 old rows, newest first, deletes and saves them, and the loop
                // ends when a query finds none. For example, 12,000 old rows give passes of 5000,
                // 5000 and 2000, then an empty one, and the method returns 12000.
                var done = Context.transaction_log_tab.Where(tl => tl.timestamp < beforeUtc).OrderByDescending(tl => tl.timestamp).Take(5000).ToList();
                if (!done.Any())
                    return deleteCount;
                foreach (var log in done)
                {
                    Context.transaction_log_tab.DeleteObject(log);
                    deleteCount++;
                }
                // Saving once per batch limits how many entities are pending in the context at one
                // time.
                Context.SaveChanges();
            }
        }
    }
}
