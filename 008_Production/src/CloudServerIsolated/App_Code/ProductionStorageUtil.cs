/*
 * Holds the lifetimes for client sessions, uplink sessions and device registration mails,
 * rereading them from appSettings at most once every ten minutes, and starts a background timer on
 * the first reread that purges expired sessions and old failed authentications and triggers the
 * usage-log upload. Client and uplink sessions are also checked on each read, and an expired one
 * is deleted and reported as null. Login blocking is done in order: AcquireAuthenticationLock
 * inserts an upper-cased user row, IsUserBlocked counts recent failures, and
 * ReleaseAuthenticationLock removes the row and either clears or records a failure. The remaining
 * methods are thin wrappers over the admin database data sources, plus a two-factor code check.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using System.Linq;
using System.Diagnostics;
using System.Configuration;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Utils;
using System.Data.SqlClient;
using System.Threading;
using System.Data;

namespace Weltador.Cloud.Production
{
    /// <summary>
    /// Manages session, device register and failed authentications lifetime savings for production server.
    /// Durations are in minutes.
    /// Lifetimes are in the appSettings file:
    ///   LifetimeClientSession
    ///   LifetimeDeviceRegister
    ///   LifetimeUplinkSession
    /// Timer settings are in the appSettings file:
    ///   AdminDatabaseTimerDue
    ///   AdminDatabaseTimerPeriod
    ///  </summary>
    public static class ProductionStorageUtil
    {
        /// <summary>
        /// MinValue makes the first CheckLifetimes call read the configuration at once.
        /// </summary>
        static DateTime _lastChecked = DateTime.MinValue;
        /// <summary>
        /// These defaults are kept whenever an appSettings key is missing or cannot be parsed.
        /// </summary>
        static TimeSpan _clientSessionLifetime = TimeSpan.FromMinutes(30);
        static TimeSpan _deviceRegisterLifetime = TimeSpan.FromDays(1);
        static TimeSpan _uplinkSessionLifetime = TimeSpan.FromMinutes(30);
        static TimeSpan _timerDue = TimeSpan.FromMinutes(3);
        static TimeSpan _timerPeriod = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Only used with Monitor.TryEnter in TimerProc, so a tick that overlaps a still-running
        /// pass is skipped rather than queued.
        /// </summary>
        static object _timerLock = new object();
        /// <summary>
        /// Stays null until the first CheckLifetimes call creates it, and StopTimer sets it back to
        /// null.
        /// </summary>
        static Timer _timer = null;


        //=== private ==========================================================

        static void CheckLifetimes()
        {
            var now = DateTime.UtcNow;
            // Throttles the configuration reads, e.g. last checked at 12:00: a call at 12:05
            // returns at once, a call at 12:11 rereads everything.
            if (_lastChecked + TimeSpan.FromMinutes(10) < now)
            {
                // The timestamp is updated before reading, so the next ten minutes are skipped
                // even if parsing keeps the old values.
                _lastChecked = now;
                string minutesClientSession = string.Empty;
                string minutesDeviceRegister = string.Empty;
                string minutesUplinkSession = string.Empty;
                string minutesTimerDue = string.Empty;
                string minutesTimerPeriod = string.Empty;

                // AppSettings returns null for a missing key, which ToTimeSpanFromMinutes treats
                // as "keep the current value".
                minutesClientSession = ConfigurationManager.AppSettings["LifetimeClientSession"];
                minutesDeviceRegister = ConfigurationManager.AppSettings["LifetimeDeviceRegister"];
                minutesUplinkSession = ConfigurationManager.AppSettings["LifetimeUplinkSession"];
                minutesTimerDue = ConfigurationManager.AppSettings["AdminDatabaseTimerDue"];
                minutesTimerPeriod = ConfigurationManager.AppSettings["AdminDatabaseTimerPeriod"];
                _clientSessionLifetime = ToTimeSpanFromMinutes(minutesClientSession, _clientSessionLifetime);
                _deviceRegisterLifetime = ToTimeSpanFromMinutes(minutesDeviceRegister, _deviceRegisterLifetime);
                _uplinkSessionLifetime = ToTimeSpanFromMinutes(minutesUplinkSession, _uplinkSessionLifetime);
                // Due time and period only matter when the timer is created below; later changes
                // are not applied to an existing timer.
                _timerDue = ToTimeSpanFromMinutes(minutesTimerDue, _timerDue);
                _timerPeriod = ToTimeSpanFromMinutes(minutesTimerPeriod, _timerPeriod);
                // The timer is created once; after StopTimer it is recreated by the next reread
                // that finds it null.
                if (_timer == null)
                {
                    try
                    {
                        // First tick after _timerDue, then every _timerPeriod, e.g. the defaults
                        // fire at 3, 8, 13 minutes after creation.
                        _timer = new Timer(TimerProc, null, _timerDue, _timerPeriod);
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        // Negative config values make the Timer constructor throw; _timer then
                        // stays null and creation is tried again at the next reread.
                        Trace.TraceInformation("### CheckLifetimes Timer: " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Parses minutes as a double with the current culture, e.g. "2.5" gives 2 minutes 30
        /// seconds, while null, "" or "abc" return oldValue unchanged; a value too large for
        /// TimeSpan makes FromMinutes throw OverflowException.
        /// </summary>
        public static TimeSpan ToTimeSpanFromMinutes(string minutes, TimeSpan oldValue)
        {
            var result = oldValue;
            double minutesValue;
            if (!string.IsNullOrEmpty(minutes) && double.TryParse(minutes, out minutesValue))
                result = TimeSpan.FromMinutes(minutesValue);
            return result;
        }

        /// <summary>
        /// Runs on a thread-pool thread for every timer tick; each cleanup step is guarded
        /// separately.
        /// </summary>
        private static void TimerProc(object state)
        {
            // Ticks already queued when StopTimer runs see the null timer and do nothing.
            if (_timer!=null)
            if (Monitor.TryEnter(_timerLock))
            {
                try
                {
                    // clean out any old client sessions
                    var now = CloudadminDataSource.NowUtc;
                    // Reading the lifetime properties may reread configuration; e.g. at 12:00 with
                    // a 30-minute lifetime the cutoff passed on is 11:30.
                    var clientSessionExpiry = now - LifetimeClientSession;
                    var uplinkSessionExpiry = now - LifetimeUplinkSession;
                    // Each cleanup has its own try/catch so a failure in one (for example a
                    // database error) is only traced and the next cleanup still runs.
                    try
                    {
                        ClientSessionDataSource clientSessionDs = new ClientSessionDataSource();
                        clientSessionDs.DeleteOldSessions(clientSessionExpiry);
                    }
                    catch (Exception e)
                    {
                        Trace.TraceInformation("### DeleteOldClientSessions: " + e.Message);
                    }
                    // clean out any expired uplink sessions
                    try
                    {
                        UplinkSessionDataSource ds = new UplinkSessionDataSource();
                        ds.DeleteOldSessions(uplinkSessionExpiry);
                    }
                    catch (Exception e)
                    {
                        Trace.TraceInformation("### DeleteOldUplinkSessions: " + e.Message);
                    }
                    // clean out any expired failed session attempts
                    try
                    {
                        FailedAuthenticationDataSource faDs = new FailedAuthenticationDataSource();
                        ServiceInstanceDataSource siDs = new ServiceInstanceDataSource();
                        // Failed-authentication expiry is per service instance, using that
                        // instance's own block duration.
                        var systems = siDs.Select();
                        foreach (var s in systems)
                        {
                            var duration = s.Duration;
                            // Instances with no duration or a zero or negative duration are
                            // skipped, so their failure records are left alone.
                            if (duration != null && duration > TimeSpan.Zero)
                                faDs.DeleteOldFailures(s.SystemID, DateTime.UtcNow - duration.Value);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceInformation("### DeleteOldFailures: " + e.Message);
                    }
                    // The upload runs last and inside the lock, so overlapping ticks cannot start
                    // it twice; it is not wrapped in a catch.
                    UsageLogUploader uploader = new UsageLogUploader();
                    uploader.CheckForUpload();
                }
                finally
                {
                    // Reached only when TryEnter succeeded, so Exit is never called for a lock
                    // this thread does not hold.
                    Monitor.Exit(_timerLock);
                }
            }
        }

        //=== public ===========================================================

        public static TimeSpan LifetimeClientSession
        {
            // Every lifetime getter goes through CheckLifetimes, so simply reading a lifetime can
            // reload settings and start the timer.
            get
            {
                CheckLifetimes();
                return _clientSessionLifetime;
            }
        }

        public static TimeSpan LifetimeDeviceRegister
        {
            get
            {
                CheckLifetimes();
                return _deviceRegisterLifetime;
            }
        }

        public static TimeSpan LifetimeUplinkSession
        {
            get
            {
                CheckLifetimes();
                return _uplinkSessionLifetime;
            }
        }

        /// <summary>
        /// Clears the field before disposing, so callbacks that still arrive find _timer null and
        /// return at once.
        /// </summary>
        public static void StopTimer()
        {
            // dispose of timer
            var timer = _timer;
            _timer = null;
            // Dispose stops future ticks; a callback already running is allowed to finish.
            if (timer != null) timer.Dispose();
        }

        //=== IProductionServer ================================================

        public static ServiceInstance GetServiceInstance(string systemID)
        {
            var ds = new ServiceInstanceDataSource();
            return ds.Get(systemID);
        }

        public static bool SaveServiceInstance(ServiceInstance serviceInstance)
        {
            try
            {
                var ds = new ServiceInstanceDataSource();
                // An id of 0 marks an instance that has never been stored, so it is inserted; any
                // other id is updated.
                if (serviceInstance.service_instance_id == 0)
                    ds.Insert(serviceInstance);
                else
                    ds.Update(serviceInstance);
                // Errors are traced and rethrown, so the method returns true or throws, never
                // false.
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceInformation("### SaveServiceInstance: " + e.Message);
                throw;
            }
        }

        public static bool RemoveServiceInstance(ServiceInstance serviceInstance)
        {
            try
            {
                var ds = new ServiceInstanceDataSource();
                ds.Delete(serviceInstance);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceInformation("### RemoveServiceInstance: " + e.Message);
                throw;
            }
        }

        public static ClientSession GetClientSession(string sessionID)
        {
            var ds = new ClientSessionDataSource();
            // Looks the session up and lets CheckClientSessionExpiry delete it if it is too old.
            return CheckClientSessionExpiry(ds, ds.Get(sessionID));
        }

        /// <summary>
        /// Check whether the client session has expired.
        /// </summary>
        /// <param name="ds">a data source</param>
        /// <param name="session">a client session</param>
        /// <returns>the session or NULL if the its expired (and was deleted)</returns>
        static ClientSession CheckClientSessionExpiry(ClientSessionDataSource ds, ClientSession session)
        {
            // Example: started 10:00 with a 30-minute lifetime, a read at 10:31 deletes the row
            // and returns null; a null session passes through as null.
            if (session != null && session.StartedUtc + LifetimeClientSession < DateTime.UtcNow)
            {
                ds.Delete(session);
                // expired, the client will have to authenticate again
                return null;
            }
            return session;
        }

        public static ClientSession GetClientSession(string systemID, string userName, int factors)
        {
            var ds = new ClientSessionDataSource();
            return CheckClientSessionExpiry(ds, ds.Get(systemID, userName, factors));
        }

        /// <summary>
        /// Creates a session stamped with the database clock under a fresh GUID.
        /// </summary>
        public static ClientSession NewClientSession(string systemID, string userName, int factors)
        {
            try
            {
                var ds = new ClientSessionDataSource();
                string sessionID;
                // Regenerates the GUID until no stored session uses it, so the inserted id does
                // not collide with an existing one.
                do
                {
                    sessionID = Guid.NewGuid().ToString();
                }
                while (ds.Get(sessionID) != null);
                var session = ClientSession.CreateClientSession(sessionID, systemID, userName, CloudadminDataSource.NowUtc, factors);
                ds.Insert(session);
                return session;
            }
            catch (Exception e)
            {
                Trace.TraceInformation("### NewClientSession: " + e.Message);
                throw;
            }
        }

        public static void ClearAppUpdateStatus()
        {
            AppUpdateStatusDataSource ds = new AppUpdateStatusDataSource();
            ds.DeleteAll();
        }

        /// <summary>
        /// Failures are traced and swallowed, so a null result means either "no record" or "lookup
        /// failed".
        /// </summary>
        public static AppUpdateStatus GetAppConfigUpdateStatus(string instance)
        {
            try
            {
                AppUpdateStatusDataSource ds = new AppUpdateStatusDataSource();
                return ds.Get(instance);
            }
            catch (Exception e)
            {
                Trace.TraceInformation("### GetAppConfigUpdateStatus: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Upserts the instance's last-update time; returns the data source's insert or update
        /// result, or false after tracing an exception, which is not rethrown.
        /// </summary>
        public static bool SaveAppUpdateStatus(string instance)
        {
            try
            {
                AppUpdateStatusDataSource ds = new AppUpdateStatusDataSource();
                AppUpdateStatus appUpdateStatus = ds.Get(instance);
                if (appUpdateStatus == null)
                {
                    appUpdateStatus = AppUpdateStatus.CreateAppUpdateStatus(instance, CloudadminDataSource.NowUtc);
                    return ds.Insert(appUpdateStatus);
                }
                else
                {
                    appUpdateStatus.LastUpdatedUtc = CloudadminDataSource.NowUtc;
                    return ds.Update(appUpdateStatus);
                }
            }
            catch (Exception e)
            {
                Trace.TraceInformation("### SaveAppConfigUpdateStatus: " + e.Message);
            }
            return false;
        }

        //========================

        public static InstanceAppDeviceRegister GetInstanceAppDeviceRegister(int serviceInstanceID, string appName, string deviceID, string userID)
        {
            InstanceAppDeviceRegisterDataSource ads = new InstanceAppDeviceRegisterDataSource();
            try
            {
                return ads.Get(serviceInstanceID, appName, deviceID, userID);
            }
            catch (Exception e)
            {
                // GetBaseException traces the innermost exception's message, usually the database
                // error behind a wrapper.
                Trace.TraceInformation("### GetInstanceAppDeviceRegister: " + e.GetBaseException().Message);
                throw;
            }
        }

        public static bool SaveInstanceAppDeviceRegister(InstanceAppDeviceRegister instanceAppDeviceRegister)
        {
            try
            {
                InstanceAppDeviceRegisterDataSource ds = new InstanceAppDeviceRegisterDataSource();
                // Same convention as service instances: id 0 means not yet stored, so insert,
                // otherwise update.
                if (instanceAppDeviceRegister.id == 0)
                    ds.Insert(instanceAppDeviceRegister);
                else
                    ds.Update(instanceAppDeviceRegister);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceInformation("### SaveInstanceAppDeviceRegister: " + e.GetBaseException().Message);
                throw;
            }
        }


        /// <summary>
        /// Reuses the device register lifetime as the minimum gap between registration mails for
        /// one service instance.
        /// </summary>
        public static bool SendDeviceRegistrationMail(int serviceInstanceId)
        {
            InstanceAppDeviceRegisterDataSource ds = new InstanceAppDeviceRegisterDataSource();
            var lastSent = ds.LastRegistrationMailSent(serviceInstanceId);
            // True if no mail was ever sent or the last one is older than the lifetime, e.g. with
            // one day and a mail 20 hours ago it returns false, 25 hours ago true.
            return lastSent == null || lastSent.Value < DateTime.UtcNow - LifetimeDeviceRegister;
        }

        //========================

        public static InstanceAppApprovalConfiguration GetInstanceAppApprovalConfiguration(int serviceInstanceID, string appName)
        {
            try
            {
                InstanceAppApprovalConfigurationDataSource ds = new InstanceAppApprovalConfigurationDataSource();
                return ds.Get(serviceInstanceID, appName);
            }
            catch (Exception e)
            {
                Trace.TraceInformation("### GetInstanceAppApprovalConfiguration: " + e.GetBaseException().Message);
                throw;
            }
        }

        public static bool SaveInstanceAppApprovalConfiguration(InstanceAppApprovalConfiguration item)
        {
            try
            {
                InstanceAppApprovalConfigurationDataSource ds = new InstanceAppApprovalConfigurationDataSource();
                // Existence is asked of the data source rather than judged from an id, then the
                // item is inserted or updated accordingly.
                if (!ds.Exists(item))
                    ds.Insert(item);
                else
                    ds.Update(item);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceInformation("### SaveInstanceAppApprovalConfiguration: " + e.GetBaseException().Message);
                throw;
            }
        }

        //=== IProductionServer: uplink session ================================

        public static UplinkSession NewUplinkSession(string systemID, byte[] token)
        {
            // There is at most one uplink session per system ID here: an existing one is renewed
            // in place rather than a second one inserted.
            var ds = new UplinkSessionDataSource();
            var session = ds.Get(systemID);
            if (session!=null)
            {
                // session already exists; renew it
                session.Token = Convert.ToBase64String(token);
                // Restarting StartedUtc gives the renewed session a full new lifetime.
                session.StartedUtc = CloudadminDataSource.NowUtc;
                ds.Update(session);
            }
            else
            {   
                // create new session
                session = UplinkSession.CreateUplinkSession(systemID, Convert.ToBase64String(token), CloudadminDataSource.NowUtc);
                ds.Insert(session);
            }
            return session;
        }

        /// <summary>
        /// Check whether an uplink session has expired.
        /// </summary>
        /// <param name="ds">a data source</param>
        /// <param name="session">an uplink session</param>
        /// <returns>the session or NULL if the its expired (and was deleted)</returns>
        static UplinkSession CheckUplinkSessionExpiry(UplinkSessionDataSource ds, UplinkSession session)
        {
            // Same rule as client sessions but with LifetimeUplinkSession; an expired row is
            // deleted before null is returned.
            if (session != null && session.StartedUtc + LifetimeUplinkSession < DateTime.UtcNow)
            {
                ds.Delete(session);
                // expired, the server will have to authenticate again
                return null;
            }
            return session;
        }

        public static byte[] GetUplinkToken(string systemID)
        {
            var ds = new UplinkSessionDataSource();
            // Returns null when there is no session, it has expired, or it holds no token;
            // otherwise the Base64 text is decoded back to bytes.
            var session = CheckUplinkSessionExpiry(ds, ds.Get(systemID));
            if (session == null || session.Token == null)
                return null;
            return Convert.FromBase64String(session.Token);
        }

        /// <summary>
        /// Acquire an authentication lock for the specified user. We can hold this lock as long as we
        /// wish. It is implemented using a database transaction.
        /// </summary>
        /// <param name="systemID"></param>
        /// <param name="userName"></param>
        /// <returns>the UserAuthenticating object representing acquired lock; or null on failure</returns>
        public static UserAuthenticating AcquireAuthenticationLock(string systemID, string userName)
        {
            // Called so lifetimes are loaded and the cleanup timer is running before any lock rows
            // are written.
            CheckLifetimes();
            // Upper-casing with the invariant culture makes "alice" and "ALICE" contend for the
            // same lock row, and this upper-cased name is what the later failure checks use.
            UserAuthenticating authenticating = UserAuthenticating.CreateUserAuthenticating(systemID, userName.ToUpperInvariant(), DateTime.UtcNow);
            UserAuthenticatingDataSource uds = new UserAuthenticatingDataSource();
            try
            {
                // The insert waits while another transaction holds a row for the same user; if it
                // gives up with SQL error number -2 the method returns null, and any other failure
                // is rethrown.
                uds.Insert(authenticating);
            }
            catch (UpdateException e)
            {
                // check if timed out waiting for the lock
                SqlException ex = e.InnerException as SqlException;
                if (ex != null && ex.Number == -2)
                    return null;
                throw;
            }
            return authenticating;
        }

        /// <summary>
        /// Test whether the given user is blocked
        /// due to too many unsuccessful authentication attempts.
        /// </summary>
        /// <param name="user">a user authentication attempt</param>
        /// <param name="blockDuration"></param>
        /// <param name="blockThreshold"></param>
        /// <returns>true if the user is blocked, false otherwise</returns>
        public static bool IsUserBlocked(UserAuthenticating user, TimeSpan blockDuration, int blockThreshold)
        {
            // Must be given the object from AcquireAuthenticationLock; the failure query uses its
            // system ID and upper-cased name.
            if (user == null)
                throw new ArgumentNullException("user");
            var failures = new FailedAuthenticationDataSource();
            // Counts failures newer than now minus the duration, e.g. duration 15 minutes and
            // threshold 3: three failures in the last 15 minutes block the user, two do not.
            if (failures.GetFailureCount(user.SystemID, user.UserName, DateTime.UtcNow - blockDuration) >= blockThreshold)
            {
                // release lock
                new UserAuthenticatingDataSource().Delete(user, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Must be called exactly once per successful AcquireAuthenticationLock that was not
        /// already released by IsUserBlocked.
        /// </summary>
        public static void ReleaseAuthenticationLock(UserAuthenticating user, bool success)
        {
            if (user == null)
                throw new ArgumentNullException("user");
            var ads = new UserAuthenticatingDataSource();
            var fds = new FailedAuthenticationDataSource();
            // release lock
            ads.Delete(user, false);
            // A success wipes the user's failures so the block count starts again from zero.
            if (success)
                // clear any failed authentications
                fds.DeleteUserFailures(user.SystemID, user.UserName, true);
            else
            {
                // record failed authentication
                FailedAuthentication failure = FailedAuthentication.CreateFailedAuthentication(0, user.SystemID, user.UserName, DateTime.UtcNow);
                // A failure adds one timestamped row, which IsUserBlocked counts until it falls
                // outside the block duration or the timer removes it.
                fds.Insert(failure);
            }
        }

        public static IEnumerable<string> BlockedUsers(IBlockAuthentication block)
        {
            // With blocking disabled no user is reported; when enabled, Duration and Threshold are
            // read with .Value, so both must be set.
            if (!block.BlockEnabled())
                return Enumerable.Empty<string>();
            return BlockedUsers(block.SystemID, block.Duration.Value, block.Threshold.Value);
        }

        public static IEnumerable<string> BlockedUsers(string systemID, TimeSpan blockDuration, int blockThreshold)
        {
            CheckLifetimes();
            FailedAuthenticationDataSource failures = new FailedAuthenticationDataSource();
            // Uses the same window and threshold as IsUserBlocked, so the same users count as
            // blocked here.
            return failures.GetBlockedUsers(systemID, DateTime.UtcNow - blockDuration, blockThreshold);
        }

        public static void UnblockUser(string systemID, string userName)
        {
            CheckLifetimes();
            FailedAuthenticationDataSource failures = new FailedAuthenticationDataSource();
            // Removing the failure rows drops the count below any threshold, so the next login
            // attempt is not blocked.
            failures.DeleteUserFailures(systemID, userName, false);
        }

        // TFA
        public static bool AuthenticateCode(int serviceInstanceID, string appName, string userName, string deviceID, string code)
        {
            // Outcomes: stored secret plus code verifies it and returns true; stored secret
            // without code throws; no secret but a code throws; neither returns false.
            var userAuth = new UserAuthenticationDataSource().Get(serviceInstanceID, appName, userName, deviceID);
            bool codeSupplied = !string.IsNullOrEmpty(code);
            if (userAuth != null)
            {
                if (codeSupplied)
                {
                    // Key and IV are derived from the same four values used for the lookup, then
                    // used to decrypt the stored secret and pick the authenticator that checks the
                    // code.
                    var iv = KeyServices.DeriveIV(serviceInstanceID, appName, userName, deviceID);
                    var key = KeyServices.DeriveKey(serviceInstanceID, appName, userName, deviceID);
                    var cipher = userAuth.secret;
                    var data = KeyServices.Decrypt(cipher, key, iv);
                    var auth = KeyServices.ExtractAuthenticator(data);
                    if (!auth.CheckCode(data, code, serviceInstanceID, appName, userName, deviceID))
                        throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.TfaInvalidCode, Properties.Resources.InvalidTfaCode);
                }
                else
                    throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.TfaMissingCode, Properties.Resources.MissingTfaCode);
            }
            else
            if (codeSupplied)    // TFA turned off but still sending code
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.TfaMismatch, Properties.Resources.RenewTfaSecret);
            // True only when a code was supplied and verified; false only when two-factor is not
            // set up and no code was sent.
            return codeSupplied;
        }
    }
}
