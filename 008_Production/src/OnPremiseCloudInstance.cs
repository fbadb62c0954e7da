using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.AdminDb;

namespace Weltador.Cloud.Production
{
   /// <summary>
   /// Reads AppManagerBase.Instance at construction, so AppManager.Initialise must run first.
   /// </summary>
   public class OnPremiseCloudInstance : CloudInstanceBase
   {
      public OnPremiseCloudInstance()
      {
         SetAppManager(AppManagerBase.Instance);
      }

      // Each server will cache the server configuration information against the individually registered systemIds

      override public void SetSystemId(string systemId)
      {
         // Each call builds a new customer server, which opens and initialises its own uplink.
         base.SetSystemId(systemId);
         SetCustomerServer(new OnPremiseCustomerServer(systemId));
      }

      public string AuthToken
      {
         get { return CustomerServer.AuthToken(); }
      }
   }
}
