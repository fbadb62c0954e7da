/*
 * Binds port 0 to get a free loopback port and releases it, then serves a single request there
 * with HttpListener. It checks that any HTTP answer, even a 404, counts as a successful ping with
 * a null error. Once the listener is disposed, the same URL fails with a message.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Weltador.Cloud.Utils;
using Xunit;

namespace Weltador.Cloud.Utils.Tests
{
   public class ApplicationServerUtilsTests
   {
      [Fact]
      public async Task PingSucceedsWhenServerAnswersAndFailsWhenNoneListens()
      {
         TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
         probe.Start();
         int port = ((IPEndPoint)probe.LocalEndpoint).Port;
         probe.Stop();
         string url = "http://127.0.0.1:" + port + "/";
         string error;

         using (HttpListener server = new HttpListener())
         {
            server.Prefixes.Add(url);
            server.Start();
            Task answer = Task.Run(() =>
            {
               HttpListenerContext context = server.GetContext();
               context.Response.StatusCode = 404;
               context.Response.Close();
            });

            Assert.True(ApplicationServerUtils.PingApplicationServer(url, out error));
            Assert.Null(error);
            // Awaiting makes sure the one request was answered before the listener is disposed.
            await answer;
         }

         Assert.False(ApplicationServerUtils.PingApplicationServer(url, out error));
         Assert.False(string.IsNullOrEmpty(error));
      }
   }
}
