/*
 * Handles sign-in along two paths chosen by the LocalAdmin check box. The local path checks
 * Windows credentials, either through the remote authenticate service when UseAuthenticateService
 * is true in app settings, or locally, where membership in the built-in Administrators group is
 * required. The cloud path connects to the cloud with system id, user and password and requires
 * the user's IsAdmin flag. Success sets Session["SessionID"], which other pages check, logs the
 * sign-in and goes to the customer portal; failures fill FailureText.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Downlink.Interface;
using Weltador.Cloud.BaseResources;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.AppBase;
using Weltador.Cloud.Production;
using Weltador.Cloud.Base;
using Weltador.TouchApps.OnPremise.ServerRole.Properties;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public partial class SignIn : Page
    {
        /// <summary>
        /// Cloud session id from the last successful Connect. It lasts only for the current
        /// request, because a new page instance handles each request.
        /// </summary>
        private String SessionID;

        protected void Page_Load(Object sender, EventArgs e)
        {
            SystemID.Focus();
        }

        protected void LoginButton_Click(Object sender, EventArgs e)
        {
            try
            {
                if (LocalAdmin.Checked)
                {
                    String domain = null, host = null;
                    String password = Password.Text;
                    // 'HOST\alice' gives host 'HOST' and domain 'alice'; 'alice' gives host null
                    // and domain 'alice'. Only the first two parts are used.
                    String[] tokens = UserName.Text.Split('\\');
                    domain = tokens.Length > 1 ? tokens[1] : tokens[0];
                    host = tokens.Length > 1 ? tokens[0] : null;

                    // A missing or unparsable setting leaves useAuthenticate false, so the local
                    // check runs instead.
                    var fUseAuthenticate = System.Configuration.ConfigurationManager.AppSettings["UseAuthenticateService"];
                    var useAuthenticate = false;
                    if (!string.IsNullOrEmpty(fUseAuthenticate))
                        bool.TryParse(fUseAuthenticate, out useAuthenticate);

                    if (useAuthenticate)
                    {
                        var proxy = new Authenticate.AuthenticateServiceClient();
                        // An empty string means the credentials were accepted; anything else is
                        // error text.
                        var err = proxy.IsLocalAdministrator(host, domain, password);
                        if (string.IsNullOrEmpty(err))
                        {
                            Session["SessionID"] = Guid.NewGuid() ;
                            Session["PersonName"] = "Local Admin Mode: " + domain;
                            AppManagerBase.Instance.SystemLogger.CreateSignInLogEntry(LogSource.APPLICATIONSERVER, domain, (string)Session["SystemID"]);
                            // endResponse false avoids the thread abort of a plain Redirect, which
                            // the catch below would otherwise report as a failed sign-in.
                            Response.Redirect("~/CustomerPortal.aspx", false);
                        }
                        else
                        {
                            // An error of the form 'summary\detail' is split at the first
                            // backslash. The summary goes to FailureText and the detail goes
                            // behind the error-details link.
                            var errbits = err.IndexOf('\\');
                            if (errbits >= 0)
                            {
                                FailureText.Text = err.Substring(0, errbits);
                                HiddenFieldErrorDetail.Value = err.Substring(errbits + 1);
                                LinkButtonErrorDetails.Visible = true;
                            }
                            else
                                FailureText.Text = err;
                        }
                        // The service's answer is final, so the local check below is skipped in
                        // both cases.
                        return;
                    }

                    bool isValid = false;

                    // A method of its own (lambda): Mono has no System.DirectoryServices.AccountManagement, so loading it fails only here.
                    if (!new Func<bool>(() => {
                    // With a host, the credentials are checked against that name as a domain;
                    // without one, they are checked against the local machine's accounts.
                    using (var ctx = new System.DirectoryServices.AccountManagement.PrincipalContext(host != null ? System.DirectoryServices.AccountManagement.ContextType.Domain : System.DirectoryServices.AccountManagement.ContextType.Machine, host))
                    {
                        // Wrong credentials are logged as a failed authentication and stop the
                        // sign-in through the false return.
                        if (!ctx.ValidateCredentials(domain, password))
                        {
                            FailureText.Text = "Invalid Credentials!";
                            AppManagerBase.Instance.SystemLogger.CreateFailedAuthenticationLogEntry(LogSource.APPLICATIONSERVER, null, domain, FailureText.Text);
                            return false;
                        }
         
                        using (var user = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity(ctx, domain))
                        {
                            if (user != null)
                            {
                                using (var searcher = user.GetAuthorizationGroups())
                                {
                                    // SID of the built-in Administrators group (S-1-5-32-544). The
                                    // loop stops at the first authorization group with that SID;
                                    // these groups include ones reached through nesting.
                                    var admin = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid, null);
                                    using (var principalEnumerator = searcher.GetEnumerator())
                                    {
                                        while (principalEnumerator.MoveNext())
                                        {
                                            try
                                            {
                                                if (principalEnumerator.Current.Sid == admin)
                                                {
                                                    isValid = true;
                                                    break;
                                                }
                                            }
                                            catch (System.DirectoryServices.AccountManagement.PrincipalOperationException)
                                            {
                                                //ignore exception, iterator will end anyway
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                    // True only means the credentials were valid; isValid, set inside, decides
                    // admin rights. A user that is not found leaves isValid false.
                    return true;
                    })())
                    {
                        return;
                    }

                    if (!isValid)
                    {
                        FailureText.Text = "User not member of the Local Administrator group.";
                        return;
                    }

                    // A local sign-in gets a fresh GUID as its session id; no cloud connection or
                    // customer is stored.
                    Session["SessionID"] = Guid.NewGuid();
                    Session["PersonName"] = "Local Admin Mode: " + domain;
                    AppManagerBase.Instance.SystemLogger.CreateSignInLogEntry(LogSource.APPLICATIONSERVER, domain, (string)Session["SystemID"]);
                    Response.Redirect("~/CustomerPortal.aspx", false);
                }
                else
                {
                    // Cloud path: the record for the typed system id leads to the service order
                    // stored as customer. The connection goes to the LoopbackUrl setting, with the
                    // UI culture as locale.
                    ClientInfo ci = new ClientInfo();
                    ci.Locale = Thread.CurrentThread.CurrentUICulture.ToString();
                    String systemId = SystemID.Text;
                    ServiceInstance tsi = ProductionStorageUtil.GetServiceInstance(systemId);
                    ServiceOrderDataSource soDatasource = new ServiceOrderDataSource();
                    ServiceOrder so = tsi != null ? soDatasource.Get(tsi.service_order_id) : null;
                    String connectUrl = ConfigurationManager.AppSettings["LoopbackUrl"];

                    CloudConnection cloudConnection = new CloudConnection(ci, SystemID.Text, UserName.Text, Password.Text, connectUrl);
                    // A failed Connect throws and ends in the catch block as Authentication
                    // Failed.
                    cloudConnection.Connect();
                    SessionID = cloudConnection.SessionID;

                    string personDescription = "";
                    PersonResource pr = new PersonResource
                    {
                        Identity = UserName.Text
                    };
                    // Only the first matching person is read, for the display name; if none
                    // matches, the name stays empty.
                    foreach (PersonResource p in cloudConnection.Get<PersonResource>(pr, 0, 0))
                    {
                        personDescription = p.Description;
                        break;
                    }

                    UserResource ur = new UserResource
                    {
                        UserId = UserName.Text
                    };
                    // Each returned user decides on its own, and IsAdmin must equal 'TRUE'
                    // exactly. If no user is returned, neither branch runs, nothing is stored and
                    // no message is shown.
                    foreach (UserResource u in cloudConnection.Get<UserResource>(ur, 0, 0))
                    {
                        if (u.IsAdmin.Equals("TRUE"))
                        {
                            // Stores the order and its service order id in session, next to the
                            // connection saved below.
                            this.SetCustomer(so);
                            Session["SessionID"] = SessionID;
                            Session["UserID"] = UserName.Text;
                            Session["SystemID"] = systemId;
                            Session["PersonName"] = personDescription;
                            Session["SystemID"] = SystemID.Text;
                            this.SaveCloudConnection(cloudConnection);
                            AppManagerBase.Instance.SystemLogger.CreateSignInLogEntry(LogSource.APPLICATIONSERVER, personDescription, (string)Session["SystemID"]);
                            Response.Redirect("~/CustomerPortal.aspx", false);
                        }
                        else
                        {
                            String userLevel = "System Privilege: ADMINISTRATOR";
                            FailureText.Text = "You must have administrative privileges to Sign In";
                            AppManagerBase.Instance.SystemLogger.CreateFailedAuthorizationLogEntry(LogSource.WEBPAGE, null, personDescription, userLevel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception on either path shows a generic message, puts the exception text
                // behind the details link, and logs a failed authentication for the typed user
                // name.
                FailureText.Text = "Authentication Failed";
                HiddenFieldErrorDetail.Value = ex.Message;
                LinkButtonErrorDetails.Visible = true;
                AppManagerBase.Instance.SystemLogger.CreateFailedAuthenticationLogEntry(LogSource.APPLICATIONSERVER, null, UserName.Text, FailureText.Text);
            }
        }

        /// <summary>
        /// The local path does not read the system id, so checking fills the field with '*' and
        /// locks it; unchecking clears and unlocks it.
        /// </summary>
        protected void LocalAdmin_CheckedChanged(Object sender, EventArgs e)
        {
            SystemID.Text = LocalAdmin.Checked ? "*" : "";
            SystemID.Enabled = !LocalAdmin.Checked;
        }
    }
}
