/*
 * Maintains app_update_status_tab rows keyed by InstanceID through the shared Context. Get returns
 * a tracked row, so edits made to it can be saved with Update.
 */
using System.Linq;
using System.Data;


namespace Weltador.Cloud.AdminDb
{
   public class AppUpdateStatusDataSource : CloudadminDataSource
   {
      public AppUpdateStatus Get(string instanceID)
      {
         return (from aus in Context.app_update_status_tab
                 where aus.InstanceID == instanceID
                 select aus).FirstOrDefault<AppUpdateStatus>();
      }

      public bool Update(AppUpdateStatus instance)
      {
         // Returns false without saving unless this entity is modified. When it is, SaveChanges
         // writes every pending change, and true means that at least one row was written.
         if (instance.EntityState != EntityState.Modified)
            return false;
         return Context.SaveChanges() > 0;
      }

      public bool Insert(AppUpdateStatus instance)
      {
         Context.app_update_status_tab.AddObject(instance);
         try
         {
            return Context.SaveChanges() > 0;
         }
         catch
         {
            // Detaching keeps the failed add from staying pending.
            Context.app_update_status_tab.Detach(instance);
            throw;
         }
      }

      public void DeleteAll()
      {
         // Every row is loaded into a list before any is marked for deletion, and all of them are
         // removed in one save.
         foreach (var aus in Context.app_update_status_tab.Select(aus => aus).ToList<AppUpdateStatus>())
         {
            Context.app_update_status_tab.DeleteObject(aus);
         }
         Context.SaveChanges();
      }

   }
}
