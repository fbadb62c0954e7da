/*
 * Inserts and deletes user authentication records through the inherited Context, and purges
 * records started before a cutoff in batches of 5000.
 */
using System;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    public class UserAuthenticatingDataSource : CloudadminDataSource
    {
        public void Insert(UserAuthenticating user)
        {
            if (user != null)
                Context.user_authenticating_tab.AddObject(user);
            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // The failed record is detached so that a later SaveChanges does not retry the
                // insert; the exception is rethrown.
                if (user != null)
                    Context.user_authenticating_tab.Detach(user);
                throw;
            }
        }

        public void Delete(UserAuthenticating user, bool commit)
        {
            Context.user_authenticating_tab.DeleteObject(user);
            // With commit false the entity is only marked deleted. It is written by the next
            // SaveChanges on the same context, for example from a later Delete with commit true or
            // from an Insert.
            if (commit)
            {
                try
                {
                    Context.SaveChanges();
                }
                catch (System.Data.OptimisticConcurrencyException)
                {
                    // A concurrency conflict is swallowed and the entity detached, so the delete
                    // is not attempted again.
                    Context.user_authenticating_tab.Detach(user);
                }
            }
        }

        public int DeleteOldAuthentications(DateTime beforeUtc)
        {
            int deleteCount = 0;
            while (true)
            {
                // Tracked batches are ordered by StartUtc, newest first, and saved per pass. The
                // loop ends when a pass finds nothing and returns the total number deleted.
                var done = Context.user_authenticating_tab.Where(ua => ua.StartUtc < beforeUtc).OrderByDescending(ua => ua.StartUtc).Take(5000).ToList();
                if (!done.Any())
                    return deleteCount;
                foreach (var ua in done)
                {
                    Context.user_authenticating_tab.DeleteObject(ua);
                    deleteCount++;
                }
                Context.SaveChanges();
            }
        }
    }
}
