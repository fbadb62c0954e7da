// Stand-in for the Exchange Web Services Managed API: EmailMessage.SendAndSaveCopy writes the mail as a MIME (.eml)
// file into the folder named by the appSetting "MailPickupDirectory" (a pickup folder, as SMTP servers read them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion
    {
        Exchange2007_SP1,
        Exchange2010,
        Exchange2010_SP1,
        Exchange2010_SP2,
        Exchange2013
    }

    public enum BodyType
    {
        HTML,
        Text
    }

    /// <summary>
    /// Credentials of the mailbox that sends.
    /// </summary>
    public sealed class WebCredentials
    {
        public WebCredentials(string username, string password)
        {
            Credentials = new NetworkCredential(username, password);
        }

        public ICredentials Credentials { get; private set; }
    }

    /// <summary>
    /// The Exchange service a message is sent through.
    /// </summary>
    public sealed class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        public ExchangeVersion RequestedServerVersion { get; private set; }

        public WebCredentials Credentials { get; set; }

        /// <summary>
        /// Neither Url nor Credentials is read when a message is sent, because nothing goes over
        /// the network. The managed API sends its requests to this Url with these credentials.
        /// </summary>
        public Uri Url { get; set; }
    }

    /// <summary>
    /// A mailbox: display name and address.
    /// </summary>
    public sealed class EmailAddress
    {
        public EmailAddress(string smtpAddress) : this(null, smtpAddress)
        {
        }

        public EmailAddress(string name, string smtpAddress)
        {
            Name = name;
            Address = smtpAddress;
        }

        public string Name { get; set; }

        public string Address { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? Address : string.Format("\"{0}\" <{1}>", Name.Replace("\"", "'"), Address);
        }
    }

    public sealed class EmailAddressCollection : IEnumerable<EmailAddress>
    {
        private readonly List<EmailAddress> items = new List<EmailAddress>();

        public EmailAddress Add(string smtpAddress)
        {
            var address = new EmailAddress(smtpAddress);
            items.Add(address);
            return address;
        }

        public void Add(EmailAddress emailAddress)
        {
            items.Add(emailAddress);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator<EmailAddress> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The body of a message; a string converts to an HTML body.
    /// </summary>
    public sealed class MessageBody
    {
        public MessageBody(BodyType bodyType, string text)
        {
            BodyType = bodyType;
            Text = text;
        }

        public BodyType BodyType { get; set; }

        public string Text { get; set; }

        public static implicit operator MessageBody(string textBody)
        {
            return new MessageBody(BodyType.HTML, textBody);
        }

        public static implicit operator string(MessageBody messageBody)
        {
            return messageBody == null ? null : messageBody.Text;
        }
    }

    public abstract class Attachment
    {
        public string Name { get; set; }

        public string ContentId { get; set; }

        public string ContentType { get; set; }
    }

    public sealed class FileAttachment : Attachment
    {
        internal byte[] Content;
    }

    public sealed class AttachmentCollection : IEnumerable<Attachment>
    {
        private readonly List<Attachment> items = new List<Attachment>();

        public FileAttachment AddFileAttachment(string name, Stream contentStream)
        {
            var content = new MemoryStream();
            // The stream is copied to its end as soon as it is added. The managed API keeps the
            // stream and reads it only when the message is sent.
            if (contentStream != null)
                contentStream.CopyTo(content);
            var attachment = new FileAttachment { Name = name, Content = content.ToArray() };
            items.Add(attachment);
            return attachment;
        }

        public FileAttachment AddFileAttachment(string fileName)
        {
            // The file is opened and read at once, so a missing file throws here. The managed API
            // keeps the file name and reads the file only when the message is sent.
            using (var stream = File.OpenRead(fileName))
                return AddFileAttachment(Path.GetFileName(fileName), stream);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator<Attachment> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A mail message.
    /// </summary>
    public sealed class EmailMessage
    {
        public EmailMessage(ExchangeService service)
        {
            if (service == null)
                throw new ArgumentNullException("service");
            Service = service;
            ToRecipients = new EmailAddressCollection();
            CcRecipients = new EmailAddressCollection();
            BccRecipients = new EmailAddressCollection();
            Attachments = new AttachmentCollection();
        }

        public ExchangeService Service { get; private set; }

        public EmailAddress From { get; set; }

        public EmailAddressCollection ToRecipients { get; private set; }

        public EmailAddressCollection CcRecipients { get; private set; }

        public EmailAddressCollection BccRecipients { get; private set; }

        public string Subject { get; set; }

        public MessageBody Body { get; set; }

        public AttachmentCollection Attachments { get; private set; }

        /// <summary>
        /// Sends the message: writes it as a .eml file into the folder of the appSetting "MailPickupDirectory".
        /// </summary>
        public void SendAndSaveCopy()
        {
            // No copy is saved to a Sent Items folder; the .eml file is the only trace of the
            // message. The managed API also saves a copy in the sender's Sent Items.
            string folder = ConfigurationManager.AppSettings["MailPickupDirectory"];
            if (string.IsNullOrEmpty(folder))
                throw new InvalidOperationException("The appSetting 'MailPickupDirectory' names no folder for outgoing mail.");
            if (ToRecipients.Count + CcRecipients.Count + BccRecipients.Count == 0)
                throw new InvalidOperationException("The message has no recipient.");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + "-" + Guid.NewGuid().ToString("N") + ".eml");
            File.WriteAllText(path, ToMime(), Encoding.ASCII);
        }

        private string ToMime()
        {
            string boundary = "=_" + Guid.NewGuid().ToString("N");
            var mime = new StringBuilder();
            if (From != null)
                mime.Append("From: ").Append(From).Append("\r\n");
            AppendAddresses(mime, "To", ToRecipients);
            AppendAddresses(mime, "Cc", CcRecipients);
            AppendAddresses(mime, "Bcc", BccRecipients);
            mime.Append("Subject: =?utf-8?B?").Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(Subject ?? ""))).Append("?=\r\n");
            mime.Append("Date: ").Append(DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture)).Append("\r\n");
            mime.Append("MIME-Version: 1.0\r\n");
            mime.Append("Content-Type: multipart/related; boundary=\"").Append(boundary).Append("\"\r\n\r\n");
            var body = Body ?? new MessageBody(BodyType.Text, "");
            mime.Append("--").Append(boundary).Append("\r\n");
            mime.Append("Content-Type: ").Append(body.BodyType == BodyType.HTML ? "text/html" : "text/plain").Append("; charset=utf-8\r\n");
            mime.Append("Content-Transfer-Encoding: base64\r\n\r\n");
            AppendBase64(mime, Encoding.UTF8.GetBytes(body.Text ?? ""));
            foreach (FileAttachment attachment in Attachments.OfType<FileAttachment>())
            {
                mime.Append("--").Append(boundary).Append("\r\n");
                mime.Append("Content-Type: ").Append(attachment.ContentType ?? "application/octet-stream").Append("; name=\"").Append(attachment.Name).Append("\"\r\n");
                mime.Append("Content-Transfer-Encoding: base64\r\n");
                if (!string.IsNullOrEmpty(attachment.ContentId))
                    mime.Append("Content-ID: <").Append(attachment.ContentId).Append(">\r\n");
                mime.Append("Content-Disposition: ").Append(string.IsNullOrEmpty(attachment.ContentId) ? "attachment" : "inline").Append("; filename=\"").Append(attachment.Name).Append("\"\r\n\r\n");
                AppendBase64(mime, attachment.Content);
            }
            mime.Append("--").Append(boundary).Append("--\r\n");
            return mime.ToString();
        }

        private static void AppendAddresses(StringBuilder mime, string header, EmailAddressCollection addresses)
        {
            if (addresses.Count > 0)
                mime.Append(header).Append(": ").Append(string.Join(", ", addresses.Select(a => a.ToString()))).Append("\r\n");
        }

        private static void AppendBase64(StringBuilder mime, byte[] data)
        {
            string text = Convert.ToBase64String(data);
            for (int i = 0; i < text.Length; i += 76)
                mime.Append(text.Substring(i, Math.Min(76, text.Length - i))).Append("\r\n");
        }
    }
}
