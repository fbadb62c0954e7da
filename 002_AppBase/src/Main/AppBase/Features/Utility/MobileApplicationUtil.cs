/*
 * Sends requests to the ManageMobileApplication server interface to deploy app metadata, activate
 * or deactivate an app version, and ask whether metadata is deployed or a version is active. An
 * instance holds either a CustomerServer or a Resource, set by one of the two GetInstance
 * factories. The action methods build an FndDataRow request, wrap it in a ServerActivity inside a
 * ServerCommandCollection, and run the batch. The query methods send a single ServerActivity and
 * read a boolean __RESULT from the response. Both execution helpers use the Resource if present,
 * else the CustomerServer, and throw CloudAppException when neither is set.
 */
using System;
using Weltador.Cloud.ObjectModel;
using System.Diagnostics;
using Weltador.Cloud.Scripting;
using Weltador.Fnd.Data;
using Weltador.Cloud.ObjectModel.Exceptions;

namespace Weltador.Cloud.AppBase
{
    public class MobileApplicationUtil
    {
        /// <summary>
        /// Each factory sets exactly one of these two fields, so the other stays null for the life
        /// of the instance.
        /// </summary>
        private CustomerServer customerServer;
        private Resource customerRes;

        /// <summary>
        /// The private constructor forces callers to go through GetInstance. A null argument there
        /// still yields an instance, but its first server call throws.
        /// </summary>
        private MobileApplicationUtil() { }

        public static MobileApplicationUtil GetInstance(CustomerServer customerServer)
        {
            return new MobileApplicationUtil { customerServer = customerServer };
        }

        public static MobileApplicationUtil GetInstance(Resource customerRes)
        {
            return new MobileApplicationUtil { customerRes = customerRes };
        }

        /// <summary>
        /// A null row does nothing. Otherwise the caller's row goes out as the request body, and
        /// its APP_NAME and APP_VERSION values are read for the trace lines.
        /// </summary>
        public void DeployAppMeta(FndDataRow metaData)
        {
            if (metaData != null)
            {
                ServerActivity metaDeploy = new ServerActivity("DeployAppMetaData");
                metaDeploy.Interface = "ManageMobileApplication";
                metaDeploy.Operation = "DeployAppMetaData";
                metaDeploy.RequestBody = metaData;
                ServerCommandCollection serverCommands = new ServerCommandCollection("DeployAppMetaData");
                serverCommands.AddServerCall(metaDeploy);
                Trace.TraceError("Deploy Application Meta: {0} {1}...", metaData["APP_NAME"].ToString(), metaData["APP_VERSION"].ToString());
                // The returned collection is discarded. The success trace on the next line runs
                // only if execution returns without throwing.
                ExecuteServerCommands(serverCommands);
                Trace.TraceError("Deploy Application Meta Success: {0} {1}", metaData["APP_NAME"].ToString(), metaData["APP_VERSION"].ToString());
            }
        }

        /// <summary>
        /// Sends one ActivateAppVersion call that carries only the app name and version.
        /// </summary>
        public void ActivateAppVersion(String appName, String appVersion)
        {
            ServerActivity activateAppVersion = new ServerActivity("ActivateAppVersion");
            FndDataRow rowContent = new FndDataRow("MANAGEMOBILEAPPLICATION_ACTIVATEAPPVERSION");
            rowContent.Add("APP_NAME", new FndTextAttribute(appName));
            rowContent.Add("APP_VERSION", new FndTextAttribute(appVersion));
            activateAppVersion.Interface = "ManageMobileApplication";
            activateAppVersion.Operation = "ActivateAppVersion";
            activateAppVersion.RequestBody = rowContent;
            ServerCommandCollection serverCommandCollectionDeployAppMeta = new ServerCommandCollection("ActivateAppVersion");
            serverCommandCollectionDeployAppMeta.AddServerCall(activateAppVersion);
            Trace.TraceError("Activate Application Version: {0} {1}...", appName, appVersion);
            ExecuteServerCommands(serverCommandCollectionDeployAppMeta);
            Trace.TraceError("Activate Application Version Success: {0} {1}", appName, appVersion);
        }

        /// <summary>
        /// Builds the same request row as ActivateAppVersion but calls the ActivateAppVersionDev
        /// operation and adds CREATE_APP_EVENTS. The activity and collection are still named
        /// ActivateAppVersion.
        /// </summary>
        public void ActivateAppVersionDev(string appName, string appVersion, bool deployAppEvents)
        {
            ServerActivity activateAppVersionDev = new ServerActivity("ActivateAppVersion");
            FndDataRow rowContent = new FndDataRow("MANAGEMOBILEAPPLICATION_ACTIVATEAPPVERSION");
            rowContent.Add("APP_NAME", new FndTextAttribute(appName));
            rowContent.Add("APP_VERSION", new FndTextAttribute(appVersion));
            // The flag travels as a text attribute, not a boolean one. For example, true sends the
            // text TRUE.
            rowContent.Add("CREATE_APP_EVENTS", deployAppEvents ? new FndTextAttribute("TRUE") : new FndTextAttribute("FASLE"));
            activateAppVersionDev.Interface = "ManageMobileApplication";
            activateAppVersionDev.Operation = "ActivateAppVersionDev";
            activateAppVersionDev.RequestBody = rowContent;
            ServerCommandCollection serverCommandCollectionActAppDev = new ServerCommandCollection("ActivateAppVersion");
            serverCommandCollectionActAppDev.AddServerCall(activateAppVersionDev);
            Trace.TraceError("Activate Application Version: {0} {1}...", appName, appVersion);
            ExecuteServerCommands(serverCommandCollectionActAppDev);
            Trace.TraceError("Activate Application Version Success: {0} {1}", appName, appVersion);
        }

