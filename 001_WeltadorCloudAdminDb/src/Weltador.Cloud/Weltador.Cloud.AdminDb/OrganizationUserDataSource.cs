using System.Collections.Generic;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
   /// <summary>
   /// Represents an organization data source.
   /// </summary>
   public class OrganizationUserDataSource : CloudadminDataSource
   {
      /// <summary>
      /// Returns all persons belonging to the specified weltador_customer_id.
      /// </summary>
      /// <param name="weltadorCustomerID"></param>
      /// <returns></returns>
      public IEnumerable<OrganizationUser> Select(string weltadorCustomerID)
      {
         // The query is deferred and runs each time the result is enumerated, so the context must
         // still be usable then.
         return Context.organization_user_tab.Where(item => item.weltador_customer_id == weltadorCustomerID);
      }

      /// <summary>
      /// Returns all persons with the specified user_id.
      /// </summary>
      /// <param name="userID"></param>
      /// <returns></returns>
      public IEnumerable<OrganizationUser> SelectForUser(string userID)
      {
         // Include loads each user's organization in the same query. The result is deferred like
         // Select.
         return Context.organization_user_tab.Include("organization_tab").Where(item => item.user_id == userID);
      }
      /// <summary>
      /// Returns boolean True if the specified object exists in the database false otherwise.
      /// </summary>
      /// <param name="organizationUser"></param>
      /// <returns></returns>
      public bool Exist(OrganizationUser organizationUser)
      {
         // One user can belong to several organizations, so both customer id and user id are
         // matched.
         return Context.organization_user_tab.Where(item =>
            item.weltador_customer_id == organizationUser.weltador_customer_id &&
            item.user_id == organizationUser.user_id).Any();
      }

      /// <summary>
      /// Updates the specified object in the database.
      /// </summary>
      /// <param name="organizationUser"></param>
      public new void Update(OrganizationUser organizationUser)
      {
         // Because this hides the inherited member with new, a call made through a
         // CloudadminDataSource reference goes straight to the base method.
         base.Update(organizationUser);
      }

      /// <summary>
      /// Deletes the specified object from the database.
      /// </summary>
      /// <param name="organizationUser"></param>
      public new void Delete(OrganizationUser organizationUser)
      {
         // Same hiding as Update: a base-typed reference bypasses this method.
         base.Delete(organizationUser);
      }

   }
}
