/*
 * Extends the transaction tracker so that, when TestSystem is 0, completing a transaction first
 * calls DecrementOrder for the log's installation at the truncated local time, and only then runs
 * the base completion.
 */
namespace Weltador.Cloud.AdminDb
{
    public class CloudTransactionTracker : TransactionTracker
    {
        public CloudTransactionTracker()
        {
            
        }

        protected override void SetCloudTransactionCompleted(TransactionLogDataSource ds, TransactionLog log)
        {
            if (TestSystem == 0)
            {
                TransactionOrderDataSource ts = new TransactionOrderDataSource();
                ts.DecrementOrder(log.cloud_installation_id, CloudadminDataSource.Now);
            }

            base.SetCloudTransactionCompleted(ds, log);
        }

    }
}
