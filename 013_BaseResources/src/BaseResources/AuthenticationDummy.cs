using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Base;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    Get the authentication status for the current client.
    /// </summary>
    /// <remarks>
    /// <para>FndMobileApp level 3.2</para>
    /// <para>Method: Get</para>
    /// <para>Example usage on URL:</para>
    /// <code>localhost:49224/resource/BaseResources/AuthenticationDummy</code>
    /// </remarks>    
    public class AuthenticationDummy : Resource
    {
        [FieldAttribute("STATUS")]
        public string Status { get; set; }

        /// <summary>
        /// Parameterless construction leaves m_appManager null, so Get always reports OK.
        /// </summary>
        public AuthenticationDummy() : this(null) { }

        private AppManagerBase m_appManager;
        public AuthenticationDummy(AppManagerBase appManager)
        {
            m_appManager = appManager;
        }

        /// <summary>
        ///    Returns MTFA when two-factor authentication is mandatory for the app, otherwise OK
        /// </summary>
        public override ResourceList Get(int pageSize, int page)
        {
            // MandatoryTfaApp is asked only when an app manager was supplied.
            bool mtfa = (m_appManager != null && m_appManager.MandatoryTfaApp(this.ClientInfo, SystemName));
            var command = CreateServerCommandCollection("DummyTransaction");
            var select = new ServerSelect("DualSelect");
            if (mtfa)
            {
                select.Statement = "select 'MTFA' as STATUS from dual";
            }
            else
            {
                select.Statement = "select 'OK' as STATUS from dual";
            }
            select.PageSize = 1;
            select.Page = 0;
            command.AddServerCall(select);
            // The result is looked up by the name given to the ServerSelect, so both places must
            // stay "DualSelect".
            ServerSelect result = (ServerSelect)ExecuteServerCommands(command)["DualSelect"];            
            return ToResourceList(result);
        }

        /// <summary>
        /// Put ignores its input and returns an empty list.
        /// </summary>
        public override ResourceList Put()
        {
            return new ResourceList();           
        }
    }
}
