/*
 * Uploads the translation files embedded in an app's assembly to the ManageMobileApplication
 * interface. Every resource whose name ends in .lng or .trs becomes one DeployAppTranslations
 * call, and all the calls are batched into a single ServerCommandCollection that is executed once.
 * An instance holds either a Resource or a CustomerServer, set through a GetInstance factory, and
 * execution prefers the Resource. The app is looked up through the given AppManagerBase.
 */
using System;
using Weltador.Cloud.ObjectModel;
using System.Reflection;
using Weltador.Fnd.Data;
using System.Diagnostics;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Base;

namespace Weltador.Cloud.AppBase
{
    public class TranslationsDeployUtil
    {
        private CustomerServer customerServer;
        private Resource customerRes;

        private TranslationsDeployUtil() { }

        public static TranslationsDeployUtil GetInstance(CustomerServer customerServer)
        {
            return new TranslationsDeployUtil { customerServer = customerServer };
        }

        public static TranslationsDeployUtil GetInstance(Resource customerRes)
        {
            return new TranslationsDeployUtil { customerRes = customerRes };
        }

        /// <summary>
        /// Throws CloudResourceException when the manager has no app for this name and version.
        /// Otherwise the manifest resources of the app's assembly are scanned in the order the
        /// assembly returns them.
        /// </summary>
        public void Deploy(AppManagerBase appManager, String appName, String appVersion)
        {
            App app = appManager.GetApp(appName,appVersion);
            if (app ==  null)
            {
                throw new CloudResourceException(CloudResourceException.ErrorType.NoResource, String.Format("No app  with the name '{0} {1}' could be found",appName,appVersion));
            }
            Assembly assembly = app.Assembly;
            String[] resourceNameList = assembly.GetManifestResourceNames();
            ServerCommandCollection translationSCC = new ServerCommandCollection("Translations");
            foreach (String resourceName in resourceNameList)
            {
                // The suffix match is case-sensitive, so a resource ending in .LNG is skipped.
                // Resources with any other ending are ignored.
                if (resourceName.EndsWith(".lng") || resourceName.EndsWith(".trs"))
                {
                    // Both readers are disposed per resource before the next one is opened. The
                    // whole file is read into memory as a single string.
                    using (System.IO.Stream resourceStream = assembly.GetManifestResourceStream(resourceName))
                    using (System.IO.StreamReader resourceStreamReader = new System.IO.StreamReader(resourceStream))
                    {
                        String resourceContent = resourceStreamReader.ReadToEnd();
                        FndDataRow rowContent = new FndDataRow("MANAGEMOBILEAPPLICATION_DEPLOYAPPTRANSLATIONS");
                        rowContent.Add("APP_NAME", new FndTextAttribute(appName));
                        rowContent.Add("APP_VERSION", new FndTextAttribute(appVersion));
                        // Each row carries exactly one of LNG or TRS. Its timestamp is the local
                        // time of this deployment, not when the resource was created.
                        if (resourceName.EndsWith(".lng"))
                        {
                            rowContent.Add("LNG", new FndTextAttribute(resourceContent));
                            rowContent.Add("LNG_LAST_MODIFIED", new FndTimeStampAttribute(DateTime.Now));
                        }
                        else if (resourceName.EndsWith(".trs"))
                        {
                            rowContent.Add("TRS", new FndTextAttribute(resourceContent));
                            rowContent.Add("TRS_LAST_MODIFIED", new FndTimeStampAttribute(DateTime.Now));
                        }
                        // The activity name comes from the resource name, with dots and hyphens
                        // replaced by underscores. For example, App.de-DE.lng becomes
                        // App_de_DE_lng.
                        ServerActivity deployAppTranslation = new ServerActivity(resourceName.Replace('.', '_').Replace('-','_'));
                        deployAppTranslation.Interface = "ManageMobileApplication";
                        deployAppTranslation.Operation = "DeployAppTranslations";
                        deployAppTranslation.RequestBody = rowContent;
                        // Calls only accumulate here; nothing is sent until the loop ends.
                        translationSCC.AddServerCall(deployAppTranslation);
                    }
                }
            }
            // The batch is executed only if at least one translation was found. An app with none
            // just logs a trace line and returns without error.
            if (translationSCC.ServerCalls.Count > 0)
            {
                Trace.TraceError("Deploy App Translations: {0} {1}...", appName, appVersion);
                ExecuteServerCommands(translationSCC);
                Trace.TraceError("Deploy App Translations success: {0} {1}...", appName, appVersion);
            }
            else
            {
                Trace.TraceError("No Translations found for app: {0} {1}", appName, appVersion);
            }
        }

        /// <summary>
        /// Uses the Resource when present, otherwise the CustomerServer, and throws
        /// CloudAppException when neither is set.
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
    }
}
