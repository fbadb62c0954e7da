/*
 * A ServerCommandCollection, holding a select and a function call or an authentication or an
 * exception, is written with ToScript, read back with Parser.ParseScript and compared. A round
 * trip is correct when writing the parsed collection again gives the identical text. The tests
 * also check individual fields: bind variables, parameters, authentication status and message. A
 * fatal ServerException reads back and is thrown by CheckAndThrow, and a page size that is not a
 * number makes the parser throw ScriptParseException.
 */
using System;
using Weltador.Cloud.Scripting;
using Xunit;

namespace Weltador.Cloud.Scripting.Tests
{
   public class ScriptTests
   {
      /// <summary>
      /// Holds quotes, an ampersand, a semicolon, a percent sign, braces and a newline, all of
      /// which the script writer has to escape for the value to survive the round trip.
      /// </summary>
      const string Note = "O'Brien \"Bob\" & Co; 50% {x}\n";

      static string WriteCommands()
      {
         var commands = new ServerCommandCollection("PutNew", "en-US") { RunAs = "ALAIN" };

         var select = new ServerSelect("CustomerSelect");
         // After reading back, this statement comes out with the leading keyword lowercased and
         // the newline turned into a space, as the assert on the read statement shows.
         select.Statement = "SELECT name, credit, selection\nFROM customer_tab WHERE id = :id AND note = :note";
         select.PageSize = 25;
         select.Page = 2;
         // A non-integer number, to check that 42.5 reads back as the same double.
         select.SetBindVariable("id", 42.5);
         select.SetBindVariable("note", Note);
         commands.AddServerCall(select);

         var method = new ServerMethod("doNew");
         method.SetFunctionCall("Customer_API.New__", "", "DO", new DateTime(2026, 12, 10, 17, 45, 0),
            new StorageNamedLiteral("INFO", ""), new StorageParameterReference("attr", "prepareNew", "ATTR"));
         commands.AddServerCall(method);

         return commands.ToScript(false);
      }

      [Fact]
      public void WrittenCommandsAreReadBackWithTheSameContent()
      {
         string script = WriteCommands();

         ServerCommandCollection read = new Parser().ParseScript(script, null);

         // Comparing the re-written text with the original proves that writer and parser agree on
         // every part, not only the fields asserted below.
         Assert.Equal(script, read.ToScript(false));
         Assert.Equal("PutNew", read.Name);
         Assert.Equal("ALAIN", read.RunAs);
         Assert.Equal("en-US", read.ClientLocale);
         Assert.Equal(2, read.ServerCalls.Count);

         var select = (ServerSelect)read["CustomerSelect"];
         Assert.Equal("select name, credit, selection FROM customer_tab WHERE id = :id AND note = :note", select.Statement);
         Assert.Equal(25, select.PageSize);
         Assert.Equal(2, select.Page);
         var id = (StorageNamedLiteral)select.BindVariables[0].Storage;
         Assert.Equal("id", id.Name);
         Assert.Equal(42.5, id.Value);
         Assert.Equal(Note, ((StorageNamedLiteral)select.BindVariables[1].Storage).Value);

         var method = (ServerMethod)read["doNew"];
         Assert.Equal("Customer_API.New__", method.MethodName);
         Assert.True(method.IsFunction);
         // Four parameters: the action, the date, the named literal and the reference.
         Assert.Equal(4, method.Parameters.Count);
         string action;
         method.GetParameter(0, out action);
         Assert.Equal("DO", action);
         DateTime date;
         method.GetParameter(1, out date);
         Assert.Equal(new DateTime(2026, 12, 10, 17, 45, 0), date);
         var reference = (StorageParameterReference)method.Parameters[3].Storage;
         Assert.Equal("attr", reference.Name);
         Assert.Equal("prepareNew", reference.Target);
         Assert.Equal("ATTR", reference.TargetLiteralName);
      }

      [Fact]
      public void PendingAuthenticationIsReadBackWithItsStatusAndMessage()
      {
         var commands = new ServerCommandCollection("Authenticate", "de-DE") { RunAs = "alain@weltador" };
         commands.CustomerUplinkVersion = "4.11.0";
         commands.AddServerCall(new ServerAuthentication("alain@weltador", "q2V+/x==", "mobile app") { AuthMessage = "Password expires soon" });
         string script = commands.ToScript(false);

         // The uplink version is given to the parser and also set on the read collection, as it
         // was on the written one, so that writing it again gives the same text.
         ServerCommandCollection read = new Parser().ParseScript(script, "4.11.0");
         read.CustomerUplinkVersion = "4.11.0";

         Assert.Equal(script, read.ToScript(false));
         var auth = (ServerAuthentication)read.ServerCalls[0];
         // The authentication was built without a status and reads back as Pending.
         Assert.Equal(ServerAuthentication.Status.Pending, auth.AuthStatus);
         Assert.Equal("Password expires soon", auth.AuthMessage);
         Assert.Equal("alain@weltador", auth.AuthUser);
         Assert.Equal("q2V+/x==", auth.AuthToken);
         Assert.Equal("mobile app", auth.Originator);
      }

      [Fact]
      public void FatalServerExceptionIsReadBackAndThrown()
      {
         var commands = new ServerCommandCollection("PutNew", "en-US");
         commands.AddServerCall(new ServerException(new ServerMethod("doNew"), ServerException.StatusType.Fatal, "Customer 42 is blocked."));

         ServerCommandCollection read = new Parser().ParseScript(commands.ToScript(false), null);

         var e = Assert.Throws<PropagatedSystemException>(() => read.CheckAndThrow());
         Assert.Equal("Customer 42 is blocked.", e.Message);
         // The exception's Source is the name of the server call the ServerException was built
         // from.
         Assert.Equal("doNew", e.Source);
      }

      [Fact]
      public void MalformedScriptIsRefused()
      {
         // Depends on the writer emitting exactly "Pagesize 25;" for the page size set in
         // WriteCommands; the replacement turns it into a value that is not a number.
         string script = WriteCommands().Replace("Pagesize 25;", "Pagesize many;");

         Assert.Throws<ScriptParseException>(() => new Parser().ParseScript(script, null));
      }
   }
}
