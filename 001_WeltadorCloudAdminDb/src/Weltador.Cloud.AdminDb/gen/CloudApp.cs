/*
 * Queries and changes app rows through the shared per-thread Context inherited from
 * CloudadminDataSource, so tracked apps are shared with other data sources on the same thread.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    public class CloudAppDataSource : CloudadminDataSource
    {

        public List<CloudApp> Select()
        {
            return Context.app_tab.Select(so => so).ToList();
        }

        public List<CloudApp> SelectByVendor(String vendor_id)
        {
            return Context.app_tab.Where(so => so.vendor_id == vendor_id).ToList();
        }


        public CloudApp Select(String appName)
        {
            return Get(appName);
        }


        public CloudApp Get(String appName)
        {
            // FirstOrDefault returns null when no app has that name.
            return Context.app_tab.Where(so => so.app_name == appName).FirstOrDefault();
        }


        public IEnumerable<CloudApp> GetDeviceApprovalEnabledApps()
        {
            return Context.app_tab.Where(so => so.app_name == "Sales Companion").ToList();
        }


        /// <summary>
        /// Like Get, but the app is read without tracking. The old merge option is restored in
        /// finally, even if the query throws.
        /// </summary>
        public CloudApp Get2(String appName)
        {
            MergeOption oldMergeOption = Context.app_tab.MergeOption;

            Context.app_tab.MergeOption = MergeOption.NoTracking;

            try
            {
                return Context.app_tab.Where(so => so.app_name == appName).FirstOrDefault();
            }
            finally
            {
                Context.app_tab.MergeOption = oldMergeOption;
            }
        }


        public void Insert2(CloudApp app)
        {
            // With a null app, SaveChanges still runs and saves whatever else is pending in the
            // shared context.
            if (app != null)
            {
                Context.app_tab.AddObject(app);
            }

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Detaching on failure stops the rejected app from being tried again by the next
                // SaveChanges on this thread, and the bare throw keeps the original stack.
                if (app != null)
                {
                    Context.app_tab.Detach(app);
                }

                throw;
            }
        }

        public void Attach(CloudApp app)
        {
            Context.app_tab.Attach(app);
        }

        public void Detach(CloudApp app)
        {
            Context.app_tab.Detach(app);
        }
    }
}
