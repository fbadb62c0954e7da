/*
 * Runs an external program synchronously and returns its exit code and captured output in a
 * CommandScriptResult. Parameters are joined with single spaces into one argument string, so
 * callers quote any value that contains spaces themselves. Without shell execution, both output
 * streams are redirected and read after the process exits. With shell execution, a redirection to
 * a temporary file is appended to the arguments and that file is read back instead.
 */
using System;
using System.Security.Principal;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;


namespace TouchAppsServerInstaller
{
   public struct CommandScriptResult
   {
      public int ExitCode { get; set; }
      public String StandardOutput { get; set; }
      public String StandardError { get; set; }
   }

   public class CommandScriptHandler
   {
      private const string baseName = "";

      public CommandScriptResult ExecuteScript(string fileName, bool useShellExecute = false, params string[] parameters)
      {
         CommandScriptResult result = new CommandScriptResult();

         Process process = new Process();
         process.StartInfo.FileName = fileName;
         String tempPath = null;
         String args = "";
         foreach (String param in parameters)
         {
            // Each parameter gets a leading space; e.g. {"-pa", "\"c\""} builds " -pa \"c\"", and
            // TrimStart with an empty char array then strips the leading whitespace.
            args = args + " " + param;
         }
         process.StartInfo.Arguments = args.TrimStart(new char[] { });
         process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
         process.StartInfo.UseShellExecute = useShellExecute;
         if (!useShellExecute)
         {
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
         }
         else
         {
            // The temp file name is created here so it can be read back once the process has
            // exited.
            tempPath = Path.GetTempFileName();
            process.StartInfo.Arguments += " > " + tempPath;
         }
         process.StartInfo.CreateNoWindow = true;
         process.Start();
         process.WaitForExit();
         int x = process.ExitCode;

         Trace.TraceInformation(string.Format("Launching: '{0}', with args: '{1}'.", process.StartInfo.FileName, process.StartInfo.Arguments));

         Trace.TraceInformation("Exitcode: " + x + Environment.NewLine);
         result.ExitCode = x;

         if (!useShellExecute)
         {
            Trace.TraceInformation("### StandardOutput ###");
            // In this mode both StandardOutput and StandardError are filled regardless of exit
            // code; callers pick the one they need, e.g. GetCertificate uses StandardError.
            String outT = process.StandardOutput.ReadToEnd();
            Trace.TraceInformation(outT);

            result.StandardOutput = outT;

            String outTErr = process.StandardError.ReadToEnd();
            Console.WriteLine("### StandardError ###");
            Console.WriteLine(outTErr);

            result.StandardError = outTErr;
         }
         else
         {
            StreamReader tempFile = new StreamReader(tempPath);
            String outT = tempFile.ReadToEnd();
            // In the temp-file mode the captured text goes to StandardOutput on exit code 0 and to
            // StandardError otherwise, so only one of the two is set.
            if (result.ExitCode == 0)
               result.StandardOutput = outT;
            else
               result.StandardError = outT;

         }

         return result;
      }
   }
}
