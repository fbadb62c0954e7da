/*
 * Builds three LINQ queries over the cloudadmin tables inside OnContextCreated and passes each one
 * to SetDefiningQuery under a view name. transaction_log attaches each log entry's customer by
 * joining its installation to a service instance and then to a service order.
 * transaction_log_summary groups that joined set and counts the entries. customer_app_info adds
 * the service order and installation to each app configuration.
 */
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    /// <summary>
    /// The views of the cloudadmin database (the DefiningQuery entity sets of the model).
    /// </summary>
    public partial class cloudadminEntities
    {
        /// <summary>
        /// Each query is passed as a lambda, so nothing is queried here; the body runs only where
        /// the other part of the class calls this hook.
        /// </summary>
        partial void OnContextCreated()
        {
            // View transaction_log: each transaction log entry with the system's customer.
            SetDefiningQuery("transaction_log", () =>
                from log in transaction_log_tab
                join si in service_instance_tab on log.cloud_installation_id equals si.cloud_installation_id
                join so in service_order_tab on si.service_order_id equals so.service_order_id
                select new TransactionLogView
                {
                    // Both joins are inner joins: a log entry whose installation has no service
                    // instance, or whose instance has no order, is dropped, and an installation
                    // matching two instances yields the entry twice.
                    tx_log_id = log.tx_log_id,
                    timestamp = log.timestamp,
                    user_id = log.user_id,
                    application_name = log.application_name,
                    application_id = log.application_id,
                    client_platform = log.client_platform,
                    transaction_desc = log.transaction_desc,
                    cloud_installation_id = log.cloud_installation_id,
                    application_version = log.application_version,
                    application_transaction_id = log.application_transaction_id,
                    platform_version = log.platform_version,
                    vendor_id = log.vendor_id,
                    client_vendor_id = log.client_vendor_id,
                    resource = log.resource,
                    cloud_application_version = log.cloud_application_version,
                    weltador_customer_id = so.weltador_customer_id,
                    weltador_customer_name = so.weltador_customer_name
                });

            // View transaction_log_summary: number of transactions per application, customer and vendor.
            SetDefiningQuery("transaction_log_summary", () =>
                from log in transaction_log
                group log by new { log.application_name, log.weltador_customer_id, log.weltador_customer_name, log.vendor_id, log.client_vendor_id } into g
                select new TransactionLogSummary
                {
                    // Rows fall into one group only when all five key values match; for example,
                    // two entries for one application and customer but different vendor_id give
                    // two rows with a count of 1 each.
                    application_name = g.Key.application_name,
                    weltador_customer_id = g.Key.weltador_customer_id,
                    weltador_customer_name = g.Key.weltador_customer_name,
                    vendor_id = g.Key.vendor_id,
                    client_vendor_id = g.Key.client_vendor_id,
                    transaction_count = g.Count()
                });

            // View customer_app_info: the app versions configured for each system of a customer.
            SetDefiningQuery("customer_app_info", () =>
                from iac in instance_app_configuration_tab
                join si in service_instance_tab on iac.service_instance_id equals si.service_instance_id
                select new CustomerAppInfo
                {
                    // An inner join, so a configuration whose service_instance_id matches no
                    // service instance is left out of the view.
                    service_instance_id = iac.service_instance_id,
                    app_name = iac.app_name,
                    version = iac.version,
                    service_order_id = si.service_order_id,
                    cloud_installation_id = si.cloud_installation_id,
                    enabled = iac.enabled,
                    admin_enabled = iac.admin_enabled,
                    mandatory_tfa = iac.mandatory_tfa
                });
        }
    }
}
