using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Scripting;

namespace Weltador.Cloud.ObjectModel
{
    /// <summary>
    /// The customer's application server as the resources see it: server commands are run on it
    /// (<see cref="ExecuteServerCommands"/>, implemented by the uplink of the deployment), and it
    /// answers what the server has installed (components, languages) and what a user is granted.
    /// </summary>
    public abstract class CustomerServer
    {
        private const string MODULE_SELECT = "select MODULE, NAME, VERSION from &AO.MODULE";
        private const string LANGUAGE_SELECT = "select LANG_CODE from &AO.LANGUAGE_CODE";
        private const string TRUE = "TRUE";
        private const int MAX_ROWS = 10000;

        /// <summary>
        /// Version of the uplink that runs the server commands.
        /// </summary>
        protected string mCustomerUplinkVersion;

        /// <summary>
        /// The components installed on the server by their ID; null until they have been read.
        /// </summary>
        protected Dictionary<string, ApplicationComponent> mComponents;

        /// <summary>
        /// Patch set of the foundation component.
        /// </summary>
        protected ComponentPatchSet mBasePatchSet = ComponentPatchSet.Unknown;

        private ApplicationVersion mApplicationVersion = (ApplicationVersion)Enum.GetValues(typeof(ApplicationVersion)).GetValue(0);
        private List<string> mLanguageCodes;

        #region Properties

        /// <summary>
        /// Version of the applications on the server, as told by its foundation component.
        /// </summary>
        public ApplicationVersion ApplicationVersion
        {
            get { return mApplicationVersion; }
        }

        /// <summary>
        /// Patch set of the foundation component.
        /// </summary>
        public ComponentPatchSet BasePatchSet
        {
            get { return mBasePatchSet; }
        }

        #endregion

        #region Implemented by the deployment

        /// <summary>
        /// Token with which the application server authorizes its calls to this server.
        /// </summary>
        public abstract string AuthToken();

        /// <summary>
        /// Runs the commands on the application server.
        /// </summary>
        /// <param name="commands">The commands.</param>
        /// <returns>The commands with their results.</returns>
        public abstract ServerCommandCollection ExecuteServerCommands(ServerCommandCollection commands);

        /// <summary>
        /// Throws <see cref="UplinkRestartedException"/> when the connection to the server has been configured anew.
        /// </summary>
        public abstract void CheckUplinkStatus();

        /// <summary>
        /// Reads the installed components once a user has signed in.
        /// </summary>
        /// <param name="user">The user.</param>
        public abstract void InitializeUplinkComponentMap(string user);

        /// <summary>
        /// Downloads a file from the server's file transfer service.
        /// </summary>
        public abstract Stream GetFtsFile(string fileName, string ticket);

        /// <summary>
        /// Uploads a file to the server's file transfer service.
        /// </summary>
        public abstract void PutFtsFile(string fileName, Stream data, string ticket);

        #endregion

        #region Server calls

        /// <summary>
        /// Runs one call on the server.
        /// </summary>
        /// <param name="call">The call.</param>
        /// <param name="runAs">The user to run it as; the anonymous user when empty.</param>
        /// <returns>The executed call.</returns>
        public ServerBase ExecuteServerCall(ServerBase call, string runAs)
        {
            ServerCommandCollection commands = new ServerCommandCollection(call.Name + "Transaction");
            if (!string.IsNullOrEmpty(runAs))
            {
                commands.RunAs = runAs;
            }
            commands.AddServerCall(call);

            ServerCommandCollection result = ExecuteServerCommands(commands);
            result.CheckAndThrow();

            return result.ServerCalls[0];
        }

