/*
 * Reads and registers admin-management rows with its own cloudadminEntities rather than the shared
 * per-thread context. Each query method opens a fresh context into mContext inside a using block,
 * so results are materialized before that context is disposed. RegisterCandidate calls Get before
 * it inserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    public class CloudAdminManagementDataSource : IDisposable
    {
        protected cloudadminEntities mContext;

        public CloudAdminManagementDataSource()
        {
            mContext = new cloudadminEntities();
        }

        public CloudAdminManagementDataSource(cloudadminEntities context)
        {
            this.mContext = context;
        }

        public void Dispose()
        {
            if (mContext != null)
            {
                mContext.Dispose();
                mContext = null;
            }
        }

        public IEnumerable<CloudAdminManagement> Select()
        {
            // ToList runs the query before the using block disposes the context.
            using (mContext = new cloudadminEntities())
            {
                return mContext.cloud_admin_management_tab.Select(si => si).ToList();
            }
        }


        public CloudAdminManagement Get(string userId)
        {
            using (mContext = new cloudadminEntities())
            {
                var result = mContext.cloud_admin_management_tab.Where(si => si.ID == userId);

                // Requiring Count() == 1 means that both zero matches and duplicate IDs return
                // null. When there is exactly one match, First fetches it again.
                if (result != null && result.Count() == 1)
                {
                    CloudAdminManagement managementRecord = result.First();
                    if(managementRecord.vendor_id != null)
                    {
                        var vendorName = managementRecord.Vendor.name;
                    }
                    return result.First();
                }
            }

            return null;
        }

        public bool RegisterCandidate(string liveID, string name, string email)
        {
            // An existing ID returns false without writing anything.
            if(Get(liveID) != null)
            {
                return false;
            }

            // Attaching and then marking the object Added makes SaveChanges insert it, with
            // allowed_access starting at 0.
            using (mContext = new cloudadminEntities())
            {
                CloudAdminManagement candidate = new CloudAdminManagement();
                candidate.ID = liveID;
                candidate.full_name = name;
                candidate.email = email;
                candidate.allowed_access = 0;
                
                mContext.cloud_admin_management_tab.Attach(candidate);
                mContext.ObjectStateManager.ChangeObjectState(candidate, System.Data.EntityState.Added);
                mContext.SaveChanges();
            }
            return true;
        }

    }
}
