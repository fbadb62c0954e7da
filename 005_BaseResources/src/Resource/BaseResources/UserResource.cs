/*
 * Reports whether the current user holds the ADMINISTRATOR system privilege by running a server
 * function and storing its returned string in IsAdmin. It falls back to "FALSE" when that function
 * is not available on the server or the call throws.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;

namespace Weltador.Cloud.BaseResources
{
    public class UserResource : Resource
    {
        [Field("USER_ID")]
        public string UserId { get; set; }

        [Field("IS_ADMIN", IgnoreInServerCalls = true)]
        public string IsAdmin { get; set; }

        public UserResource()
            : base()
        {

        }



        public override ResourceList Get(int pageSize, int page)
        {
            ServerCommandCollection scc = new ServerCommandCollection("IsAdminUser");

            ServerMethod adminPriviligeCheck = new ServerMethod("HasAdministratorSysPriv");

            // Checking availability first keeps the call from being sent to a server lacking this
            // function; such servers report "FALSE".
            if (IsMethodAvailable("Security_SYS.Has_System_Privilege"))
            {
                string result = "";
                adminPriviligeCheck.SetFunctionCall("&AO.Security_SYS.Has_System_Privilege", result, "ADMINISTRATOR");
                scc.AddServerCall(adminPriviligeCheck);

                ServerCommandCollection executedCommands = null;
                try
                {
                    executedCommands = ExecuteServerCommands(scc);

                    ServerMethod serverMethd = executedCommands.ServerCalls[0] as ServerMethod;
                    // The single queued call is at index 0, and its return value replaces the
                    // empty initial result.
                    serverMethd.GetReturnValue(ref result);

                    IsAdmin = result;
                }
                catch
                {
                    // Any failure during execution or reading the return value is reported as not
                    // an administrator, not as an error.
                    IsAdmin = "FALSE";
                }
            }
            else
            {
                IsAdmin = "FALSE";
            }

            return new ResourceList(this);
        }
    }
}
