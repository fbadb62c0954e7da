using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Utils;

namespace Weltador.TouchApps.OnPremise.FirstSystem
{
    /// <summary>
    /// Gives a fresh admin database its first service order, system and transaction order, as the installer's
    /// Install step does with its defaults (015 Main.SetDefaultData and Main.LoadData): the TouchApps Server
    /// certificate with its key in the key container WELTADOR_TOUCHAPPS_SERVER, customer "WELTADOR Customer ID",
    /// installation "PROD", the newest applications version, the ERP user and its password (stored encrypted with the
    /// certificate), 10000000 transactions for 42 years; the app versions the database knows are enabled for the
    /// system; with "Upload Usage Log" (true) the usage log's upload row, due as the installer computes it.
    /// Usage: FirstSystem.exe &lt;App_Data folder&gt; &lt;system id&gt; &lt;ERP application server URL&gt; &lt;ERP user&gt;
    /// &lt;ERP password&gt; &lt;upload usage log: true|false&gt;
    /// A database that has the system already is left as it is.
    /// </summary>
    public static class Program
    {
        private const string CERTIFICATE_SUBJECT = "CN=WELTADOR TouchApps Server Certificate";
        private const string KEY_CONTAINER_NAME = "WELTADOR_TOUCHAPPS_SERVER";
        private const string CUSTOMER_ID = "WELTADOR Customer ID";
        private const string CUSTOMER_NAME = "Name";
        private const string USAGE_LOG_ID = "Usage Log";

        public static int Main(string[] args)
        {
            bool uploadUsageLog;
            if (args.Length != 6 || !bool.TryParse(args[5], out uploadUsageLog))
            {
                Console.Error.WriteLine("Usage: Weltador.TouchApps.OnPremise.FirstSystem.exe <App_Data folder> <system id> <ERP application server URL> <ERP user> <ERP password> <upload usage log: true|false>");
                return 2;
            }
            Directory.CreateDirectory(args[0]);
            AppDomain.CurrentDomain.SetData("DataDirectory", Path.GetFullPath(args[0]));
            string systemId = args[1];

            ServiceInstanceDataSource instances = new ServiceInstanceDataSource();
            if (instances.Exist(systemId))
            {
                Console.WriteLine("System '{0}' exists.", systemId);
                return 0;
            }

            byte[] certificate = GetCertificate();

            ServiceOrderDataSource orders = new ServiceOrderDataSource();
            ServiceOrder order = orders.Get(CUSTOMER_ID);
            if (order == null)
            {
                // the contact columns take the database's default (an empty string)
                orders.Insert(ServiceOrder.CreateServiceOrder(0, CUSTOMER_ID, String.Empty, String.Empty, 0, CUSTOMER_NAME));
                order = orders.Get(CUSTOMER_ID);
            }

            Array versions = Enum.GetValues(typeof(ApplicationVersion));
            ServiceInstance instance = ServiceInstance.CreateServiceInstance(0, order.service_order_id, "PROD", systemId, 0, 0);
            instance.uplink_ifsapp_version = versions.GetValue(versions.Length - 1).ToString();
            instance.uplink_certificate = certificate;
            instance.key_container_name = KEY_CONTAINER_NAME;
            instance.application_server_url = args[2];
            instance.weltador_user = args[3];
            instance.weltador_password = String.IsNullOrEmpty(args[4]) ? null : EncryptionUtils.EncryptStringWithTASCert(args[4]);
            instances.Insert(instance);

            // The app versions the database knows already come to a new system disabled: enable them, as the
            // administrator does on the AppConfig page (a fresh database gets them enabled when the server loads
            // the apps: Web.config EnableDefaultConfigurations).
            InstanceAppConfigurationDataSource configurations = new InstanceAppConfigurationDataSource();
            foreach (InstanceAppConfiguration configuration in configurations.SelectForSystemId(systemId).ToList())
            {
                configuration.enabled = true;
                configurations.Update(configuration);
            }

            TransactionOrderDataSource transactions = new TransactionOrderDataSource();
            if (!transactions.Select(order.service_order_id).Any())
            {
                DateTime now = DateTime.Now;
                TransactionOrder transactionOrder = TransactionOrder.CreateTransactionOrder(0, order.service_order_id, 10000000, 10000000, now.AddYears(42));
                transactionOrder.start_date = now;
                transactions.Insert(transactionOrder);
            }

            // The installer's "Upload Usage Log": due in whole weeks from a fixed reference date (015 Upload.CreateUsageLog).
            if (uploadUsageLog && new UploadDataSource().Get(USAGE_LOG_ID) == null)
            {
                DateTime completedUtc = DateTime.UtcNow;
                completedUtc = completedUtc.AddTicks(-(completedUtc.Ticks % (TimeSpan.TicksPerMillisecond * 10)));
                DateTime reference = new DateTime(2016, 1, 2, 4, 0, 0, DateTimeKind.Local).ToUniversalTime();
                DateTime dueUtc = reference + TimeSpan.FromDays(Math.Ceiling((completedUtc - reference).TotalDays / 7) * 7);
                CloudadminDataSource.Context.AddToupload_tab(Upload.CreateUpload(USAGE_LOG_ID, dueUtc, completedUtc));
                CloudadminDataSource.Context.SaveChanges();
            }

            Console.WriteLine("System '{0}' of customer '{1}' created.", systemId, CUSTOMER_ID);
            return 0;
        }

        /// <summary>
        /// The TouchApps Server certificate from LocalMachine\My, with its private key in the key container that the
        /// system names (the installer's makecert -sk does both on Windows; Mono's makecert and certmgr here).
        /// </summary>
        private static byte[] GetCertificate()
        {
            X509Certificate2 certificate = EncryptionUtils.GetITASCertificate();
            if (certificate == null || !certificate.HasPrivateKey)
            {
                string folder = Path.Combine(Path.GetTempPath(), "FirstSystem." + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                try
                {
                    string p12 = Path.Combine(folder, "tas.p12");
                    string password = Guid.NewGuid().ToString("N");
                    Run("makecert", String.Format("-r -n \"{0}\" -sky exchange -a sha256 -m 120 -p12 \"{1}\" {2} \"{3}\"",
                        CERTIFICATE_SUBJECT, p12, password, Path.Combine(folder, "tas.cer")));
                    Run("certmgr", String.Format("-add -c -m -p {0} My \"{1}\"", password, p12));
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
                certificate = EncryptionUtils.GetITASCertificate();
            }

            CspParameters parameters = new CspParameters() { KeyContainerName = KEY_CONTAINER_NAME, Flags = CspProviderFlags.UseMachineKeyStore };
            using (RSACryptoServiceProvider container = new RSACryptoServiceProvider(parameters))
            {
                // import first: on Mono, turning persistence on saves the key held at that moment
                container.ImportParameters(((RSA)certificate.PrivateKey).ExportParameters(true));
                container.PersistKeyInCsp = true;
            }
            return certificate.RawData;
        }

        private static void Run(string tool, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(tool, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(tool + " " + arguments + " failed: " + output);
                }
            }
        }
    }
}
