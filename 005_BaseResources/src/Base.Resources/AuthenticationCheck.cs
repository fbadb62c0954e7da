/*
 * Exercises server-side command execution by running a fixed query against dual and returning its
 * single STATUS row. Get builds a one-command collection, executes it and converts the result,
 * looked up by name, into resources. Put accepts any input and returns an empty list.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Scripting.ServerOperation;
using Weltador.Cloud.Production.Session;
using Weltador.Cloud.Base.Security.ExternalToken;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Production;

namespace Weltador.Cloud.BaseResources
{
    public class AuthenticationDummy : Resource
    {
        public AuthenticationDummy()
        { }

        [Field("STATUS")]
        public string Status { get; set; }
        
        public override ResourceList Get(int pageSize, int page)
        {
            ServerCommandCollection serverCommands = this.CreateServerCommandCollection("DummyTransaction");

            ServerSelect ss2 = new ServerSelect("DualSelect");
            // dual has one row, so with page size 1 and page 0 the result is a single row whose
            // STATUS is 'OK'.
            ss2.Statement = "select 'OK' as STATUS from dual";
            ss2.PageSize = 1;
            ss2.Page = 0;
            serverCommands.AddServerCall(ss2);

            ServerCommandCollection result = this.ExecuteServerCommands(serverCommands);
            // The result is read back under the same name the command was added with.
            ServerSelect serverSelect2 = (ServerSelect)result["DualSelect"];

            // Add result to a SevObj and convert it into ResourceList
            return this.ToResourceList(serverSelect2);


        }
        public override ResourceList Put()
        {
            return new ResourceList();
        }
    }
}
