/*
 * Reads and writes the per-instance app configuration rows that tie a service instance to an app
 * name and version, with enabled and admin-enabled flags. Most lookups by system id join the
 * configuration table to the service instance table on service_instance_id and filter on
 * cloud_installation_id. The neighbour-version methods fetch the selected row with Get, then scan
 * the sorted list from GetEnabledAppVersions and return its first match. Rows written through this
 * class's Insert and Update pass through ApproveVendor when enabled is set. ApproveVendor
 * registers the app's vendor for the instance's service order if it is not yet registered.
 */
namespace Weltador.Cloud.AdminDb
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    public class InstanceAppConfigurationDataSource : CloudadminDataSource
    {
        public InstanceAppConfigurationDataSource():base()
        {
        }

        /// <summary>
        /// Maps a system id to its service instance id. First throws InvalidOperationException when
        /// no service instance has that cloud_installation_id, so Insert fails before it builds a
        /// row.
        /// </summary>
        int GetInstanceId(string systemId)
        {
            return Context.service_instance_tab.Where(si => si.cloud_installation_id == systemId).First().service_instance_id;          
        }

        public IEnumerable<InstanceAppConfiguration> Select()
        {
            // Materialises the whole table into a list, so every row is loaded at once.
            return Context.instance_app_configuration_tab.Select(si => si).ToList<InstanceAppConfiguration>();
        }

        
        public IEnumerable<InstanceAppConfiguration> SelectInstanceApps(int instanceId)
        {
            // Same filter as SelectForInstance: all rows of one service instance, returned as a
            // list.
            return Context.instance_app_configuration_tab.Where(si => si.service_instance_id == instanceId).ToList<InstanceAppConfiguration>();
        }

        /// <summary>
        /// Get a sorted list with the most recent version first of enabled versions of the CloudApp packages
        /// </summary>
        public List<InstanceAppConfiguration> GetEnabledAppVersions(string appName, string systemID)
        {
            try
            {
                // The join keeps only configuration rows whose service instance matches systemID,
                // then keeps those with this app name and enabled set. admin_enabled is not
                // checked here.
                var dbResult = Context.instance_app_configuration_tab.Join(Context.service_instance_tab,
                iac => iac.service_instance_id,
                si => si.service_instance_id,
                (iac, si) => new { iac, si })
                .Where(h => h.si.cloud_installation_id == systemID && h.iac.app_name == appName && h.iac.enabled == true)
                .Select(h => h.iac).ToList<InstanceAppConfiguration>();

                // List.Sort uses the default comparer of InstanceAppConfiguration, so the order
                // the neighbour-version methods rely on comes from that type's comparison.
                dbResult.Sort();
                return dbResult;
            }
            catch (Exception ex)
            {
                // On any query failure the error is traced and null is returned instead of an
                // empty list.
                System.Diagnostics.Trace.TraceError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns previous enabled InstanceAppConfiguration for a specific instance that has a lower major version
        /// </summary>
        public InstanceAppConfiguration GetPrevEnabledMajorVersion(string appName, string version, string systemId)
        {
            // Only Major is compared. The first enabled row with a smaller Major in sorted order
            // is returned, or null when there is none.
            InstanceAppConfiguration selectedAppConfiguration = Get(appName, version, systemId);
            return GetEnabledAppVersions(appName, systemId)
                .Where(av => av.Major < selectedAppConfiguration.Major).ToList()
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns successor enabled InstanceAppConfiguration for a specific instance that has a higher major version
        /// </summary>
        public InstanceAppConfiguration GetSuccEnabledMajorVersion(string appName, string version, string systemId)
        {
            // Same scan as the previous method with the comparison reversed: the first enabled row
            // in sorted order whose Major is larger.
            InstanceAppConfiguration selectedAppConfiguration = Get(appName, version, systemId);
            return GetEnabledAppVersions(appName, systemId)
                .Where(av => av.Major > selectedAppConfiguration.Major).ToList()
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns previous enabled InstanceAppConfiguration for a specific instance that has the same major version and a lower minor/revision version
        /// </summary>
        public InstanceAppConfiguration GetPrevEnabledMinorVersion(string appName, string version, string systemId)
        {
            // Example: with the selected row at Major 2, Minor 3, Revision 5, enabled rows 2.3.4
            // and 2.1.9 qualify, while 2.3.5 itself, 2.4.0 and 3.0.0 do not. The first qualifying
            // row in sorted order is returned.
            InstanceAppConfiguration selectedAppConfiguration = Get(appName, version, systemId);
            return GetEnabledAppVersions(appName, systemId)
                .Where(av => av.Major == selectedAppConfiguration.Major &&
                           ((av.Minor < selectedAppConfiguration.Minor) ||
                           (av.Minor == selectedAppConfiguration.Minor && av.Revision < selectedAppConfiguration.Revision))).ToList()
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns successor enabled InstanceAppConfiguration for a specific instance that has the same major version and a higher minor/revision version
        /// </summary>
        public InstanceAppConfiguration GetSuccEnabledMinorVersion(string appName, string version, string systemId)
        {
            // Mirror of the previous filter with greater-than tests. For Major 2, Minor 3,
            // Revision 5, rows 2.3.6 and 2.4.0 qualify but 3.0.0 does not.
            InstanceAppConfiguration selectedAppConfiguration = Get(appName, version, systemId);
            return GetEnabledAppVersions(appName, systemId)
                .Where(av => av.Major == selectedAppConfiguration.Major &&
                           ((av.Minor > selectedAppConfiguration.Minor) ||
                           (av.Minor == selectedAppConfiguration.Minor && av.Revision > selectedAppConfiguration.Revision))).ToList()
                .FirstOrDefault();
        }

        public IEnumerable<InstanceAppConfiguration> SelectForSystemId(string systemId )
        {
            try
            {
                // Returns every configuration of the installation regardless of its flags. Any
                // exception yields null.
                var dbResult = Context.instance_app_configuration_tab.Join(Context.service_instance_tab,
                iac => iac.service_instance_id,
                si => si.service_instance_id,
                (iac, si) => new { iac, si })
                .Where(h => h.si.cloud_installation_id == systemId)
                .Select(h => h.iac).ToList<InstanceAppConfiguration>();
                return dbResult;
            }
            catch (Exception )
            {
                return null;
            }
        }
        
        /// <summary>
        /// Selects app configurations for a specified systemId that have been updated at or after the time specified.
        /// </summary>
        public IEnumerable<InstanceAppConfiguration> SelectUpdatedConfigurations(string systemId, DateTime updatedAfter)
        {
            try
            {
                // The lower bound is inclusive, so a row stamped exactly at updatedAfter is
                // returned again. Update sets updated to NowUtc on each save.
                var dbResult = Context.instance_app_configuration_tab.Join(Context.service_instance_tab,
                iac => iac.service_instance_id,
                si => si.service_instance_id,
                (iac, si) => new { iac, si })
                .Where(h => h.iac.updated >= updatedAfter)
                .Where(h => h.si.cloud_installation_id == systemId)
                .Select(h => h.iac).ToList<InstanceAppConfiguration>();

                return dbResult;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Get a specified (SystemId) InstanceApplication By app_name and version
        /// </summary>
        public InstanceAppConfiguration Get(string appName, string version, string systemId)
        {
            try
            {
                // Returns the first row matching name, version and installation. It returns null
                // when nothing matches or the query throws, and Exist relies on that null.
                var res = Context.instance_app_configuration_tab.Join(Context.service_instance_tab,
                iac => iac.service_instance_id,
                si => si.service_instance_id,
                (iac, si) => new { iac, si })
                .Where(h => h.iac.app_name == appName && h.iac.version == version && h.si.cloud_installation_id == systemId)
                .Select(h => h.iac)
                .FirstOrDefault();

                return res;
            }
            catch (Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Get a specified (ServiceInstanceId) InstanceApplication By app_name and version
        /// </summary>
        public InstanceAppConfiguration Get(string appName, string version, int serviceInstanceId)
        {
            try
            {
                // Same lookup keyed directly by service instance id, so no join is needed.
                return Context.instance_app_configuration_tab.Where(si => si.app_name==appName && si.version==version && si.service_instance_id==serviceInstanceId).FirstOrDefault();
            }
            catch (Exception )
            {
                return null;
            }
        }

        public InstanceAppConfiguration Get2(string appName, string version, int serviceInstanceId)
        {
            // Saves the table's merge option so it can be put back after the query.
            var prev = Context.instance_app_configuration_tab.MergeOption;
            // With NoTracking the returned object is not tracked by the context, so edits to it
            // are not picked up by a later SaveChanges.
            Context.instance_app_configuration_tab.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            try
            {
                return Context.instance_app_configuration_tab.Where(si => si.app_name == appName && si.version == version && si.service_instance_id == serviceInstanceId).FirstOrDefault();
            }
            finally
            {
                // Restored in finally so a failing query does not leave later queries on this
                // table untracked.
                Context.instance_app_configuration_tab.MergeOption = prev;
            }
        }

        /// <summary>
        /// Set "admin_enabled" flag of all instances of an InstanceCloudApp version
        /// </summary>
        public bool SetAdminEnableFlag(string appName, string version, bool enable, bool disableEnabledVersion = false)
        {
            try
            {
                // The query already skips rows whose flag equals enable. It covers every instance
                // that has this name and version, across all systems.
                foreach (InstanceAppConfiguration iapp in Context.instance_app_configuration_tab.Where(si => si.app_name == appName && si.version == version && si.admin_enabled != enable).ToList<InstanceAppConfiguration>())
                {
                    if (enable != iapp.admin_enabled)
                    {
                        // Enabling always applies. Disabling applies only with
                        // disableEnabledVersion, because a row that reaches here with enable false
                        // has admin_enabled true. Example: enable false with disableEnabledVersion
                        // false leaves the row unchanged.
                        if (enable == true || iapp.admin_enabled == false || (iapp.admin_enabled == true && disableEnabledVersion))
                        {
                            // Only modify the record if the admin_enable flag has changed
                            iapp.admin_enabled = enable;
                            // Goes through this class's Update, which stamps updated and runs
                            // ApproveVendor for rows with enabled set.
                            Update(iapp);
                        }
                    }
                }
                // Returns true even when no row changed. Returns false as soon as any row throws,
                // after earlier rows have already gone through Update.
                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }

        public bool Exist(string appName, string version, string systemId)
        {
            return Get(appName, version, systemId) != null;
        }

        public IEnumerable<InstanceAppConfiguration> SelectForInstance(int serviceInstanceId)
        {
            return Context.instance_app_configuration_tab.Where(si => si.service_instance_id == serviceInstanceId).ToList<InstanceAppConfiguration>();
        }
        
        public InstanceAppConfiguration Insert(string appName, string version, string systemId, string configuration, bool enabled = true)
        {
            int instanceId = GetInstanceId(systemId);
             // Set values to make instance unique
            InstanceAppConfiguration iac = new InstanceAppConfiguration
                {
                      service_instance_id = instanceId
                    , app_name = appName
                    , version = version
                    , configuration = configuration
                    , updated = NowUtc
                    , enabled = enabled
                    , admin_enabled = true  // by default enabled
                    , mandatory_tfa = false // by default
                };
            
            // New rows start admin-enabled and without mandatory TFA. Going through Insert
            // registers the vendor when enabled is true.
            Insert(iac);
            return iac;
        }

        public bool Update(InstanceAppConfiguration record)
        {
            // Vendor approval is done before the row itself is written.
            if (record.enabled)
            {
                ApproveVendor(record);
            }
            record.updated = NowUtc;

            return base.Update(record);
        }

        public bool Insert(InstanceAppConfiguration record)
        {
            if (record.enabled)
            {
                ApproveVendor(record);
            }
            return base.Insert(record);
        }

        public void Insert2(InstanceAppConfiguration iac)
        {
            if (iac != null)
            {
                // A null argument is allowed; then SaveChanges only writes whatever changes the
                // context already holds.
                Context.instance_app_configuration_tab.AddObject(iac);
            }
            try
            {
                Context.SaveChanges();
            }
            catch (Exception )
            {
                if (iac != null)
                {
                    // Detaching the failed object keeps it from being submitted again by the next
                    // SaveChanges on this context. The exception is then rethrown to the caller.
                    Context.instance_app_configuration_tab.Detach(iac);
                }
                throw;
            }
        }
        /// <summary>
        /// Approved Vendior is automaticaly registered when SystemApplication is enabled
        /// </summary>
        static private void ApproveVendor(InstanceAppConfiguration record)
        {            
            // Each call builds its own data-source objects to look up the app by name and the
            // service instance by id.
            CloudAppDataSource cads = new CloudAppDataSource();
            CloudApp app = cads.Select(record.app_name);

            ServiceInstanceDataSource sids = new ServiceInstanceDataSource();
            ServiceInstance si = sids.Get(record.service_instance_id);

            CustomerApprovedVendorDataSource cavs = new CustomerApprovedVendorDataSource();
            // There is one approved-vendor row per pair of service order and vendor. It is
            // inserted only when absent, so repeat calls add nothing.
            if (!cavs.Exist(si.service_order_id, app.vendor_id))
            {
                CustomerApprovedVendor cav = new CustomerApprovedVendor()
                {
                    service_order_id = si.service_order_id,
                    vendor_id = app.vendor_id
                };
                cavs.Insert(cav);
            }
        }

        public void AddAppVersionToInstance(CloudAppVersion appVersion, ServiceInstance si)
        {
            // Existence is checked by installation id and version, so a version already assigned
            // to the instance is skipped.
            if (!Exist(appVersion.app_name, appVersion.version, si.cloud_installation_id))
            {
                try
                {                    
                    // The row is added disabled, so Insert does not call ApproveVendor. Any
                    // exception from the insert is ignored.
                    InstanceAppConfiguration iapp = new InstanceAppConfiguration()
                    {
                        service_instance_id = si.service_instance_id,
                        app_name = appVersion.app_name,
                        version = appVersion.version,
                        configuration = null,
                        updated = NowUtc,
                        enabled = false,
                        admin_enabled = true,
                        mandatory_tfa = false
                    };
                    Insert(iapp);
                }
                catch 
                {
                }
            } 
        }
    }
}
