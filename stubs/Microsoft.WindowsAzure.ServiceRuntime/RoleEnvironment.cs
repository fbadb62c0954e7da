// Stand-in for Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment (Azure service runtime). The Touch Apps Server
// runs on premise and never inside an Azure role: the role environment is not available, so callers take their
// on-premise branch, and asking the (absent) fabric for a recycle fails as it does outside Azure.
using System;

namespace Microsoft.WindowsAzure.ServiceRuntime
{
    /// <summary>
    /// The environment of the Azure role the code runs in; outside Azure there is none.
    /// </summary>
    public static class RoleEnvironment
    {
        /// <summary>
        /// Whether the code runs inside an Azure role: never, on premise.
        /// </summary>
        public static bool IsAvailable
        {
            // Fixed at false in this stub; the Azure service runtime library reports true when the
            // code runs inside a role.
            get { return false; }
        }

        /// <summary>
        /// Asks the Azure fabric to recycle the role instance. Outside Azure there is no fabric to ask.
        /// </summary>
        public static void RequestRecycle()
        {
            throw new InvalidOperationException("The role environment is not available: the server does not run in an Azure role.");
        }
    }
}
