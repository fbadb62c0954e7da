using System;
using System.Transactions;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.AdminDb;

namespace Weltador.Cloud.Production
{
    public static class CustomerServerExtensions
    {
        ///<summary>
        ///Authenticate a user on behalf of a client. If authentication succeeds, the <paramref name="server"/>
        ///is subsequently able to perform actions on behalf of this user.
        ///</summary>
        ///<param name="userName"></param>
        ///<param name="token"></param>
        ///<param name="locale"></param>
        ///<param name="originator"></param>
        /// <remarks>
        /// Note: when called completes normally, it acquires a lock on the user name. This must be released
        /// by calls to UserReleaseAuthenticationLock.
        /// </remarks>
        public static void AuthenticateUser(this CustomerServer server, IBlockAuthentication block, string userName, string token, string locale, string originator )
        {
            if (server==null) throw new ArgumentNullException("server");
            
            // When blocking is disabled, authenticate directly with no lock and no failure
            // tracking. Duration and Threshold are read only past this point.
            if (!block.BlockEnabled())
            {
                server.AuthenticateSession(userName, token, locale, originator);
                return;
            }
            
            // The lock insert, the block check and the lock release or failure record all commit
            // or roll back together. If the scope is left without Complete, the lock row is rolled
            // back too.
            using (TransactionScope ts = new TransactionScope())
            {
                // lock username by inserting it into the 'userAuthenticating' table
                UserAuthenticating user = ProductionStorageUtil.AcquireAuthenticationLock(block.SystemID, userName);
                if (user == null)
                    // timed out waiting for lock
                    throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.LockTimeout, Properties.Resources.AuthenticationBlockTimeout);

                // check whether blocked
                if ( ProductionStorageUtil.IsUserBlocked( user, block.Duration.Value, block.Threshold.Value ))
                    // user is blocked
                    throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.AccountLocked, Properties.Resources.AuthenticationBlocked);

                // Only a CloudAuthorizationException counts as a failed attempt. Any other
                // exception leaves the scope uncompleted, so nothing is recorded.
                try
                {
                    // authenticate as normal
                    server.AuthenticateSession(userName, token, locale, originator);
                    // authentication was successful; release lock and clear failed authentications
                    ProductionStorageUtil.ReleaseAuthenticationLock(user, true);
                    ts.Complete();
                }
                catch (CloudAuthorizationException)
                {
                    ProductionStorageUtil.ReleaseAuthenticationLock(user, false);
                    // Complete before rethrowing, so the recorded failure survives even though the
                    // caller sees the exception.
                    ts.Complete();
                    throw;
                }
            }
        }
    }
}
