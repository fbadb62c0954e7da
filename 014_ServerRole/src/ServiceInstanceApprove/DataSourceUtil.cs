using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Base;
using Weltador.Cloud.Production;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    /// <summary>
    /// This class has all the extensions on DataSource classes so that the TouchServerConsole has no implementation related to the DataSources.
    /// </summary>
    public static class DataSourceUtil
    {
        /// <summary>
        /// Gets the a list of InstanceAppApprovalConfiguration items for the current TouchServerConsole.
        /// </summary>
        /// <returns>A list of InstanceAppApprovalConfiguration items for the current TouchServerConsole.</returns>
        public static IEnumerable<InstanceAppApprovalConfiguration> Select(string systemID)
        {
            // systemID must name an existing service instance, since instance is used below
            // without a null check.
            var instance = ProductionStorageUtil.GetServiceInstance(systemID);
            // This is a deferred query, so each Count below runs it again against the table rather
            // than a cached list.
            var items_from_db = CloudadminDataSource.Context.instance_app_approval_configuration_tab.Where(item => item.service_instance_id == instance.service_instance_id);
            // Rows added after this line are not saved; they exist only in the returned list until
            // passed to Update.
            List<InstanceAppApprovalConfiguration> items = items_from_db.ToList();

            // Add only device approval enabled CloudApps ...
            foreach (CloudApp app in new CloudAppDataSource().GetDeviceApprovalEnabledApps())
            {
                if (items_from_db.Count(iaac => iaac.app_name == app.app_name) == 0)    // ...that are not yet present in DB
                    items.Add(new InstanceAppApprovalConfiguration
                    {
                        service_instance_id = instance.service_instance_id,
                        app_name = app.app_name
                    });
            }

            foreach (App app in AppManager.Instance.Apps.Where(a => a.DeviceRegisterEnabled))
            {
                // Checking items as well keeps an app returned by both sources from being listed
                // twice.
                if (items_from_db.Count(iaac => iaac.app_name == app.Name) == 0 &&
                    !items.Any(x => x.app_name == app.Name))    // ...that are not yet present in DB
                    items.Add(new InstanceAppApprovalConfiguration
                    {
                        service_instance_id = instance.service_instance_id,
                        app_name = app.Name
                    });
            }

            return items;
        }			// Select

        /// <summary>
        /// Updates the given InstanceAppApprovalConfiguration entry.
        /// </summary>
        /// <param name="instanceAppApprovalConfiguration">The given InstanceAppApprovalConfiguration entry.</param>
        public static void Update(InstanceAppApprovalConfiguration instanceAppApprovalConfiguration)
        {
            ProductionStorageUtil.SaveInstanceAppApprovalConfiguration(instanceAppApprovalConfiguration);
        }
    }
}
