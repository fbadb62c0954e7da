/*
 * Builds HTML mails from resource templates with {Name} placeholders and sends them through
 * Exchange Web Services. The public methods fill a template and pick recipients, then hand
 * everything to SendMailMessage, which takes its arguments in the order to, bcc, cc. The
 * configured MailTouchApps mailbox is the sender of every mail and is also copied into several
 * mails. SendWarningMessage first reads the subscription's contact, dates and transaction totals
 * from SQL Server. It then chooses a limit-reached or an approaching-limit template. Send failures
 * are traced, not thrown.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Web;
namespace Weltador.Cloud.AdminDb
{
public class MailHelper
    {

        public void SendTestMail()
        {
            // The test mail goes only to the configured mailbox itself. A missing MailTouchApps
            // setting makes ToString throw NullReferenceException.
            string appSettingsMail = ConfigurationManager.AppSettings["MailTouchApps"].ToString();
            SendMailMessage(appSettingsMail, "", "", "WELTADOR Touch Apps Cloud Test Mail", Properties.Resources.TestMail);
        }

        public void SendMail (string message, string title, Dictionary<string,string> parameters, string to, string cc = null, string bcc = null)
        {
            string appSettingsMail = ConfigurationManager.AppSettings["MailTouchApps"].ToString();
            // The configured mailbox is always added as bcc, and an extra bcc is joined with ';',
            // which AddAddresses splits again. Example: bcc "x;y" yields three bcc entries.
            SendMailMessage(to, bcc == null ? appSettingsMail : appSettingsMail + ";" + bcc, cc, title, ReplaceParameters(message, parameters));
        }

        public void SendSystemRegistrationMail (string systemID, string customerTechContact, string customerTechContactEmail, string weltadorTechContactEmail)
        {
            string appSettingsMail = ConfigurationManager.AppSettings["MailTouchApps"].ToString();
            // Values are HTML-encoded because the template is sent as HTML. The support contact
            // goes in as cc and the configured mailbox as bcc.
            SendMailMessage(customerTechContactEmail, appSettingsMail, weltadorTechContactEmail, "WELTADOR Touch Apps Server registration confirmation", 
                Properties.Resources.CertificateRegistrationReceived.Replace("{SystemID}", HttpUtility.HtmlEncode(systemID)).Replace("{UserName}", HttpUtility.HtmlEncode(customerTechContact)));
        }

        public void SendWarningMessage(bool sendMail, string SystemId, bool SendTouchApps)
        {
            string UserName, UserEmail, StartDate, EndDate, WELTADORCustomerId, OrderedQty, RemainingQty;
            SqlDataReader reader, reader1;
            // connection and connection1 name the same SqlConnection object, so both queries share
            // one open connection.
            SqlConnection connection, connection1 = connection = new SqlConnection(ConfigurationManager.ConnectionStrings["CloudConnectionString"].ConnectionString);

            string appSettingsMail = ConfigurationManager.AppSettings["MailTouchApps"].ToString();
            // Nothing is read or sent unless sendMail is true.
            if (sendMail)
            {
                try
                {
                    connection.Open();
                    // Finds the service order of the installation. Only the first row returned is
                    // used, and no mail is sent when there is none.
                    SqlCommand command = new SqlCommand("select admin_contact_name, admin_contact_email, valid_from, valid_to, weltador_customer_id from ifsapp.service_order_tab where service_order_id in (select service_order_id from ifsapp.service_instance_tab where cloud_installation_id = @SystemId)", connection);
                    command.Parameters.AddWithValue("@SystemID", SystemId);
                    reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        UserName = reader["admin_contact_name"].ToString();
                        UserEmail = reader["admin_contact_email"].ToString();
                        StartDate = reader["valid_from"].ToString();
                        // Keeps the text before the first space, which drops the time part when
                        // the value prints as date followed by time.
                        StartDate = StartDate.Split(' ')[0];
                        EndDate = reader["valid_to"].ToString();
                        EndDate = EndDate.Split(' ')[0];
                        WELTADORCustomerId = reader["weltador_customer_id"].ToString();
                        // The reader is closed before the second command runs, because a
                        // connection allows only one open data reader unless multiple active
                        // result sets are enabled.
                        reader.Close();

                        SqlCommand command1 = new SqlCommand("select sum( ordered_quantity) as ordered_quantity, sum(remaining_quantity) as remaining_quantity from ifsapp.transaction_order_tab where service_order_id in (select service_order_id from ifsapp.service_instance_tab where cloud_installation_id = @SystemId)", connection1);
                        command1.Parameters.AddWithValue("@SystemID", SystemId);
                        reader1 = command1.ExecuteReader();
                        OrderedQty = RemainingQty = "";
                        int UsedPct = 0;
                        if (reader1.Read())
                        {
                            OrderedQty = reader1["ordered_quantity"].ToString();
                            RemainingQty = reader1["remaining_quantity"].ToString();
                            // Integer arithmetic truncates. Ordered 1000 and remaining 150 give
                            // 850 * 100 / 1000 = 85, and ordered 3 with remaining 2 gives 33. An
                            // empty or zero ordered total makes the conversion or division throw,
                            // which lands in the catch.
                            UsedPct = (Convert.ToInt32(OrderedQty) - Convert.ToInt32(RemainingQty)) * 100 / Convert.ToInt32(OrderedQty);
                        }
                        reader1.Close();

                        // SendTouchApps selects the limit-reached template and also copies the
                        // configured mailbox. Otherwise the approaching-limit template is used,
                        // and it also receives the remaining, used and percentage figures.
                        if (SendTouchApps)
                        {
                            string subject = "WELTADOR Touch Apps subscription transaction limit reached";
                            string message = Properties.Resources.ZeroWarningMailMessage;
                            message = message.Replace("{UserName}", HttpUtility.HtmlEncode(UserName));
                            message = message.Replace("{StartDate}", HttpUtility.HtmlEncode(StartDate));
                            message = message.Replace("{EndDate}", HttpUtility.HtmlEncode(EndDate));
                            message = message.Replace("{CustomerID}", HttpUtility.HtmlEncode(WELTADORCustomerId));
                            message = message.Replace("{OrderedQty}", OrderedQty);

                            SendMailMessage(UserEmail, "", appSettingsMail, subject, message);
                        }
                        else
                        {
                            string subject = "WELTADOR Touch Apps subscription is approaching transaction limit";
                            string message = Properties.Resources.WarningMailMessage;
                            message = message.Replace("{UserName}", HttpUtility.HtmlEncode(UserName));
                            message = message.Replace("{StartDate}", HttpUtility.HtmlEncode(StartDate));
                            message = message.Replace("{EndDate}", HttpUtility.HtmlEncode(EndDate));
                            message = message.Replace("{CustomerID}", HttpUtility.HtmlEncode(WELTADORCustomerId));
                            message = message.Replace("{OrderedQty}", OrderedQty);
                            message = message.Replace("{RemainingQty}", RemainingQty);
                            message = message.Replace("{UsedQty}", ( Convert.ToInt32(OrderedQty) - Convert.ToInt32(RemainingQty)).ToString());
                            message = message.Replace("{UsedPct}", UsedPct.ToString());

                            SendMailMessage(UserEmail, "", "", subject, message);
                        }
                    }
                }
                catch
                {
                    // Any exception is swallowed. The connection is closed here and again in
                    // finally, and calling Close on an already closed SqlConnection does nothing.
                    connection.Close();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        private string ReplaceParameters(string message, Dictionary<string,string> parameters)
        {
            string s = message;
            foreach (KeyValuePair<string,string> kvp in parameters)
            {
                // Each key is wrapped in braces and every occurrence is replaced. Example: key
                // SystemID with value S1 turns {SystemID} into S1.
                s = s.Replace("{" + kvp.Key + "}", kvp.Value);
            }
            return s;
        }

        // From https://msdn.microsoft.com/en-us/library/office/dn458789(v=exchg.150).aspx
        private void AddAddresses(EmailAddressCollection emailAddressCollection, string addressList)
        {
            // Each ';'-separated piece is added unchanged, so surrounding spaces or an empty piece
            // from a trailing ';' reach the collection as they are.
            foreach (string address in addressList.Split(';'))
            {
                emailAddressCollection.Add(address);
            }
        }

        /// <summary>
        /// Sends <paramref name="body"/> with <paramref name="subject"/> to <paramref name="to"/> adding <paramref name="cc"/> and <paramref name="bcc"/> in a SendMailMessage.
        /// </summary>
        private void SendMailMessage(string to, string bcc, string cc, string subject, string body)
        {
            // Reads the embedded header image from the assembly of the calling method, as a stream
            // that is later attached to the mail.
            Assembly aThisAssembly = Assembly.GetCallingAssembly();
            string[] s = aThisAssembly.GetManifestResourceNames();
            Stream stream = aThisAssembly.GetManifestResourceStream("Weltador.Cloud.AdminDb.Resources.mailHeader.gif");

            try
            {
                ExchangeService service = new ExchangeService(ExchangeVersion.Exchange2010);
                // Mailbox credentials come from the MailUser and MailPass app settings.
                string mailUser = ConfigurationManager.AppSettings["MailUser"].ToString();
                string mailPass = ConfigurationManager.AppSettings["MailPass"].ToString();
                WebCredentials webCredentials = new WebCredentials(mailUser, mailPass);

                service.Credentials = webCredentials;
                // Requests go to the Exchange Online EWS endpoint.
                service.Url = new Uri("https://outlook.office365.com/ews/exchange.asmx");

                EmailMessage email = new EmailMessage(service);

                if (!String.IsNullOrEmpty(to))
                {
                    AddAddresses(email.ToRecipients, to);
                }

                // The sender is always the configured MailTouchApps mailbox.
                email.From = new EmailAddress("WELTADOR Touch Apps", ConfigurationManager.AppSettings["MailTouchApps"].ToString());

                if (!String.IsNullOrEmpty(bcc))
                {
                    AddAddresses(email.BccRecipients, bcc);
                }

                if (!String.IsNullOrEmpty(cc))
                {
                    AddAddresses(email.CcRecipients, cc);
                }

                email.Subject = subject;
                email.Body = body;
                email.Body.BodyType = BodyType.HTML;

                // Attached inline with content id mailHeader, so the HTML body can show it through
                // a cid:mailHeader reference.
                FileAttachment fa = email.Attachments.AddFileAttachment("mailHeader.gif", stream);
                fa.ContentId = "mailHeader";
                fa.ContentType = "image/gif";

                // Sends the mail and keeps a copy in the sending mailbox's Sent Items folder.
                email.SendAndSaveCopy();
            }
            catch (Exception e)
            {
                // Failures are traced with the innermost exception's message and not rethrown, so
                // callers get no sign that sending failed.
                Trace.TraceError(e.GetBaseException().Message);
            }

        }
    }
}
