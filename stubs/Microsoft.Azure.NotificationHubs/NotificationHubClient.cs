// Stand-in for Microsoft.Azure.NotificationHubs.NotificationHubClient (Azure Notification Hubs client). The hubs live
// in the memory of this process, one per namespace endpoint and hub path, shared by all clients of that hub: a hub
// keeps the registrations created, updated and deleted through it, and a native send reaches the unexpired
// registrations of that platform whose tags match the tag expression; the outcome counts them. The devices' push
// services are not reachable from here: each delivery is written to the trace.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace Microsoft.Azure.NotificationHubs
{
    /// <summary>
    /// A client of one notification hub.
    /// </summary>
    public class NotificationHubClient
    {
        // A registration lives 90 days unless it is updated.
        private static readonly TimeSpan RegistrationLifetime = TimeSpan.FromDays(90);

        private static readonly ConcurrentDictionary<string, Hub> Hubs = new ConcurrentDictionary<string, Hub>(StringComparer.OrdinalIgnoreCase);

        private class Hub
        {
            public readonly object Lock = new object();
            public readonly Dictionary<string, RegistrationDescription> Registrations = new Dictionary<string, RegistrationDescription>(StringComparer.Ordinal);
        }

        private readonly Hub mHub;
        private readonly string mPath;

        private NotificationHubClient(Hub hub, string path)
        {
            mHub = hub;
            mPath = path;
        }

        /// <summary>
        /// A client of the hub <paramref name="notificationHubPath"/> in the namespace whose connection string
        /// ("Endpoint=sb://…;SharedAccessKeyName=…;SharedAccessKey=…") is given. Sends are always carried out;
        /// <paramref name="enableTestSend"/> only asked the service for per-device results.
        /// </summary>
        public static NotificationHubClient CreateClientFromConnectionString(string connectionString, string notificationHubPath, bool enableTestSend)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException("connectionString");
            if (string.IsNullOrEmpty(notificationHubPath))
                throw new ArgumentNullException("notificationHubPath");

            string endpoint = null;
            foreach (string part in connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = part.IndexOf('=');
                if (equals > 0 && part.Substring(0, equals).Trim().Equals("Endpoint", StringComparison.OrdinalIgnoreCase))
                    endpoint = part.Substring(equals + 1).Trim();
            }
            Uri endpointUri;
            if (string.IsNullOrEmpty(endpoint) || !Uri.TryCreate(endpoint, UriKind.Absolute, out endpointUri))
                throw new ArgumentException("The connection string has no valid Endpoint.", "connectionString");

            string path = endpointUri.Host + "/" + notificationHubPath.Trim('/');
            return new NotificationHubClient(Hubs.GetOrAdd(path, x => new Hub()), path);
        }

        /// <summary>
        /// Adds the registration; the result is the hub's copy, with its id and expiration time.
        /// </summary>
        public Task<T> CreateRegistrationAsync<T>(T registration) where T : RegistrationDescription
        {
            return Run(() =>
            {
                if (registration == null)
                    throw new ArgumentNullException("registration");

                var stored = (T)registration.Copy();
                stored.RegistrationId = Guid.NewGuid().ToString("N");
                stored.ExpirationTime = DateTime.UtcNow.Add(RegistrationLifetime);
                lock (mHub.Lock)
                {
                    mHub.Registrations.Add(stored.RegistrationId, stored);
                }
                return (T)stored.Copy();
            });
        }

        /// <summary>
        /// Replaces the registration with the same id (its handle and tags) and renews its expiration time.
        /// </summary>
        public Task<T> UpdateRegistrationAsync<T>(T registration) where T : RegistrationDescription
        {
            return Run(() =>
            {
                if (registration == null)
                    throw new ArgumentNullException("registration");
                if (string.IsNullOrEmpty(registration.RegistrationId))
                    throw new ArgumentException("The registration has no RegistrationId.", "registration");

                var stored = (T)registration.Copy();
                stored.ExpirationTime = DateTime.UtcNow.Add(RegistrationLifetime);
                lock (mHub.Lock)
                {
                    RegistrationDescription existing;
                    if (!mHub.Registrations.TryGetValue(stored.RegistrationId, out existing) || IsExpired(existing))
                        throw new InvalidOperationException(string.Format("Registration '{0}' does not exist in hub '{1}'.", stored.RegistrationId, mPath));
                    mHub.Registrations[stored.RegistrationId] = stored;
                }
                return (T)stored.Copy();
            });
        }

        /// <summary>
        /// Removes the registration.
        /// </summary>
        public Task DeleteRegistrationAsync(string registrationId)
        {
            return Run(() =>
            {
                if (string.IsNullOrEmpty(registrationId))
                    throw new ArgumentNullException("registrationId");

                lock (mHub.Lock)
                {
                    if (!mHub.Registrations.Remove(registrationId))
                        throw new InvalidOperationException(string.Format("Registration '{0}' does not exist in hub '{1}'.", registrationId, mPath));
                }
                return true;
            });
        }

        public Task<NotificationOutcome> SendGcmNativeNotificationAsync(string jsonPayload, string tagExpression)
        {
            return Run(() => Send(PushPlatform.Gcm, jsonPayload, tagExpression));
        }

        public Task<NotificationOutcome> SendAppleNativeNotificationAsync(string jsonPayload, string tagExpression)
        {
            return Run(() => Send(PushPlatform.Apple, jsonPayload, tagExpression));
        }

        /// <summary>
        /// Sends a WNS payload; its root element (badge, tile or toast) gives the kind of notification.
        /// </summary>
        public Task<NotificationOutcome> SendWindowsNativeNotificationAsync(string windowsNativePayload, string tagExpression)
        {
            return Run(() =>
            {
                string kind = GetRootElement(windowsNativePayload);
                if (kind != "badge" && kind != "tile" && kind != "toast")
                    throw new ArgumentException("The payload is no WNS badge, tile or toast notification.", "windowsNativePayload");
                return Send(PushPlatform.Windows, windowsNativePayload, tagExpression);
            });
        }

        private NotificationOutcome Send(PushPlatform platform, string payload, string tagExpression)
        {
            if (string.IsNullOrEmpty(payload))
                throw new ArgumentNullException("payload");

            // No tag expression: a broadcast to every registration of the platform.
            Func<ISet<string>, bool> matches = string.IsNullOrWhiteSpace(tagExpression) ? (tags => true) : TagExpression.Parse(tagExpression);

            List<RegistrationDescription> targets;
            lock (mHub.Lock)
            {
                foreach (string expired in mHub.Registrations.Values.Where(IsExpired).Select(x => x.RegistrationId).ToList())
                    mHub.Registrations.Remove(expired);

                targets = mHub.Registrations.Values.Where(x => x.Platform == platform && matches(x.Tags)).ToList();
            }

            foreach (var target in targets)
            {
                Trace.TraceInformation("Notification hub {0}: {1} notification to registration {2} (handle {3}): {4}", mPath, platform, target.RegistrationId, target.PnsHandle, payload);
            }

            return new NotificationOutcome { Success = targets.Count, Failure = 0 };
        }

        private static bool IsExpired(RegistrationDescription registration)
        {
            return registration.ExpirationTime.HasValue && registration.ExpirationTime.Value <= DateTime.UtcNow;
        }

        private static string GetRootElement(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            try
            {
                using (var reader = XmlReader.Create(new StringReader(xml)))
                {
                    reader.MoveToContent();
                    return reader.LocalName;
                }
            }
            catch (XmlException)
            {
                return null;
            }
        }

        // The service answers asynchronously: the work is done here and its result or failure is handed over as a task.
        private static Task<T> Run<T>(Func<T> operation)
        {
            var completion = new TaskCompletionSource<T>();
            try
            {
                completion.SetResult(operation());
            }
            catch (Exception e)
            {
                completion.SetException(e);
            }
            return completion.Task;
        }
    }
}
