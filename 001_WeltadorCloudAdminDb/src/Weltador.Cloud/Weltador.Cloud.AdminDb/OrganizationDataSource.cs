using System.Linq;
using System.Data;

namespace Weltador.Cloud.AdminDb
{
   /// <summary>
   /// Represents an organization data source.
   /// </summary>
   public class OrganizationDataSource : CloudadminDataSource
   {
      /// <summary>
      /// Returns boolean True if the specified object exists in the database false otherwise.
      /// </summary>
      /// <param name="organization"></param>
      /// <returns></returns>
      public bool Exist(Organization organization)
      {
         // Existence depends only on weltador_customer_id. Other fields of the argument are not
         // compared.
         return Context.organization_tab.Where(item => item.weltador_customer_id == organization.weltador_customer_id).Any();
      }

      /// <summary>
      /// Returns an organization object.
      /// </summary>
      /// <param name="weltadorCustomerID"></param>
      /// <returns></returns>
      public Organization Get(string weltadorCustomerID)
      {
         return Context.organization_tab.Where(item => item.weltador_customer_id == weltadorCustomerID).FirstOrDefault();
      }

      /// <summary>
      /// Inserts the specified object to the database.
      /// </summary>
      /// <param name="organization"></param>
      public void Insert(Organization organization)
      {
         Context.organization_tab.AddObject(organization);
         try
         {
            // SaveChanges writes every pending change in the shared context, not only this
            // organization.
            Context.SaveChanges();
         }
         catch
         {
            // Detaching keeps the rejected entity from being sent again by the next SaveChanges on
            // the same context. The bare throw keeps the original stack.
            Context.organization_tab.Detach(organization);
            throw;
         }
      }

      /// <summary>
      /// Saves the changes if the specified organization user object has been modified.
      /// </summary>
      /// <param name="user"></param>
      public void Update(OrganizationUser user)
      {
         // An unmodified user skips the round trip. A modified one saves all pending changes of
         // the context.
         if (user.EntityState == EntityState.Modified)
         {
            Context.SaveChanges();
         }
      }
   }
}
