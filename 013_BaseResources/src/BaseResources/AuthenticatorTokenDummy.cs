/*
 * Records when an uplink client last connected and which version it runs, then returns a fixed
 * placeholder row. Only requests whose ApplicationId is the literal checked below touch the
 * service-instance store and the sign-in log.
 */
using Weltador.Cloud.ObjectModel;
using System;
using Weltador.Cloud.AppBase;
using Weltador.Fnd.Data;
using Weltador.Cloud.AdminDb;
using System.Diagnostics;
using Weltador.Cloud.Base;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    An fetch action that needs to be run once when an app connects to a service area.
    /// </summary>
    /// <remarks>
    /// <para>FNDMOB 3.2</para>
    /// <para>Method: Get</para>
    /// <para>Example usage on URL:</para>
    /// <code>localhost:49224/resource/BaseResources/AuthenticatorTokenDummy</code>
    /// </remarks>    
    public class AuthenticatorTokenDummy : Resource
    {
        [FieldAttribute]
        public string Dummy { get; set; }

        public override ResourceList Get(int pageSize, int page)
        {
            try
            {
                // Other clients go straight to the placeholder result with no writes.
                if (ClientInfo != null && "ITAS".Equals(ClientInfo.ApplicationId))
                {
                    var instanceDs = new ServiceInstanceDataSource();
                    var instance = instanceDs.Get(SystemName);
                    // The row is attached before its fields change and is then written back with
                    // Update2.
                    instanceDs.Attach(instance);
                    instance.uplink_connection_time = DateTime.UtcNow;
                    instance.uplink_version = ClientInfo.AppVersion;
                    instanceDs.Update2(instance);

                    var aLogger = AppManagerBase.Instance.SystemLogger;
                    aLogger.CreateSignInLogEntry(LogSource.PlatformVersionReceived, LogSource.PlatformVersionReceived.ToString(), SystemName);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the update or the logging is only traced, so the caller still
                // gets the placeholder.
                Trace.TraceError("AuthenticatorTokenDummy.Get: " + ex.Message);
            }
            // A new object is returned, not this, so request fields never appear in the result.
            return new ResourceList(new AuthenticatorTokenDummy() { Dummy = "Dummy" });
        }
    }
}
