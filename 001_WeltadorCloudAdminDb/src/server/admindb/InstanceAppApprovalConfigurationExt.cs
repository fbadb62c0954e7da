/*
 * Joins service instance id and app name with '^' into a cache key: 42 and Foo give 42^Foo.
 */
namespace Weltador.Cloud.AdminDb
{
    public static class InstanceAppApprovalConfigurationExt
    {
        public static string FormatCacheKey(this InstanceAppApprovalConfiguration instanceAppApprovalConfiguration)
        {
            return string.Format("{0}^{1}",instanceAppApprovalConfiguration.service_instance_id,instanceAppApprovalConfiguration.app_name);
        }
    }
}
