/*
 * Runs server calls one at a time through ServerCommandsExecutor and reads the outcome from the
 * call object itself (status, message, result set or return value). Each test first signs in with
 * a ServerAuthentication whose token the class fixture encrypts, then runs its call against the
 * same URL. The sign-in creates the pooled, authenticated connection that the later call relies
 * on. xUnit creates the fixture once for the whole class, so every test shares one key container.
 */
using Xunit;

namespace Weltador.Cloud.Scripting.Execution.Tests
{
   /// <summary>
   /// Server commands run as 008 OnPremiseUplink.ExecuteCommandCollection runs them: a ServerCommandsExecutor
   /// with FndConnectionFactory.Instance and an ExecutionContext of the system, against the ERP stand-in
   /// (the database of stubs/Weltador.Fnd/load-erp-seed.sh). Each test uses an application server URL of
   /// its own, since the connection pool and the authentication cache are shared.
   /// </summary>
   public class ServerCommandsExecutorTests : IClassFixture<KeyContainerFixture>
   {
      private readonly KeyContainerFixture mFixture;

      public ServerCommandsExecutorTests(KeyContainerFixture fixture)
      {
         mFixture = fixture;
      }

      /// <summary>
      /// Wraps a single call in its own collection, so every Execute is a separate run with a fresh
      /// context.
      /// </summary>
      private ServerCommandCollection Execute(string user, string url, ServerBase call)
      {
         ServerCommandCollection commands = new ServerCommandCollection("ExecutionTests", "en-US") { RunAs = user };
         commands.AddServerCall(call);
         ServerCommandsExecutor script = new ServerCommandsExecutor(commands, FndConnectionFactory.Instance);
         // The context carries the run-as user, the locale, the fixture's key container name and
         // the URL that selects the pool entry.
         ExecutionContext context = new ExecutionContext(commands.RunAs, commands.ClientLocale, mFixture.KeyContainerName, url, commands);
         try
         {
            // ExecutionAbortException is swallowed, so a failed run still returns the collection
            // and its call keeps the status and message to assert on.
            script.TryExecute(context);
         }
         catch (ExecutionAbortException)
         {
         }
         return commands;
      }

      private ServerAuthentication SignIn(string user, string password, string url)
      {
         ServerAuthentication auth = new ServerAuthentication(user, mFixture.Encrypt(password), "device-1");
         Execute(user, url, auth);
         return auth;
      }

      [Fact]
      public void RightPasswordAuthenticatesAndPoolsTheConnection()
      {
         ServerAuthentication auth = SignIn("ALAIN", "alain", "erp://auth-ok");

         Assert.Equal(ServerAuthentication.Status.OK, auth.AuthStatus);
         Assert.Null(auth.AuthMessage);
         // The key is built with lower-case "alain" while the sign-in used "ALAIN", and the
         // assertion expects them to match.
         Assert.True(ExecutionContext.UserInConnectionPool(ConnectionPool.Key("alain", "erp://auth-ok")));
      }

      [Fact]
      public void WrongPasswordFailsAndTheSameTokenAgainIsBlocked()
      {
         ServerAuthentication auth = new ServerAuthentication("SARAH", mFixture.Encrypt("wrong"), "device-1");
         Execute("SARAH", "erp://auth-wrong", auth);

         Assert.Equal(ServerAuthentication.Status.Failed, auth.AuthStatus);
         Assert.False(string.IsNullOrEmpty(auth.AuthMessage));
         // A failed sign-in must leave no pooled connection behind.
         Assert.False(ExecutionContext.UserInConnectionPool(ConnectionPool.Key("SARAH", "erp://auth-wrong")));

         // the same token from the same originator is not sent to the server again
         ServerAuthentication again = new ServerAuthentication("SARAH", auth.AuthToken, "device-1");
         Execute("SARAH", "erp://auth-wrong", again);

         Assert.Equal(ServerAuthentication.Status.Failed, again.AuthStatus);
         // The expected message shows the repeated token was rejected without a new server round
         // trip.
         Assert.Equal("The user was not authenticated. Authenticate before the transaction.", again.AuthMessage);
      }

      [Fact]
      public void SelectFillsItsResultSetFromTheErp()
      {
         // Signing in first at the same URL is what lets the select run as an authenticated user.
         Assert.Equal(ServerAuthentication.Status.OK, SignIn("ALAIN", "alain", "erp://select").AuthStatus);
         ServerSelect select = new ServerSelect("users") { Statement = "select identity, description from &AO.fnd_user where active = :active order by identity" };
         // The bind variable is named without the colon used in the statement.
         select.SetBindVariable("active", "TRUE");

         Execute("ALAIN", "erp://select", select);

         // The ERP data is expected to hold three active users, sorted so that ALAIN is row 0 and
         // Sarah Lindqvist's row is 2.
         Assert.Equal(3, select.ResultSet.RowCount);
         Assert.Equal("ALAIN", select.ResultSet[0, "IDENTITY"]);
         Assert.Equal("Sarah Lindqvist", select.ResultSet[2, "DESCRIPTION"]);
      }

      [Fact]
      public void MethodGetsItsReturnValueFromTheErp()
      {
         Assert.Equal(ServerAuthentication.Status.OK, SignIn("SARAH", "sarah", "erp://method").AuthStatus);
         ServerMethod method = new ServerMethod("user");
         method.SetFunctionCall("&AO.Fnd_Session_API.Get_Fnd_User", "");

         Execute("SARAH", "erp://method", method);

         string user;
         // The function's result comes back only through the out parameter after execution.
         method.GetReturnValue(out user);
         Assert.Equal("SARAH", user);
      }
   }
}
