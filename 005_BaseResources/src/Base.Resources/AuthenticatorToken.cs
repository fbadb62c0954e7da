/*
 * Resource whose Get ignores all input and returns one item with Dummy set to "Dummy", a fixed
 * successful reply.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Base.Security.ExternalToken;

using System.Security.Cryptography.X509Certificates;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Base;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Production;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Scripting.ServerOperation;
using Weltador.Cloud.Production.Session;
using Weltador.Cloud.BaseResources.Properties;


namespace Weltador.Cloud.BaseResources
{
    public class AuthenticatorTokenDummy : Resource
    {
        [Field]
        public string Dummy { get; set; }

        public override ResourceList Get(int pageSize, int page)
        {
            // A new instance is returned rather than this one, so no request fields are echoed
            // back.
            return new ResourceList {new AuthenticatorTokenDummy() { Dummy = "Dummy" }};
        }
    }
}
