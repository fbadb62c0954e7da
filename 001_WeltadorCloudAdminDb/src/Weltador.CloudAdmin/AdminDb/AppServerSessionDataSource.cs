/*
 * Reads and writes app_server_session_tab rows through the shared Context inherited from
 * CloudadminDataSource. Get returns rows that are not tracked, so callers must Attach a row before
 * changing it and before calling Update or Update2. Each write method calls SaveChanges, which
 * saves all pending changes in the context, not just the session passed in. On failure the session
 * is detached, so it does not stay pending for a later save. The methods differ in which failures
 * are returned as false and which are rethrown.
 */
using System.Linq;
using System.Data;


namespace Weltador.Cloud.AdminDb
{
   public class AppServerSessionDataSource : CloudadminDataSource
   {
      public AppServerSession Get(string systemID)
      {
         // The set's current merge option is saved first, so the finally block can restore it for
         // other queries on the same set.
         var mergeOption = Context.app_server_session_tab.MergeOption;
         Context.app_server_session_tab.MergeOption = System.Data.Objects.MergeOption.NoTracking;
         try
         {
            return (from ass in Context.app_server_session_tab
                    where ass.SystemID == systemID
                    select ass).FirstOrDefault<AppServerSession>();
         }
         finally
         {
            Context.app_server_session_tab.MergeOption = mergeOption;
         }
      }
      
      public void Delete(AppServerSession session)
      {
         // A session returned by Get is detached and must be attached before DeleteObject can mark
         // it.
         if (session.EntityState == EntityState.Detached)
         {
            Context.app_server_session_tab.Attach(session);
         }
         Context.app_server_session_tab.DeleteObject(session);
         try
         {
            Context.SaveChanges();
         }
         catch (System.Data.OptimisticConcurrencyException)
         {
            // A concurrency conflict is swallowed. Detaching drops the pending delete, so a later
            // SaveChanges does not retry it.
            Context.app_server_session_tab.Detach(session);
         }
      }

      public void Attach(AppServerSession session)
      {
         Context.app_server_session_tab.Attach(session);
      }
      
      public void Detach(AppServerSession session)
      {
         Context.app_server_session_tab.Detach(session);
      }
      
      /// <summary>
      /// The argument is not written here; whatever the context already tracks is saved. After a
      /// concurrency conflict the method returns false and leaves the entity attached. Any other
      /// error detaches it and rethrows.
      /// </summary>
      public bool Update(AppServerSession upload) 
      {
         try
         {
            Context.SaveChanges();
            return true;
         }
         catch (System.Data.OptimisticConcurrencyException)
         {
            return false;
         }
         catch
         {
            Context.app_server_session_tab.Detach(upload);
            throw;
         }
      }

      /// <summary>
      /// Unlike Update, this rethrows every failure, including concurrency conflicts.
      /// </summary>
      public void Update2(AppServerSession session)
      {
         try
         {
            Context.SaveChanges();
         }
         catch
         {
            Context.app_server_session_tab.Detach(session);
            throw;
         }
      }

      /// <summary>
      /// Passing null adds nothing and only flushes pending changes.
      /// </summary>
      public bool Insert(AppServerSession session)
      {
         if (session != null)
         {
            Context.app_server_session_tab.AddObject(session);
         }
         try 
         {
            Context.SaveChanges();
            return true;
         }
         catch (System.Data.OptimisticConcurrencyException)
         {
            if (session == null)
               return false;
            Context.app_server_session_tab.Detach(session);
            throw;
         }
         catch (System.Data.UpdateException hadException)
         {
            if (session != null)
            {
               Context.app_server_session_tab.Detach(session);
               var se = hadException.InnerException as System.Data.SqlClient.SqlException;
               // SQL Server error 2627 is a primary key or unique constraint violation. A
               // duplicate session is therefore reported as false, and the entity has already been
               // detached.
               if (se != null && se.Number == 2627)
                  return false;
            }
            throw;
         }
         catch
         {
            if (session != null)
               Context.app_server_session_tab.Detach(session);
            throw;
         }
      }
   }
}
