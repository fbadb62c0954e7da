/*
 * Reads, adds and removes rows of user_authentication_tab through the inherited Context. Get runs
 * an untracked query and puts the set's merge option back afterwards. Insert and Delete save at
 * once and detach the entity when saving fails, so the shared Context is not left holding a stale
 * entry. DeleteAll builds a filtered query and deletes the matching rows in batches. Because Get
 * returns untracked objects, they must be attached before changes are saved, which Delete does on
 * its own.
 */
using System.Data;
using System.Data.Objects;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    public class UserAuthenticationDataSource : CloudadminDataSource
    {
        /// <summary>
        /// Gets a user authentication
        /// </summary>
        public UserAuthentication Get(int serviceInstanceID, string appName, string userName, string deviceID)
        {
            // The earlier merge option is kept so that the finally block can restore it for later
            // queries on this set.
            var prev = Context.user_authentication_tab.MergeOption;
            Context.user_authentication_tab.MergeOption = MergeOption.NoTracking;
            try
            {
                return (from ua in Context.user_authentication_tab
                        where ua.service_instance_id == serviceInstanceID && ua.app_name == appName && ua.user_id == userName && ua.device_id == deviceID
                        select ua).FirstOrDefault();
            }
            finally
            {
                Context.user_authentication_tab.MergeOption = prev;
            }
        }

        /// <summary>
        /// Attaches an existing UserAuthentication POCO to the context.
        /// </summary>
        public void Attach(UserAuthentication ua)
        {
            Context.user_authentication_tab.Attach(ua);
        }

        /// <summary>
        /// Inserts a new UserAuthentication POCO into the context.
        /// </summary>
        public void Insert(UserAuthentication ua)
        {
            // With a null ua, SaveChanges still runs and saves any other pending changes in
            // Context.
            if (ua != null)
            {
                Context.user_authentication_tab.AddObject(ua);            
            }
            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Detaching the failed added object stops later SaveChanges calls on the shared
                // Context from trying to insert it again.
                if (ua != null)
                {
                    Context.user_authentication_tab.Detach(ua);
                }
                throw;
            }
        }

        /// <summary>
        /// Deletes a UserAuthentication POCO from the context.
        /// </summary>  
        public void Delete(UserAuthentication ua)
        {
            // Objects from Get arrive detached, and DeleteObject needs a tracked entity.
            if (ua.EntityState == EntityState.Detached)
            {
                Context.user_authentication_tab.Attach(ua);
            }
            Context.user_authentication_tab.DeleteObject(ua);
            try
            {
                Context.SaveChanges();
            }
            catch (OptimisticConcurrencyException)
            {
                // A concurrency exception is swallowed and the pending delete is dropped; any
                // other exception propagates and leaves ua marked Deleted.
                Context.user_authentication_tab.Detach(ua);
            }
        }

        /// <summary>
        /// Removes authentication details for the specified parameters
        /// </summary>
        public int DeleteAll(string systemID, string appName, string userName, string deviceID)
        {
            var q = Context.user_authentication_tab.Select(ua => ua);
            
            // A null or empty filter adds no condition, so when all four are empty every row is
            // deleted.
            if (!string.IsNullOrEmpty(systemID))
            {
                q = from q2 in q
                    join si in Context.service_instance_tab on q2.service_instance_id equals si.service_instance_id
                    where si.cloud_installation_id == systemID
                    select q2;
            }

            if (!string.IsNullOrEmpty(appName))
            {
                q = q.Where(q2 => q2.app_name == appName);
            }

            if (!string.IsNullOrEmpty(userName))
            {
                q = q.Where(q2 => q2.user_id == userName);
            }

            if (!string.IsNullOrEmpty(deviceID))
            {
                q = q.Where(q2 => q2.device_id == deviceID);
            }

            // Repeatedly fetch subsets of up to 5000 rows
            // and delete all rows in the subsets until
            // no more rows are fetched.

            int rows = 0;
            while (true)
            {
                // Each pass runs the query again, and rows saved as deleted no longer match. For
                // example, 12000 rows give batches of 5000, 5000 and 2000, then an empty batch,
                // and the method returns 12000.
                var del = q.Take(5000).ToList();
                if (!del.Any())
                    return rows;

                foreach (var d in del)
                {
                    Context.user_authentication_tab.DeleteObject(d);
                    rows++;
                }

                Context.SaveChanges();
            }
        }
    }
}
