/*
 * Looks up, inserts and removes uplink sessions by system through the inherited Context. It also
 * purges, in batches, sessions started before a cutoff.
 */
using System;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    public class UplinkSessionDataSource : CloudadminDataSource
    {
        public UplinkSession Get(string systemID)
        {
            // Returns the first session with this SystemID, or null. The entity stays tracked, so
            // it can be passed to Delete.
            return Context.uplink_session_tab.Where(us => us.SystemID == systemID).FirstOrDefault();
        }

        public void Delete(UplinkSession session)
        {
            Context.uplink_session_tab.DeleteObject(session);
            try
            {
                Context.SaveChanges();
            }
            catch (System.Data.OptimisticConcurrencyException)
            {
                // A concurrency conflict, such as the row already being gone, is swallowed, and
                // detaching drops the pending delete from the context. Other exceptions propagate.
                Context.uplink_session_tab.Detach(session);
            }
        }

        public void Insert(UplinkSession session)
        {
            if (session != null)
                Context.uplink_session_tab.AddObject(session);
            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Detaching the failed session keeps it from being inserted again by a later
                // SaveChanges; the original exception is then rethrown.
                if (session != null)
                    Context.uplink_session_tab.Detach(session);
                throw;
            }
        }

        public int DeleteOldSessions(DateTime beforeUtc)
        {
            int deleteCount = 0;
            while (true)
            {
                // Each pass loads up to 5000 tracked sessions by StartedUtc, newest first, then
                // deletes and saves them. The loop stops when a pass finds none and returns the
                // total count.
                var done = Context.uplink_session_tab.Where(us => us.StartedUtc < beforeUtc).OrderByDescending(us => us.StartedUtc).Take(5000).ToList();
                if (!done.Any())
                    return deleteCount;
                foreach (var session in done)
                {
                    Context.uplink_session_tab.DeleteObject(session);
                    deleteCount++;
                }
                Context.SaveChanges();
            }
        }
    }
}
