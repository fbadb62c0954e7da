// Stand-in for the machine's "Authenticate" sign-in service: the console that hosts it on 127.0.0.1.
using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading;

namespace Authenticate
{
   /// <summary>
   /// Usage: Authenticate.exe [--url http://127.0.0.1:PORT/Authenticate.svc]; without --url the appSetting Url.
   /// Serves IAuthenticateService with a BasicHttpBinding at that address until killed.
   /// </summary>
   public static class Program
   {
      public static int Main(string[] args)
      {
         string url = ConfigurationManager.AppSettings["Url"];
         for (int i = 0; i + 1 < args.Length; i += 2)
         {
            switch (args[i])
            {
               case "--url": url = args[i + 1]; break;
               default: return Usage();
            }
         }
         if (string.IsNullOrEmpty(url) || args.Length % 2 != 0)
         {
            return Usage();
         }

         ServiceHost host = new ServiceHost(typeof(AuthenticateService));
         host.AddServiceEndpoint(typeof(IAuthenticateService), new BasicHttpBinding(), new Uri(url));
         host.Open();
         Console.WriteLine("Authenticate stand-in: {0}", url);
         Thread.Sleep(Timeout.Infinite);
         return 0;
      }

      private static int Usage()
      {
         Console.Error.WriteLine("Usage: Authenticate.exe [--url http://127.0.0.1:PORT/Authenticate.svc]");
         return 2;
      }
   }
}
