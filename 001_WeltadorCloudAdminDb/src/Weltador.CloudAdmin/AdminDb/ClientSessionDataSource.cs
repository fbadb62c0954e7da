/*
 * Reads and writes client_session_tab rows through the shared Context. Lookups return tracked
 * rows, which Delete can pass straight to DeleteObject. Insert with null only flushes pending
 * changes. DeleteOldSessions purges rows older than a cutoff in repeated batches.
 */
using System;
using System.Linq;
using System.Collections.Generic;


namespace Weltador.Cloud.AdminDb
{
   public class ClientSessionDataSource : CloudadminDataSource
   {
      public ClientSession Get(string sessionID)
      {
         return (from cs in Context.client_session_tab
                 where cs.SessionID == sessionID
                 select cs).FirstOrDefault<ClientSession>() ;
      }


      /// <summary>
      /// When several rows match, the one with the latest StartedUtc is returned.
      /// </summary>
      public ClientSession Get(string systemID, string userName, int factors)
      {
         return  (from cs in Context.client_session_tab
                  where cs.SystemID == systemID && cs.UserName == userName && cs.Factors == factors
                  orderby cs.StartedUtc descending
                  select cs).FirstOrDefault<ClientSession>();
      }

      /// <summary>
      /// Unlike AppServerSessionDataSource.Delete, this does not attach the session first. A
      /// concurrency conflict is swallowed and the session is detached.
      /// </summary>
      public void Delete(ClientSession session)
      {
         if (session == null)
            throw new ArgumentNullException("session");
         Context.client_session_tab.DeleteObject(session);
         try
         {
            Context.SaveChanges();
         }
         catch (System.Data.OptimisticConcurrencyException)
         {
            Context.client_session_tab.Detach(session);
         }
      }
      
      public void Insert(ClientSession session)
      {
         if (session != null)
            Context.client_session_tab.AddObject(session);
         try
         {
            Context.SaveChanges();
         }
         catch
         {
            if (session != null)
               Context.client_session_tab.Detach(session);
            throw;
         }
      }

      /// <summary>
      /// Each pass deletes at most 5000 rows and saves before querying again, so saved rows drop
      /// out of the next query. For example, 12000 old rows go in batches of 5000, 5000 and 2000,
      /// then an empty result returns 12000. If a save throws, the exception propagates and the
      /// running count is lost.
      /// </summary>
      public int DeleteOldSessions(DateTime beforeUtc)
      {
         int noDeleted = 0;
         while (true)
         {
            List<ClientSession> toBeDeleted = (from cs in Context.client_session_tab
                                               where cs.StartedUtc < beforeUtc
                                               orderby cs.StartedUtc descending
                                               select cs).Take(5000).ToList();
            if (toBeDeleted.Any() == false)
               return noDeleted;
            foreach (var i in toBeDeleted)
            {
               Context.client_session_tab.DeleteObject(i);
               noDeleted++;
            }
            Context.SaveChanges();
         }

      }
   }
}
