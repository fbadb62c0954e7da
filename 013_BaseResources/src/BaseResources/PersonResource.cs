using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    Get person response
    /// </summary>
    /// <remarks>
    /// <para>KENYA SP3, BASE 1.2</para>
    /// <para>Method: GET</para>
    /// <para>Example usage on URL:</para>
    /// <code>localhost:49224/resource/BaseResources/PersonResource/?IH_Util_Culture={cultureName}</code>
    /// </remarks>
    /// <internal>
    /// Api_URL 'localhost:49224/resource/BaseResources/PersonResource/?IH_Util_Culture={cultureName}'
    /// Api_URL 'https://{hostname}/{instance}/resource/BaseResources/PersonResource/?IH_Util_Culture={cultureName}'
    /// Remote_URL 'remote_system/BaseResources/PersonResource/?IH_Util_Culture={cultureName}'
    /// </internal>
    public class PersonResource : Resource
    {
        [FieldAttribute("IDENTITY")]
        public string Identity { get; set; }

        [FieldAttribute("DESCRIPTION")]
        public string Description { get; set; }       

        public override ResourceList Get(int pageSize, int page)
        {
            ServerSelect sel = new ServerSelect("GET");
            // The user comes from the database session, not from a request field, so the row
            // returned is always the caller's own. The paging arguments are ignored.
            sel.Statement = "select IDENTITY, DESCRIPTION from &AO.FND_USER where IDENTITY = &AO.Fnd_Session_API.Get_Fnd_User()";
            sel = (ServerSelect)ExecuteServerCall(sel);
            return ToResourceList(sel);
        }
    }
}
