/*
 * Looks up instance app approval configuration rows by service instance id and app name. Exists
 * compares only those two fields of the given object; Get returns the first match or null when
 * none exists.
 */
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    public class InstanceAppApprovalConfigurationDataSource : CloudadminDataSource
    {
        public bool Exists(InstanceAppApprovalConfiguration instanceAppApprovalConfiguration)
        {
            return (from iac in Context.instance_app_approval_configuration_tab
                    where
                    iac.service_instance_id == instanceAppApprovalConfiguration.service_instance_id &&
                    iac.app_name == instanceAppApprovalConfiguration.app_name
                    select iac).Any();
        }

        public InstanceAppApprovalConfiguration Get(int serviceInstanceID, string appName)
        {
            return (from iac in Context.instance_app_approval_configuration_tab
                    where
                    iac.service_instance_id == serviceInstanceID &&
                    iac.app_name == appName
                    select iac).FirstOrDefault<InstanceAppApprovalConfiguration>();
        }
    }
}
