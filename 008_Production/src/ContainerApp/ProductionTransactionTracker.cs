/*
 * Writes a usage log entry for the service instance when a finished transaction starts a new usage
 * period, judged by the time since the user's last recorded transaction.
 */
using System;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.AdminDb;

namespace Weltador.Cloud.Production
{
    public class OnPremiseTransactionTracker : TransactionTrackerBase
    {
        public override void SetCloudTransactionCompleted(string txName, TimeSpan timeLimit)
        {
            var lastTx = ServiceOrderHandler.GetLastTransaction(SystemId, ClientApplicationName, Username, null);
            // A new period starts when there is no earlier transaction or the last one is older
            // than timeLimit; for example, with a one-hour limit, a last transaction two hours ago
            // triggers the entry.
            if (lastTx == null || DateTime.UtcNow - lastTx.timestamp > timeLimit)
            {
                //Request usage log
                TransactionLogDataSource.CreateLogEntry(this, ProductionStorageUtil.GetServiceInstance(SystemId).service_instance_id, "Start of new 24 hour usage period", null);
            }
        }


    }
}
