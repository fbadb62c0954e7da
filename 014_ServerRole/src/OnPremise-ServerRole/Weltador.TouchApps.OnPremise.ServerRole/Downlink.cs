/*
 * Serves device requests for on-premise systems through the shared downlink base. Callers can sign
 * in with credentials, an existing session ID or a system token. Each path checks that the system
 * exists and is not blocked, then picks the cloud instance for that system and stores it for the
 * rest of the call. Credential sign-in also counts authentication factors, checks the device when
 * the system uses device approval, and returns a session ID in a response header. The session path
 * later reads that ID back.
 */
using System;
using System.ServiceModel.Activation;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using Weltador.Cloud.Downlink.Interface;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.BaseResources;
using Weltador.Cloud.Base;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Production;
using Resources = Weltador.TouchApps.OnPremise.ServerRole.Properties.Resources;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    /// <summary>
    /// PerCall creates a new Downlink for each request, so mInstance never carries over from one
    /// request to the next.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class Downlink : DownlinkBase
    {

        private CloudInstanceBase mInstance;

        #region Constructor
        
        public Downlink() : base(CloudServiceBase.TraceInformation, new TransactionTracker())
        {
        }

        #endregion

        #region Privates & Internals

        /// <summary>
        /// Turns "+" into "." in resource names, so "a+b" becomes "a.b". A null name stays null.
        /// </summary>
        private static string TransformResourceName(string resource)
        {
            if (resource == null)
            {
                return null;
            }
            else
            {
                return resource.Replace('+', '.');
            }
        }

        protected override Resource CreateResource(string resource, Call call, Stream stream, bool useQueryParameters, bool useInnerFill, bool jsonStream, string message)
        {
            resource = TransformResourceName(resource);
            return base.CreateResource(resource, call, stream, useQueryParameters, useInnerFill, jsonStream, message);
        }

        private OnPremiseCloudInstance GetInstance(string systemId, bool createNewIfRestarted = false)
        {
            return mCloudInstances.GetCloudInstance(systemId, createNewIfRestarted);
        }

        /// <summary>
        /// Reuses an existing session for the same system, user and factor count, or creates one.
        /// The client receives it as "session:" followed by the session ID.
        /// </summary>
        private void GenerateSessionCookie(string systemId, int factors)
        {
            ClientSession session = ProductionStorageUtil.GetClientSession(systemId, Username, factors) ??
                                    ProductionStorageUtil.NewClientSession(systemId, Username, factors);
            WebOperationContext.Current.OutgoingResponse.Headers["X-WELTADORCloud-Authorization"] = string.Format("session:{0}",session.SessionID);
        }

        #endregion
        #region DownlinkBase implementation
        /// <summary>
        /// This is static and shared by all calls, so every request for the same system ID gets its
        /// instance from this one collection.
        /// </summary>
        private static CloudInstances<OnPremiseCloudInstance> mCloudInstances = new CloudInstances<OnPremiseCloudInstance>();

        /// <summary>
        /// The factor count is 2 when the auth code checks out for this instance, app, user and
        /// device, and 1 otherwise. The same count is stored in the session and returned. The user
        /// is authenticated against the customer server before any device check or session is
        /// created.
        /// </summary>
        protected override int Authenticate(string systemId, string authToken, string deviceId, string appName, string authCode)
        {
            ServiceInstance serviceInstance = ValidateSystem(systemId);
            mInstance = GetInstance(systemId, true);
            int factors = ProductionStorageUtil.AuthenticateCode(serviceInstance.service_instance_id, appName, Username, deviceId, authCode) ? 2 : 1;
            mInstance.CustomerServer.AuthenticateUser(serviceInstance, Username, authToken, mClientLocale, deviceId);
            if (serviceInstance.GetDeviceApproval() != DeviceApprovalUsage.NotUsed)
            {
                DeviceManager.ValidateDevice(systemId, mClientInfo, Username);
            }
            mInstance.CustomerServer.InitializeUplinkComponentMap(Username);
            mInstance.CustomerServer.UpdateLanguageCodes(Username);
            mInstance.CustomerServer.SetCultureInfo(mClientLocale);
            GenerateSessionCookie(systemId, factors);
            mTracker.SetAuthentication(serviceInstance.service_instance_id, systemId, Username, serviceInstance.is_test);
            return factors;
        }

        /// <summary>
        /// Throws an authorization error if the system is unknown, and a blocked-system error if
        /// its status is exactly "BLOCKED".
        /// </summary>
        private static ServiceInstance ValidateSystem(string systemId)
        {
            ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(systemId);
            if (serviceInstance == null)
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.Unauthorized, string.Format(Resources.ERROR_SYSTEM_DOES_NOT_EXIST, systemId));
            }
            if (serviceInstance.service_instance_status != null && "BLOCKED".Equals(serviceInstance.service_instance_status))
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.BLOCKED_SYSTEM, string.Format(Resources.ERROR_SYSTEM_LOCKED, systemId));
            }
            return serviceInstance;
        }

        /// <summary>
        /// The session supplies the user, system and factor count. A session whose user is no
        /// longer in the instance's connection pool is rejected with the same timeout error as a
        /// missing session.
        /// </summary>
        protected override string AuthenticateSession(string sessionId, out int factors)
        {
            factors = 0;
            ClientSession session = ProductionStorageUtil.GetClientSession(sessionId);
            if (session == null)
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.SESSION_NOT_FOUND, string.Format(Resources.ERROR_SESSION_TIMEOUT, sessionId));
            }
            else
            {
                Trace("Existing valid session found.");
            }
            string username = session.UserName;
            string systemId = session.SystemID;
            factors = session.Factors;
            ServiceInstance serviceInstance = ValidateSystem(systemId);
            this.mInstance = GetInstance(systemId, true);
            if (session!=null && !((OnPremiseCustomerServer)mInstance.CustomerServer).UserInConnectionPool(username))
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.SESSION_NOT_FOUND, string.Format(Resources.ERROR_SESSION_TIMEOUT, sessionId));
            }
            mInstance.CustomerServer.InitializeUplinkComponentMap(username);
            mInstance.CustomerServer.UpdateLanguageCodes(username);
            mInstance.CustomerServer.SetCultureInfo(mClientLocale);
            mTracker.SetAuthentication(serviceInstance.service_instance_id, systemId, username, serviceInstance.is_test);
            return username;

        }

        /// <summary>
        /// Compares the caller's token with the instance's AuthToken. A missing or empty expected
        /// token is reported as a timed-out token, and any other difference as an invalid token. No
        /// user is attached to the tracker.
        /// </summary>
        protected override void AuthenticateToken(string systemId, string token)
        {
            ServiceInstance serviceInstance = ValidateSystem(systemId);
            OnPremiseCloudInstance instance = GetInstance(systemId, true);
            string expectedToken = instance?.AuthToken;
            if (string.IsNullOrEmpty(expectedToken))
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.SESSION_NOT_FOUND, string.Format(Resources.ERROR_AUTHENTICATOR_TOKEN_TIMEOUT, token));
            }
            if (expectedToken != token)
            {
                Trace("Authentication token mismatch.");
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.InvalidToken, string.Format(Resources.ERROR_AUTHENTICATOR_TOKEN_INVALID, token));
            }
            this.mInstance = instance;
            mTracker.SetAuthentication(serviceInstance.service_instance_id, systemId, null, serviceInstance.is_test);
        }

        /// <summary>
        /// Exempted resources run against the instance registered under "DefaultCloudInstance".
        /// </summary>
        protected override void OnExempted(string resource)
        {
            mInstance = GetInstance("DefaultCloudInstance", true);
        }

        protected override CloudInstanceBase Instance
        {
            get { return mInstance; }
        }
        protected override bool IsCloud
        {
            get { return false; }
        }

        /// <summary>
        /// Base resources are built here from the client info and the instance's app manager, with
        /// no App. Every other name, or a null result here, falls through to the base
        /// implementation, which sets app.
        /// </summary>
        protected override Resource CreateResource(string resource, CloudInstanceBase instance, int factors, bool jsonStream, out App app)
        {
            app = null;
            Resource res = null;
            if (BaseResourceName.IsBaseResource(resource))
            {
               res = BaseResourceHandler.InstantiateBaseResource(resource, mClientInfo, instance.AppManager, false);
            }
            return res ?? base.CreateResource(resource, instance, factors, jsonStream, out app);
        }
        #endregion
    }
}
