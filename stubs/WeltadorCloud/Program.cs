// Stand-in for the WELTADOR Cloud (the maker's remote service): the console that serves it on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace WeltadorCloud
{
   /// <summary>
   /// Usage: WeltadorCloud.exe --url http://127.0.0.1:PORT/ --data FILE.json [--apps FOLDER] [--customer ID]...
   /// --data keeps registrations and uploaded usage logs; --apps offers the apps and languages for download;
   /// each --customer is a customer the cloud knows (a system registers for a known customer only).
   /// </summary>
   public static class Program
   {
      public static int Main(string[] args)
      {
         string url = null, data = null, apps = null;
         System.Collections.Generic.List<string> customers = new System.Collections.Generic.List<string>();
         for (int i = 0; i + 1 < args.Length; i += 2)
         {
            switch (args[i])
            {
               case "--url": url = args[i + 1]; break;
               case "--data": data = args[i + 1]; break;
               case "--apps": apps = args[i + 1]; break;
               case "--customer": customers.Add(args[i + 1]); break;
               default: return Usage();
            }
         }
         if (url == null || data == null || args.Length % 2 != 0)
         {
            return Usage();
         }
         if (!url.EndsWith("/"))
         {
            url += "/";
         }

         CloudStore store = CloudStore.Open(data);
         foreach (string customer in customers)
         {
            if (!store.Customers.Contains(customer))
            {
               store.Customers.Add(customer);
            }
         }
         store.Save();
         CloudService service = new CloudService(store, apps == null ? null : Path.GetFullPath(apps));

         HttpListener listener = new HttpListener();
         listener.Prefixes.Add(url);
         listener.Start();
         Console.WriteLine("WELTADOR Cloud stand-in: {0}", url);
         while (listener.IsListening)
         {
            HttpListenerContext context = listener.GetContext();
            Task.Run(() => service.Handle(context));
         }
         return 0;
      }

      private static int Usage()
      {
         Console.Error.WriteLine("Usage: WeltadorCloud.exe --url http://127.0.0.1:PORT/ --data FILE.json [--apps FOLDER] [--customer ID]...");
         return 2;
      }
   }
}
