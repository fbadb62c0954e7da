using TouchAppsServerInstaller;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// CommandScriptHandler, which runs the web deploy command, makecert and aspnet_regiis.
    /// </summary>
    public class CommandScriptTests
    {
        [Fact]
        public void ExecuteScriptReturnsTheExitCodeAndBothOutputs()
        {
            // Writes one line to each stream and exits with 3, so swapped streams or a lost exit
            // code fail an assertion.
            CommandScriptResult result = new CommandScriptHandler().ExecuteScript("/bin/sh", false, "-c", "\"echo out; echo err >&2; exit 3\"");

            Assert.Equal(3, result.ExitCode);
            Assert.Equal("out\n", result.StandardOutput);
            Assert.Equal("err\n", result.StandardError);
        }
    }
}
