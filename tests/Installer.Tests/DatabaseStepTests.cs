using TouchAppsServerInstaller;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The installer's database step (DatabaseHandler over SMO) where no SQL Server runs.
    /// </summary>
    [Collection("Installer")]
    public class DatabaseStepTests
    {
        [Fact]
        public void ConnectReportsAnUnreachableSqlServerInsteadOfThrowing()
        {
            DatabaseHandler handler = new DatabaseHandler();
            string error;

            // No SQL Server runs here, so Connect must return false with a message rather than
            // throw.
            Assert.False(handler.Connect(out error, "sa", "password", @"127.0.0.1\NOSQLSERVER"));
            Assert.StartsWith(@"Failed to connect to server 127.0.0.1\NOSQLSERVER", error);
            Assert.False(handler.Connected);
        }
    }
}
