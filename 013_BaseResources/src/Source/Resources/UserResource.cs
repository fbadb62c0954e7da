/*
 * Reports whether the current user holds the ADMINISTRATOR system privilege by calling
 * Security_SYS.Has_System_Privilege on the server and storing the returned string in IsAdmin.
 */
using Weltador.Cloud.AppBase;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;

namespace Weltador.Cloud.BaseResources
{
   /// <summary>
   /// Represents user data resource
   /// </summary>
   public class UserResource : Resource
   {
      /// <summary>
      /// User identity
      /// </summary>
      [Field("USER_ID")]
      public string UserId { get; set; }
      /// <summary>
      /// Filled by Get with the function's returned string or "FALSE".
      /// </summary>
      [Field("IS_ADMIN", IgnoreInServerCalls=true)]
      public string IsAdmin { get; set; }

      /// <summary>
      /// Create resource instance
      /// </summary>
      public UserResource()
      {
      }

      public override ResourceList Get(int pageSize, int page)
      {
         ServerCommandCollection commandCollection = new ServerCommandCollection("IsAdminUser");
         ServerMethod serverMethod = new ServerMethod("HasAdministratorSysPriv");
         // If the function is unavailable, or the call throws for any reason, IsAdmin becomes
         // "FALSE" rather than an error.
         if (IsMethodAvailable("Security_SYS.Has_System_Privilege"))
         {
            string booleanToString = "";
            serverMethod.SetFunctionCall("&AO.Security_SYS.Has_System_Privilege", booleanToString, "ADMINISTRATOR");
            commandCollection.AddServerCall(serverMethod);
            // The result is read from ServerCalls[0], the only call added to the collection.
            try
            {
               ((ServerMethod)ExecuteServerCommands(commandCollection).ServerCalls[0]).GetReturnValue(out booleanToString);
               this.IsAdmin = booleanToString;
            }
            catch
            {
               this.IsAdmin = "FALSE";
            }
         }
         else
         {
            this.IsAdmin = "FALSE";
         }

         return new ResourceList(this);
      }
   }
}
