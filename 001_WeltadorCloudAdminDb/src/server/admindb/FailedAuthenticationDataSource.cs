/*
 * Records failed logins per system and user, counts them within a time window, lists users who
 * reach a failure threshold, and purges failures. Both delete methods work in batches of 5000
 * rows, newest first, deleting and saving each batch before querying again until a query comes
 * back empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    public class FailedAuthenticationDataSource: CloudadminDataSource
    {
        public int GetFailureCount(string systemID, string userName, DateTime afterUtc)
        {
            return (from fa in Context.failed_authentication_tab
                where fa.SystemID == systemID
                       && fa.UserName == userName
                       && fa.FailureUtc >= afterUtc
                select fa.FailureID).Count();
        }

        /// <summary>
        /// The window start is inclusive. Users are grouped by name and kept when their count
        /// reaches threshold, sorted by name; a threshold of 1 or less returns every user with any
        /// failure in the window.
        /// </summary>
        public IEnumerable<string> GetBlockedUsers(string systemID, DateTime afterUtc, int threshold)
        {
            return
                    (from user in Context.failed_authentication_tab
                            where user.SystemID == systemID
                                  && user.FailureUtc >= afterUtc
                            group user by user.UserName into userGroup
                            where userGroup.Count() >= threshold
                            orderby userGroup.Key
                            select userGroup.Key).ToList();
        }

        /// <summary>
        /// Detaches the object when the save fails so later SaveChanges calls do not retry it, then
        /// rethrows.
        /// </summary>
        public void Insert(FailedAuthentication failure)
        {
            if (failure != null)
            {
                Context.failed_authentication_tab.AddObject(failure);
            }

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                if (failure != null)
                {
                    Context.failed_authentication_tab.Detach(failure);
                }

                throw;
            }
        }
        
        /// <summary>
        /// A null or empty userName deletes every failure of the system. Returns the total removed:
        /// 12000 matching rows go as 5000, 5000 and 2000, then an empty query returns 12000.
        /// </summary>
        public int DeleteUserFailures(string systemID, string userName, bool forceSave)
        {
            int count = 0;
            while (true)
            {
                List<FailedAuthentication> failures = (from fa in (string.IsNullOrEmpty(userName) ?
                                        Context.failed_authentication_tab.Where(fa => fa.SystemID == systemID).OrderByDescending(fa => fa.FailureUtc) :
                                        Context.failed_authentication_tab.Where(fa => fa.SystemID == systemID && fa.UserName == userName).OrderByDescending(fa => fa.FailureUtc))
                                        select fa).Take(5000).ToList<FailedAuthentication>();
                if (failures.Any() == false)
                {
                    // With forceSave and nothing deleted, pending changes on Context are still
                    // saved; after deletions each batch has already been saved.
                    if (forceSave && count == 0)
                    {
                        Context.SaveChanges();
                    }
                    return count;
                }

                foreach (FailedAuthentication failure in failures)
                {
                    Context.failed_authentication_tab.DeleteObject(failure);
                    count++;
                }
                Context.SaveChanges();
            }
        }

        public int DeleteOldFailures(string systemID, DateTime beforeUtc)
        {
            int count = 0;
            while (true)
            {
                // Strictly before beforeUtc, so a failure stamped exactly at beforeUtc is kept.
                List<FailedAuthentication> failures =
                                       (from fa in Context.failed_authentication_tab.Where(fa => fa.SystemID == systemID && fa.FailureUtc < beforeUtc).OrderByDescending(fa => fa.FailureUtc)
                                        select fa).Take(5000).ToList<FailedAuthentication>();
                if (failures.Any() == false)
                {
                    return count;
                }

                foreach (FailedAuthentication failure in failures)
                {
                    Context.failed_authentication_tab.DeleteObject(failure);
                    count++;
                }
                Context.SaveChanges();
            }
        }
    }
}