        /// <summary>
        /// Mirrors ActivateAppVersion but uses its own request row name and the
        /// DeactivateAppVersion operation.
        /// </summary>
        public void DeactivateAppVersion(String appName, String appVersion)
        {
            ServerActivity deactivateAppVersion = new ServerActivity("DeactivateAppVersion");
            FndDataRow rowContent = new FndDataRow("MANAGEMOBILEAPPLICATION_DEACTIVATEAPPVERSION");
            rowContent.Add("APP_NAME", new FndTextAttribute(appName));
            rowContent.Add("APP_VERSION", new FndTextAttribute(appVersion));
            deactivateAppVersion.Interface = "ManageMobileApplication";
            deactivateAppVersion.Operation = "DeactivateAppVersion";
            deactivateAppVersion.RequestBody = rowContent;
            ServerCommandCollection serverCommandCollectionDeployAppMeta = new ServerCommandCollection("DeactivateAppVersion");
            serverCommandCollectionDeployAppMeta.AddServerCall(deactivateAppVersion);
            Trace.TraceError("Deactivate Application Version: {0} {1}...", appName, appVersion);
            ExecuteServerCommands(serverCommandCollectionDeployAppMeta);
            Trace.TraceError("Deactivate Application Version Success: {0} {1}", appName, appVersion);
        }

        /// <summary>
        /// Unlike the other methods, this one keys the check on ASSEMBLY_VERSION rather than
        /// APP_VERSION.
        /// </summary>
        public bool IsAppMetaDeployed(String appName, String assemblyVersion)
        {
            ServerActivity isAppMetaDeployed = new ServerActivity("IsAppMetaDeployed");
            FndDataRow rowContent = new FndDataRow("MANAGEMOBILEAPPLICATION_ISAPPMETADEPLOYED");
            rowContent.Add("APP_NAME", new FndTextAttribute(appName));
            rowContent.Add("ASSEMBLY_VERSION", new FndTextAttribute(assemblyVersion));
            isAppMetaDeployed.Interface = "ManageMobileApplication";
            isAppMetaDeployed.Operation = "IsAppMetaDeployed";
            isAppMetaDeployed.RequestBody = rowContent;
            Trace.TraceError("Check App Meta Deployed: {0} {1}...", appName, assemblyVersion);
            // The activity is sent directly, without a command collection. The ServerBase returned
            // replaces the local variable and is cast back to ServerActivity so its ResponseBody
            // can be read.
            isAppMetaDeployed = (ServerActivity)ExecuteServerActivity(isAppMetaDeployed);
            Trace.TraceError("Check App Meta Deployed Success: {0} {1}", appName, assemblyVersion);
            // The null check short-circuits, so a response without __RESULT yields false.
            // Otherwise the attribute is cast to FndBoolAttribute, and GetValue(false) supplies
            // false as the fallback. For example, a __RESULT holding true returns true.
            return (isAppMetaDeployed.ResponseBody.GetValue("__RESULT") != null) && ((FndBoolAttribute)isAppMetaDeployed.ResponseBody["__RESULT"]).GetValue(false);
        }

        public bool IsAppActive(String appName, String appVersion)
        {
            ServerActivity isAppActive = new ServerActivity("IsAppActive");
            FndDataRow rowContent = new FndDataRow("MANAGEMOBILEAPPLICATION_ISAPPACTIVE");
            rowContent.Add("APP_NAME", new FndTextAttribute(appName));
            rowContent.Add("APP_VERSION", new FndTextAttribute(appVersion));
            isAppActive.Interface = "ManageMobileApplication";
            isAppActive.Operation = "IsAppActive";
            isAppActive.RequestBody = rowContent;
            Trace.TraceError("Check App Active: {0} {1}...", appName, appVersion);
            isAppActive = (ServerActivity)ExecuteServerActivity(isAppActive);
            Trace.TraceError("Check App Active Success: {0} {1}", appName, appVersion);
            // Same result logic as IsAppMetaDeployed: a missing __RESULT gives false, otherwise
            // its boolean value with false as the fallback.
            return (isAppActive.ResponseBody.GetValue("__RESULT") != null) && ((FndBoolAttribute)isAppActive.ResponseBody["__RESULT"]).GetValue(false);
        }

        /// <summary>
        /// Checks the Resource first and the CustomerServer second, and falls through to the
        /// exception only when both are null.
        /// </summary>
        private ServerCommandCollection ExecuteServerCommands(ServerCommandCollection serverCommandCollection)
        {
            if (customerRes != null)
            {
                return customerRes.ExecuteServerCommands(serverCommandCollection);
            }
            else if (customerServer != null)
            {
                return customerServer.ExecuteServerCommands(serverCommandCollection);
            }
            throw new CloudAppException(CloudAppException.ErrorType.EXCEPTION, "Either 'Customer Server' or 'Custom Resource' does not exist");

        }

        /// <summary>
        /// Uses the same preference order as ExecuteServerCommands but sends a single call. The
        /// CustomerServer variant takes an extra string argument, which is passed empty.
        /// </summary>
        private ServerBase ExecuteServerActivity(ServerActivity serverActivity)
        {
            if (customerRes != null)
            {
                return customerRes.ExecuteServerCall(serverActivity);
            }
            else if (customerServer != null)
            {
                return customerServer.ExecuteServerCall(serverActivity, "");
            }
            throw new CloudAppException(CloudAppException.ErrorType.EXCEPTION, "Either 'Customer Server' or 'Custom Resource' does not exist");
        }
    }
}
