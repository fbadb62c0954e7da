/*
 * Runs a server authentication step. The stored token is decrypted and used as the password, and
 * the shared static AuthenticationCache decides whether this call checks the credential, waits for
 * another call's check, or is refused. Only the Authenticate path opens a connection; on success
 * it becomes the context's template connection. Every outcome is reported through AuthStatus and
 * AuthMessage rather than by throwing, except failures inside connection creation or Authenticate,
 * which are rethrown.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;

namespace Weltador.Cloud.Scripting.Execution
{
   public class ExecuteAuthentication : ExecuteBase
   {
      private ServerAuthentication mAuth;

      public ExecuteAuthentication(ServerAuthentication auth, IConnectionFactory factory) : base(false, auth, factory)
      {
         mAuth = auth;
      }

      protected override void Execute(ExecutionContext ec)
      {
         if (ec == null) throw new ArgumentNullException("ec");

         // The authentication token is decrypted using the key container of the execution context.
         // The decrypted token is used as the password ...

         string decryptedToken = null;

         // The encrypted token also serves as the cache's per-originator token, so retries with an
         // unchanged token can be recognised.
         string authToken = mAuth.AuthToken;

         try
         {
            decryptedToken = Factory.DecryptPassword(ec.KeyContainerName, authToken);
         }
         catch (CryptographicException e)
         {
            string message = string.Format(CultureInfo.InvariantCulture, "ExecuteAuthentication.CryptographicException: {0}.", 
               e.Message + ((e.InnerException != null) ? ", InnerException; " + e.InnerException.Message : ""));
            Trace.TraceError(message);

            mAuth.AuthMessage = message;
            mAuth.AuthStatus = ServerAuthentication.Status.ERROR;
            // A decryption failure returns before the cache is consulted, so no cache lock is
            // taken.
            return;
         }
         catch (FormatException e)
         {
            string message = string.Format(CultureInfo.InvariantCulture, "ExecuteAuthentication.FormatException: {0}.",
               e.Message + ((e.InnerException != null) ? ", InnerException; " + e.InnerException.Message : ""));

            Trace.TraceError(message);
            mAuth.AuthMessage = message;
            mAuth.AuthStatus = ServerAuthentication.Status.ERROR;
            return;
         }

         string user = mAuth.AuthUser;

         // If the cache takes the Authenticate path, this thread now holds the item's
         // authentication lock and must release it below on this same thread.
         AuthenticationInfo info = mCache.Acquire(ec.AppServerURL, user, decryptedToken, mAuth.Originator, authToken);
         AuthenticationAction action = info.Action;

         switch (action)
         {
            case AuthenticationAction.Authenticate:
               // Create a physical connection ...
               IConnection tempConnection;
               string message;
               try
               {
                  tempConnection = Factory.CreateConnection(ec.AppServerURL, user, decryptedToken, ec.ApplicationVersion);
                  tempConnection.Locale = ec.ClientLocale;
                  message = tempConnection.Authenticate();
               }
               catch
               {
                  // Release(null) removes the cache entry and frees any waiters before the
                  // exception propagates, so they do not hang until their timeout.
                  mCache.Release(info, null);
                  throw;
               }
               mAuth.AuthMessage = message;
               // A null message from Authenticate means success; any text is the failure reason.
               if (message == null)
               {
                  mAuth.AuthStatus = ServerAuthentication.Status.OK;
                  ec.SetTemplateConnection(user, tempConnection);
                  // The connection is handed to the context before the cache is released.
                  mCache.Release(info, true);
               }
               else
               {
                  mAuth.AuthStatus = ServerAuthentication.Status.ERROR;
                  // A failed check stays cached with an expiry, so the same originator retrying
                  // with the same token is blocked.
                  mCache.Release(info, false);
               }
               break;
            case AuthenticationAction.Block:
               Trace.TraceInformation("Authentication Blocked");
               mAuth.AuthMessage = Weltador.Cloud.Scripting.Execution.Properties.Resources.AUTHENTICATION_REQUIRED;
               mAuth.AuthStatus = ServerAuthentication.Status.ERROR;
               break;
            case AuthenticationAction.Wait:
               Trace.TraceInformation("Waiting for Authentication in progress");
               // A timeout of zero or less becomes the 30 second default; a timeout (null) is
               // treated like a failure.
               bool? result = info.Item.WaitForAuthentication(Factory.ConnectionTimeout);
               if (result != null && result.Value)
               {
                  mAuth.AuthMessage = null;
                  mAuth.AuthStatus = ServerAuthentication.Status.OK;
               }
               else
               {
                  mAuth.AuthMessage = Weltador.Cloud.Scripting.Execution.Properties.Resources.AUTHENTICATION_REQUIRED;
                  mAuth.AuthStatus = ServerAuthentication.Status.ERROR;
               }
               break;
         }
      }

      /// <summary>
      /// Static, so every ExecuteAuthentication instance in the process shares one cache and one
      /// sweep timer.
      /// </summary>
      static AuthenticationCache mCache = new AuthenticationCache();
   }
}
