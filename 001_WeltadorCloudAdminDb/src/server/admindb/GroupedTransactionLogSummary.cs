/*
 * Holds one grouped transaction log row: application, customer, service type, two vendor ids and a
 * transaction count.
 */
namespace Weltador.Cloud.AdminDb
{
    public class GroupedTransactionLogSummary
    {
        public string application_name { get; set; }
        public string weltador_customer_name { get; set; }
        public string service_type { get; set; }

        public string vendor_id { get; set; }
        public string client_vendor_id { get; set; }
        public int transaction_count{ get; set; }
    }
}
