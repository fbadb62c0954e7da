/*
 * Turns a platform name into a driver that formats a payload and calls the matching Notification
 * Hubs API for Android (GCM), Apple or Windows. Registration enters through the public
 * RegisterPnsHandle. That method deletes the registration when no handle is given and otherwise
 * lets the platform override create or update one. Each hub call is wrapped in a small awaiter,
 * and results appear only when GetResult or GetOutcome blocks on the task, so failures surface
 * there. Windows sends a badge message and an optional toast message, and their counts are summed
 * into one outcome.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Weltador.Cloud.ObjectModel;
using Microsoft.Azure.NotificationHubs;
using Newtonsoft.Json;

namespace Weltador.Cloud.Push
{ 
    public abstract class PushDriver : IPushDriver
    {
        /// <summary>
        /// Each test is a case-insensitive prefix match, tried in order. "Android 14" and "ios"
        /// both resolve, while "Win" or "Linux" throw ArgumentOutOfRangeException, and null or
        /// empty throws ArgumentNullException.
        /// </summary>
        public static IPushDriver Create(string os)
        {
            if (string.IsNullOrEmpty(os))
                throw new ArgumentNullException("os");

            if (os.StartsWith("Android", StringComparison.InvariantCultureIgnoreCase))
                return new AndroidPushDriver();

            if (os.StartsWith("iOS", StringComparison.InvariantCultureIgnoreCase))
                return new ApplePushDriver();

            if (os.StartsWith("Windows", StringComparison.InvariantCultureIgnoreCase))
                return new WindowsPushDriver();

            throw new ArgumentOutOfRangeException("os");
        }

        /// <summary>
        /// The single tag is passed on as a one-element array, exactly as given.
        /// </summary>
        public IRegistrationResult RegisterPnsHandle(NotificationHubClient hub, string registrationId, string pnsHandle, string tag)
        {
            if (hub == null)
                throw new ArgumentNullException("hub");

            IRegistrationResult result = null;

            // A null or empty handle means unregister. The delete for registrationId starts at
            // once, and GetResult waits for it and then returns null.
            if (!string.IsNullOrEmpty(pnsHandle))
                result = RegisterPnsHandle(hub, registrationId, pnsHandle, new string[] { tag });

            else
                result = new UnregisterAwaiter(hub.DeleteRegistrationAsync(registrationId));

            return result;
        }

        public abstract INotificationOutcome SendNotification(NotificationHubClient hub, PushContent content, string tag);

        protected abstract IRegistrationResult RegisterPnsHandle(NotificationHubClient hub, string registrationId, string pnsHandle, IEnumerable<string> tags);

        /// <summary>
        /// Resolved once and shared by all three drivers to put an existing id on a newly built
        /// description before an update.
        /// </summary>
        private static readonly PropertyInfo RegistrationIdProperty = typeof(RegistrationDescription).GetProperty("RegistrationId");

        private class AndroidPushDriver : PushDriver
        {
            public AndroidPushDriver()
            {
            }

            /// <summary>
            /// Builds a flat indented object. For example, Alert "Hi" and Badge 3 give
            /// {"alert":"Hi","badge":3}. The alert is left out when empty, but the badge is always
            /// written, even when it is 0.
            /// </summary>
            private static string ToJson(PushContent content)
            {
                var sb = new StringBuilder();

                using (var sw = new StringWriter(sb))
                {
                    using (JsonWriter jw = new JsonTextWriter(sw))
                    {
                        jw.Formatting = Newtonsoft.Json.Formatting.Indented;
                        jw.WriteStartObject();

                        if (!string.IsNullOrEmpty(content.Alert))
                        {
                            jw.WritePropertyName("alert");
                            jw.WriteValue(content.Alert);
                        }

                        jw.WritePropertyName("badge");
                        jw.WriteValue(content.Badge);

                        jw.WriteEndObject();

                        return sb.ToString();
                    }
                }
            }

            protected override IRegistrationResult RegisterPnsHandle(NotificationHubClient hub, string registrationId, string pnsHandle, IEnumerable<string> tags)
            {
                if (hub == null)
                    throw new ArgumentNullException("hub");

                var registration = new GcmRegistrationDescription(pnsHandle, tags);
                var task = default(System.Threading.Tasks.Task<GcmRegistrationDescription>);

                // An empty id creates a new registration. Otherwise the id is set on the
                // description so that the hub updates that registration instead of adding one.
                if (string.IsNullOrEmpty(registrationId))
                    task = hub.CreateRegistrationAsync(registration);

                else
                {
                    // The type of the registration is not known so we are forced to use a private property.
                    RegistrationIdProperty.SetValue(registration, registrationId, null);
                    task = hub.UpdateRegistrationAsync(registration);
                }

                return new RegistrationAwaiter<GcmRegistrationDescription>(task);
            }

            public override INotificationOutcome SendNotification(NotificationHubClient hub, PushContent content, string tag)
            {
                // The JSON is sent as a GCM native message to devices registered with the given
                // tag.
                return new NotificationAwaiter(hub.SendGcmNativeNotificationAsync(ToJson(content), tag));
            }
        }

        private class ApplePushDriver : PushDriver
        {
            public ApplePushDriver()
            {
            }

            /// <summary>
            /// Writes the same fields as the Android payload but nested under "aps". For example,
            /// Alert "Hi" and Badge 3 give {"aps":{"alert":"Hi","badge":3}}.
            /// </summary>
            private static string ToJson(PushContent content)
            {
                var sb = new StringBuilder();

                using (var sw = new StringWriter(sb))
                {
                    using (JsonWriter jw = new JsonTextWriter(sw))
                    {
                        jw.Formatting = Newtonsoft.Json.Formatting.Indented;
                        jw.WriteStartObject();
                        jw.WritePropertyName("aps");
                        jw.WriteStartObject();

                        if (!string.IsNullOrEmpty(content.Alert))
                        {
                            jw.WritePropertyName("alert");
                            jw.WriteValue(content.Alert);
                        }

                        jw.WritePropertyName("badge");
                        jw.WriteValue(content.Badge);

                        jw.WriteEndObject();
                        jw.WriteEndObject();

                        return sb.ToString();
                    }
                }
            }

            protected override IRegistrationResult RegisterPnsHandle(NotificationHubClient hub, string registrationId, string pnsHandle, IEnumerable<string> tags)
            {
                if (hub == null)
                    throw new ArgumentNullException("hub");

                var registration = new AppleRegistrationDescription(pnsHandle, tags);
                var task = default(System.Threading.Tasks.Task<AppleRegistrationDescription>);

                // The choice between create and update follows the same rule as in the Android
                // driver, and the same shared property sets the id.
                if (string.IsNullOrEmpty(registrationId))
                    task = hub.CreateRegistrationAsync(registration);

                else
                {
                    // The type of the registration is not known so we are forced to use a private property.
                    RegistrationIdProperty.SetValue(registration, registrationId, null);
                    task = hub.UpdateRegistrationAsync(registration);
                }

                return new RegistrationAwaiter<AppleRegistrationDescription>(task);
            }

            public override INotificationOutcome SendNotification(NotificationHubClient hub, PushContent content, string tag)
            {
                if (hub == null)
                    throw new ArgumentNullException("hub");

                return new NotificationAwaiter(hub.SendAppleNativeNotificationAsync(ToJson(content), tag));
            }
        }

        private class WindowsPushDriver : PushDriver
        {
            public WindowsPushDriver()
            {
            }

            /// <summary>
            /// Returns one or two payloads. A badge is always included, with value "none" for 0 or
            /// the invariant-culture number otherwise, for example &lt;badge value="5" /&gt;. A
            /// ToastText01 toast follows only when Alert is non-empty. The XmlWriter escapes the
            /// alert text, and the XML declaration is omitted so each string is a bare element.
            /// </summary>
            private static IEnumerable<string> ToXml(PushContent content)
            {
                var xml = new List<string>();

                xml.Add(content.Badge == 0 ? "<badge value=\"none\" />" : "<badge value=\"" + content.Badge.ToString(CultureInfo.InvariantCulture) + "\" />");

                if (!string.IsNullOrEmpty(content.Alert))
                {
                    var sb = new StringBuilder();

                    using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = false, OmitXmlDeclaration = true }))
                    {
                        writer.WriteStartElement("toast");
                        writer.WriteStartElement("visual");
                        writer.WriteStartElement("binding");
                        writer.WriteAttributeString("template", "ToastText01");
                        writer.WriteStartElement("text");
                        writer.WriteAttributeString("id", "1");
                        writer.WriteString(content.Alert);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        // The writer buffers output, so it must be flushed before sb is read;
                        // without the flush the toast string could be cut short.
                        writer.Flush();

                        xml.Add(sb.ToString());
                    }
                }

                return xml;
            }

            protected override IRegistrationResult RegisterPnsHandle(NotificationHubClient hub, string registrationId, string pnsHandle, IEnumerable<string> tags)
            {
                if (hub == null)
                    throw new ArgumentNullException("hub");

                var registration = new WindowsRegistrationDescription(pnsHandle, tags);
                var task = default(System.Threading.Tasks.Task<WindowsRegistrationDescription>);

                // An empty id creates a registration; otherwise the shared property sets the id
                // and the hub updates it.
                if (string.IsNullOrEmpty(registrationId))
                    task = hub.CreateRegistrationAsync(registration);

                else
                {
                    // The type of the registration is not known so we are forced to use a private property.
                    RegistrationIdProperty.SetValue(registration, registrationId, null);
                    task = hub.UpdateRegistrationAsync(registration);
                }

                return new RegistrationAwaiter<WindowsRegistrationDescription>(task);
            }

            public override INotificationOutcome SendNotification(NotificationHubClient hub, PushContent content, string tag)
            {
                if (hub == null)
                    throw new ArgumentNullException("hub");

                // Select is lazy, so no send starts until MultipleAwaiter enumerates the sequence
                // in GetOutcome. Each call to GetOutcome therefore issues the badge and toast
                // sends again.
                return new MultipleAwaiter(ToXml(content).Select(x => hub.SendWindowsNativeNotificationAsync(x, tag)));
            }
        }

        private class UnregisterAwaiter : IRegistrationResult
        {
            private System.Threading.Tasks.Task m_task;

            public UnregisterAwaiter(System.Threading.Tasks.Task task)
            {
                m_task = task;
            }

            public RegistrationDescription GetResult()
            {
                // Wait blocks until the delete finishes and rethrows a failure wrapped in
                // AggregateException. The null return tells PushClientBase that no registration
                // remains.
                m_task.Wait();
                return null;
            }
        }

        private class RegistrationAwaiter<T> : IRegistrationResult where T : RegistrationDescription
        {
            private System.Threading.Tasks.Task<T> m_task;

            public RegistrationAwaiter(System.Threading.Tasks.Task<T> task)
            {
                m_task = task;
            }

            public RegistrationDescription GetResult()
            {
                // Result blocks until the create or update completes and rethrows a failure
                // wrapped in AggregateException.
                return m_task.Result;
            }
        }

        private class NotificationAwaiter : INotificationOutcome
        {
            private System.Threading.Tasks.Task<NotificationOutcome> m_task;

            public NotificationAwaiter(System.Threading.Tasks.Task<NotificationOutcome> task)
            {
                m_task = task;
            }

            public NotificationOutcome GetOutcome()
            {
                // Blocks until the hub reports the single send.
                return m_task.Result;
            }
        }

        private class MultipleAwaiter : INotificationOutcome
        {
            private IEnumerable<System.Threading.Tasks.Task<NotificationOutcome>> m_tasks;

            public MultipleAwaiter(IEnumerable<System.Threading.Tasks.Task<NotificationOutcome>> tasks)
            {
                m_tasks = tasks;
            }

            /// <summary>
            /// Sums the counts over all messages. For example, a badge and a toast that each report
            /// Success 1 give Success 2. If any send faults, WhenAll faults and Result throws
            /// instead of returning partial counts.
            /// </summary>
            public NotificationOutcome GetOutcome()
            {
                var outcome = new NotificationOutcome();
                // WhenAll enumerates the lazy sequence once, which starts every send before any
                // result is awaited.
                var task = System.Threading.Tasks.Task.WhenAll(m_tasks);

                outcome.Success = task.Result.Select(x => x.Success).Sum();
                outcome.Failure = task.Result.Select(x => x.Failure).Sum();

                return outcome;
            }
        }
    }

    public interface INotificationOutcome
    {
        NotificationOutcome GetOutcome();
    }

    /// <summary>
    /// Both methods return deferred handles rather than values; PushClientBase reads them at once
    /// by blocking.
    /// </summary>
    public interface IPushDriver
    {
        IRegistrationResult RegisterPnsHandle(NotificationHubClient hub, string registrationId, string pnsHandle, string tag);
        INotificationOutcome SendNotification(NotificationHubClient hub, PushContent content, string tag);
    }

    /// <summary>
    /// GetResult can return null, as it does after an unregister.
    /// </summary>
    public interface IRegistrationResult
    {
        RegistrationDescription GetResult();
    }
}