        /// <summary>
        /// Authenticates the user on the server with the token the client sent.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="token">The encrypted authentication token.</param>
        /// <param name="locale">The client's locale.</param>
        /// <param name="originator">Who asks for the authentication (the device).</param>
        /// <exception cref="CloudAuthorizationException">The server did not authenticate the user.</exception>
        public void AuthenticateSession(string user, string token, string locale, string originator)
        {
            ServerCommandCollection commands = new ServerCommandCollection("Authentication", locale);
            commands.RunAs = user;
            ServerAuthentication authentication = new ServerAuthentication(user, token, originator);
            commands.AddServerCall(authentication);

            ServerCommandCollection result = ExecuteServerCommands(commands);

            foreach (ServerBase call in result.ServerCalls)
            {
                ServerException exception = call as ServerException;
                if (exception != null)
                {
                    throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.ERROR_UPLINK_AUTHENTICATION, exception.Message);
                }
            }
            ServerAuthentication answer = result[authentication.Name] as ServerAuthentication;
            if (answer == null || answer.AuthStatus != ServerAuthentication.Status.OK)
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.ERROR_UPLINK_AUTHENTICATION,
                   answer != null ? answer.AuthMessage : null);
            }
        }

        #endregion

        #region Grants

        /// <summary>
        /// Tells whether the user is granted the view.
        /// </summary>
        public bool IsViewAvailable(string user, string viewName)
        {
            return IsAvailable(user, "&AO.Security_SYS.Is_View_Available", viewName);
        }

        /// <summary>
        /// Tells whether the user is granted the method (<c>Package.Method</c>).
        /// </summary>
        public bool IsMethodAvailable(string user, string methodName)
        {
            return IsAvailable(user, "&AO.Security_SYS.Is_Method_Available", methodName);
        }

        /// <summary>
        /// Tells whether the user is granted the activity.
        /// </summary>
        public bool IsActivityAvailable(string user, string activityName)
        {
            return IsAvailable(user, "&AO.Security_SYS.Is_Activity_Available", activityName);
        }

        private bool IsAvailable(string user, string functionName, string objectName)
        {
            ServerMethod method = new ServerMethod("IsAvailable");
            method.SetFunctionCall(functionName, "", objectName);

            string available;
            ((ServerMethod)ExecuteServerCall(method, user)).GetReturnValue(out available);
            return TRUE.Equals(available);
        }

        #endregion

        #region Components

        /// <summary>
        /// Gets the installed component.
        /// </summary>
        /// <param name="ID">The component's ID.</param>
        /// <returns>The component; null if it is not installed or the components have not been read.</returns>
        public ApplicationComponent GetComponentInfo(string ID)
        {
            Dictionary<string, ApplicationComponent> components = mComponents;
            ApplicationComponent component;
            if (components != null && components.TryGetValue(ID, out component))
            {
                return component;
            }
            return null;
        }

        /// <summary>
        /// Reads the installed components from the server, and with them the applications version
        /// and the foundation's patch set.
        /// </summary>
        /// <param name="user">The user to read them as.</param>
        /// <returns>true if the server told its components.</returns>
        protected bool UpdateComponentInfo(string user)
        {
            ServerSelect select = new ServerSelect("ModuleInfo");
            select.Statement = MODULE_SELECT;
            select.PageSize = MAX_ROWS;
            select.Page = 0;
            ServerResultSet rows = ((ServerSelect)ExecuteServerCall(select, user)).ResultSet;

            int module = rows.GetColumnIndex("MODULE");
            int name = rows.GetColumnIndex("NAME");
            int version = rows.GetColumnIndex("VERSION");
            StringBuilder moduleInfo = new StringBuilder();
            for (int i = 0; i < rows.RowCount; i++)
            {
                moduleInfo.Append(rows[i, module]).Append(AttributeString.FieldSeperator);
                moduleInfo.Append(rows[i, name]).Append(AttributeString.FieldSeperator);
                moduleInfo.Append(rows[i, version]).Append(AttributeString.RecordSeperator);
            }

            ApplicationVersion applicationVersion;
            ComponentPatchSet basePatchSet;
            Dictionary<string, ApplicationComponent> components = ApplicationComponent.GetComponents(moduleInfo.ToString(), out applicationVersion, out basePatchSet);

            mApplicationVersion = applicationVersion;
            mBasePatchSet = basePatchSet;
            mComponents = components;
            return components.Count > 0;
        }

        #endregion

        #region Languages

        /// <summary>
        /// Reads the language codes installed on the server, once.
        /// </summary>
        /// <param name="user">The user to read them as.</param>
        public void UpdateLanguageCodes(string user)
        {
            if (mLanguageCodes != null)
            {
                return;
            }
            try
            {
                ServerSelect select = new ServerSelect("LanguageCodes");
                select.Statement = LANGUAGE_SELECT;
                select.PageSize = MAX_ROWS;
                select.Page = 0;
                ServerResultSet rows = ((ServerSelect)ExecuteServerCall(select, user)).ResultSet;

                int langCode = rows.GetColumnIndex("LANG_CODE");
                List<string> languageCodes = new List<string>();
                for (int i = 0; i < rows.RowCount; i++)
                {
                    languageCodes.Add(ToLanguageCode(Convert.ToString(rows[i, langCode], CultureInfo.InvariantCulture)));
                }
                mLanguageCodes = languageCodes;
            }
            catch (Exception e)
            {
                Trace.TraceError("UpdateLanguageCodes: " + e.Message);
            }
        }

        /// <summary>
        /// Makes the client's locale the culture of the current thread (the locale the server commands are
        /// run with), when the server has its language installed.
        /// </summary>
        /// <param name="locale">The client's locale, like <c>en_US</c>.</param>
        public void SetCultureInfo(string locale)
        {
            if (string.IsNullOrEmpty(locale))
            {
                return;
            }
            CultureInfo culture;
            try
            {
                culture = CultureInfo.GetCultureInfo(locale.Replace('_', '-'));
            }
            catch (ArgumentException)
            {
                Trace.TraceWarning("SetCultureInfo: unknown locale " + locale);
                return;
            }

            List<string> languageCodes = mLanguageCodes;
            if (languageCodes != null
                && !languageCodes.Contains(ToLanguageCode(culture.Name))
                && !languageCodes.Contains(ToLanguageCode(culture.TwoLetterISOLanguageName)))
            {
                return;
            }
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        private static string ToLanguageCode(string name)
        {
            return name == null ? null : name.Replace('_', '-').ToLowerInvariant();
        }

        #endregion
    }
}
