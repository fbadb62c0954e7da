/*
 * Returns the current session's user record: a single server select reads IDENTITY and DESCRIPTION
 * from the user table, filtered by the session's user, and the selected rows become the resource
 * list.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Fnd.Data;
using System.Linq;
using Weltador.Cloud.Scripting;

namespace Weltador.Cloud.BaseResources
{
   public class PersonResource : Resource
   {
      [Field("IDENTITY")]
      public string Identity { get; set; }

      [Field("DESCRIPTION")]
      public string Description { get; set; }

      public PersonResource()
      {

      }
      public override ResourceList Get(int pageSize, int page)
      {
          ServerSelect sa = new ServerSelect("GET");
          sa.Statement = "select IDENTITY, DESCRIPTION from &AO.FND_USER where IDENTITY = &AO.Fnd_Session_API.Get_Fnd_User()";
          sa = (ServerSelect) ExecuteServerCall(sa);
          return ToResourceList(sa);
      }

   }
}
