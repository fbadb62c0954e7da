/*
 * Runs either unattended or through the dialog. With /installdefault it loads default data,
 * connects and installs, and reports the outcome as an exit code. Otherwise it shows the form.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace TouchAppsServerInstaller
{
   static class Program
   {

      /// <summary>
      /// The main entry point for the application.
      /// </summary>
      [STAThread]
      static int Main(string[] args)
      {
         var mainInstance = new Main();
         // The switch must be the first argument and match exactly, case included, and any later
         // arguments are ignored.
         if (args.Count() > 0 && "/installdefault".Equals(args[0]))
         {
            mainInstance.Interactive = false;
            Trace.TraceInformation("Running installation with default paramters.");

            var error = mainInstance.SetDefaultData();
            if (String.IsNullOrEmpty(error))
            {
               mainInstance.Connect();
               if (!mainInstance.Install())
               {
                  // Exit code -1 means Install returned false and -2 means SetDefaultData returned
                  // an error text. Interactive runs and successful installs return 0.
                  return -1;
               }
            }
            else
            {
               Trace.TraceError(error);
               return -2;
            }
         }
         else
         {
            mainInstance.Interactive = true;
            mainInstance.ShowDialog();
         }

         return 0;
      }
   }

}
