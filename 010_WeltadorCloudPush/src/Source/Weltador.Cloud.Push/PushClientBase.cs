/*
 * Registers, updates or removes a device's push handle and sends notifications through Azure
 * Notification Hubs. The platform driver is chosen from the os string on every call. Each public
 * method builds a fresh NotificationHubClient from the three stored settings, hands it to the
 * driver, and blocks on the driver's result. Derived classes supply the settings through the
 * protected constructor, and an override of Configure can replace the connection string and hub
 * path through ChangeConfigurationValues.
 */
using System;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.Push
{
    public class PushClientBase : IPushClient
    {
        /// <summary>
        /// Returns null when pnsHandle is null or empty, because the driver then deletes the
        /// registration and reports no description.
        /// </summary>
        public IPushRegistry RegisterPnsHandle(string registrationId, string pnsHandle, string os, string tag)
        {
            IPushDriver driver = PushDriver.Create(os);
            // Settings are read at call time, so values changed by ChangeConfigurationValues apply
            // from the next call on.
            var hub = Microsoft.Azure.NotificationHubs.NotificationHubClient.CreateClientFromConnectionString(m_connectionString, m_notificationHubPath, m_enableTestSend);
            return PushRegistry.Create(driver.RegisterPnsHandle(hub, registrationId, pnsHandle, tag).GetResult());
        }

        public INotificationResult SendNotification(PushContent content, string os, string tag)
        {
            IPushDriver driver = PushDriver.Create(os);
            var hub = Microsoft.Azure.NotificationHubs.NotificationHubClient.CreateClientFromConnectionString(m_connectionString, m_notificationHubPath, m_enableTestSend);
            var outcome = driver.SendNotification(hub, content, tag).GetOutcome();

            // A null outcome is passed on as null rather than as a result with zero counts.
            if (outcome == null)
                return null;

            return new NotificationResult()
            {
                Failure = outcome.Failure,
                Success = outcome.Success
            };
        }

        protected PushClientBase(string connectionString, string notificationHubPath, bool enableTestSend)
        {
            m_connectionString = connectionString;
            m_notificationHubPath = notificationHubPath;
            m_enableTestSend = enableTestSend;
        }

        public virtual void Configure(AppConfigurationBase appConfigBase)
        {
        }

        /// <summary>
        /// The test-send flag is set only by the constructor and stays unchanged here.
        /// </summary>
        protected void ChangeConfigurationValues(string connectionString, string notificationHubPath)
        {
            m_connectionString = connectionString;
            m_notificationHubPath = notificationHubPath;
        }

        private string m_connectionString;
        private string m_notificationHubPath;
        private bool m_enableTestSend;

        private class PushRegistry : IPushRegistry
        {
            /// <summary>
            /// Keeps only the id and expiry of the hub description; a null description gives null.
            /// </summary>
            public static IPushRegistry Create(Microsoft.Azure.NotificationHubs.RegistrationDescription description)
            {
                if (description == null)
                    return null;

                return new PushRegistry(description.RegistrationId, description.ExpirationTime);
            }

            public string RegistrationId { get; private set; }
            public DateTime? ExpirationTime { get; private set; }

            protected PushRegistry(string registrationId, DateTime? expirationTime)
            {
                RegistrationId = registrationId;
                ExpirationTime = expirationTime;
            }
        }
    }
}
