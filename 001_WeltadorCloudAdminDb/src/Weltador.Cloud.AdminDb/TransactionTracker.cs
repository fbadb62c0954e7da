using System;
using System.Data.SqlClient;

using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.AdminDb
{
    /// <summary>
    /// Writes rows to the transaction log from the client details held by the base class. Database
    /// failures while writing are absorbed.
    /// </summary>
    public class TransactionTracker : TransactionTrackerBase
    {
        private const string DefaultTransactionDescription = "Start of new 24 hour usage period";

        /// <summary>
        /// A null txName is stored as the default description. All other fields are copied from the
        /// base class properties at call time.
        /// </summary>
        private TransactionLog CreateLogEntry(string txName, string applicationTransactionId, DateTime utcNow)
        {
            TransactionLog newLog = TransactionLog.CreateTransactionLog(0, utcNow, Username, ClientApplicationName, ClientApplicationId, ClientOS, txName ?? DefaultTransactionDescription, SystemId);
            newLog.application_version = ClientApplicationVersion;
            newLog.application_transaction_id = applicationTransactionId;
            newLog.platform_version = ClientOSVersion;
            newLog.vendor_id = Vendor;
            newLog.client_vendor_id = ClientVendor;
            newLog.resource = Resource;
            newLog.cloud_application_version = CloudApplicationVersion;
            return newLog;
        }

        protected virtual void SetCloudTransactionCompleted(TransactionLogDataSource ds, TransactionLog log)
        {
            try
            {
                ds.Insert(log);
            }
            catch (Exception ex)
            {
                // Only failures whose root cause is a SqlException are absorbed, so an unreachable
                // database does not fail the caller. Any other exception is rethrown with its
                // stack trace intact.
                if (!(ex.GetBaseException() is SqlException))
                    throw;
                // Absorb any database errors (i.e. service not available)
                return;
            }
        }

        /// <summary>
        /// Start a new Transaction and add a new row in the transaction_log_tab
        /// </summary>
        /// <param name="txName">Name of the transaction. Use this to identify the nature of the transaction</param>
        public override void SetCloudTransactionCompleted(string txName)
        {
            SetCloudTransactionCompleted(new TransactionLogDataSource(), CreateLogEntry(txName, null, CloudadminDataSource.NowUtc));
        }

        public override void SetCloudTransactionCompleted(string txName, TimeSpan timeLimit)
        {
            TransactionLogDataSource ds = new TransactionLogDataSource();
            // The time is read once, so the gap check and the stored timestamp use the same value.
            DateTime currentTime = CloudadminDataSource.NowUtc;
            TransactionLog last = ds.GetLastTransaction(SystemId, ClientApplicationName, Username, null);
            // A row is written when there is no earlier entry or the gap is strictly greater than
            // timeLimit. With a 24 hour limit and a last entry at 08:00, a call at 08:00 the next
            // day is skipped and one at 08:01 is written.
            if ((last == null) || ((currentTime - last.timestamp) > timeLimit))
                SetCloudTransactionCompleted(ds, CreateLogEntry(txName, null, currentTime));
        }

        /// <summary>
        /// Start a new Transaction and add a new row in the transaction_log_tab
        /// </summary>
        /// <param name="txName">Name of the transaction. Use this to identify the nature of the transaction</param>
        /// <param name="applicationTransactionId">Transaction Id sent by the client application</param>
        public override void SetCloudTransactionCompleted(string txName, string applicationTransactionId)
        {
            TransactionLogDataSource ds = new TransactionLogDataSource();
            TransactionLog last = ds.GetLastTransaction(SystemId, ClientApplicationName, Username, applicationTransactionId);
            // A row is written only when no earlier entry is found for this
            // applicationTransactionId, so a repeated id is logged once.
            if (last == null)
                SetCloudTransactionCompleted(ds, CreateLogEntry(txName, applicationTransactionId, CloudadminDataSource.NowUtc));
        }

        /// <summary>
        /// Start a new Transaction and add a new row in the transaction_log_tab (if time limit exceeded)
        /// </summary>
        /// <param name="txName">Name of the transaction. Use this to identify the nature of the transaction</param>
        /// <param name="applicationTransactionId">Transaction Id sent by the client application</param>
        public override void SetCloudTransactionCompleted(string txName, string applicationTransactionId, TimeSpan timeLimit)
        {
            TransactionLogDataSource ds = new TransactionLogDataSource();
            DateTime currentTime = CloudadminDataSource.NowUtc;
            TransactionLog last = ds.GetLastTransaction(SystemId, ClientApplicationName, Username, applicationTransactionId);
            // An id seen before is logged again only after more than timeLimit has passed since
            // its last entry.
            if ((last == null) || ((currentTime - last.timestamp) > timeLimit))
                SetCloudTransactionCompleted(ds, CreateLogEntry(txName, applicationTransactionId, currentTime));
        }

    }
}
