/*
 * Sends the local transaction log to the cloud as UsageLog resources on a repeating schedule.
 * CheckForUpload reads the single Upload row named by UploadID. When that row is due and not
 * claimed within the retry period, it stamps StartedUtc and hands the upload to a background task.
 * UploadToCloud connects through ConnectToCloud and asks the transaction log for entries between
 * the last completed time and the claim time, in batches of at most m_maxEntries. It saves
 * progress after each batch and finally moves the due time to the next period boundary. The cloud
 * URL is a static value shared by all instances and by the static ConnectToCloud.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.BaseResources;
using Weltador.Cloud.Downlink.Interface;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.Production
{
    public class UsageLogUploader
    {
        /// <summary>
        /// Key of the Upload row that tracks this upload's schedule and progress.
        /// </summary>
        public const string UploadID = "Usage Log";
        private TimeSpan m_uploadPeriod;
        /// <summary>
        /// Anchor of the schedule: due times fall on this instant plus whole multiples of
        /// m_uploadPeriod.
        /// </summary>
        private DateTime m_baseDue;
        /// <summary>
        /// Minimum wait before a claimed but unfinished upload may be claimed again.
        /// </summary>
        private TimeSpan m_retryPeriod;
        private int m_maxEntries;

        private bool m_devScaffold = false;

        /// <summary>
        /// Applies defaults of seven days, a fixed local early-morning base time, 15 minutes and
        /// 200 entries. Each default is replaced only when the matching app setting parses and is
        /// positive, and an unparsable UsageLogUploadBaseDue keeps the default base. The
        /// constructor also clears the shared cloud URL, so CloudURL falls back to the CloudBaseUrl
        /// setting.
        /// </summary>
        public UsageLogUploader()
        {   //For use by TAS
            g_cloudUrl = null;
            m_uploadPeriod = TimeSpan.FromDays(7.0);
            m_baseDue = new DateTime(2016, 1, 2, 4, 0, 0, DateTimeKind.Local).ToUniversalTime();
            m_retryPeriod = TimeSpan.FromMinutes(15.0);
            m_maxEntries = 200;
            m_devScaffold = false;

            double uploadDays;
            if (Double.TryParse(System.Configuration.ConfigurationManager.AppSettings["UsageLogUploadDays"], out uploadDays)
                && uploadDays > 0)
            {
                m_uploadPeriod = TimeSpan.FromDays(uploadDays);
            }

            string s = System.Configuration.ConfigurationManager.AppSettings["UsageLogUploadBaseDue"];

            if (!string.IsNullOrEmpty(s))
            {
                try
                {
                    m_baseDue = System.Xml.XmlConvert.ToDateTime(s, System.Xml.XmlDateTimeSerializationMode.Local);
                }
                catch (FormatException)
                {
                }
            }

            double mins;
            if (Double.TryParse(System.Configuration.ConfigurationManager.AppSettings["UsageLogUploadRetryMinutes"], out mins)
                 && mins > 0)
            {
                m_retryPeriod = TimeSpan.FromMinutes(mins);
            }

            int cnt;
            if (int.TryParse(System.Configuration.ConfigurationManager.AppSettings["UsageLogUploadMaxEntries"], out cnt)
                && cnt > 0)
            {
                m_maxEntries = cnt;
            }
        }

        /// <summary>
        /// Rejects non-positive periods and entry counts, then overwrites the static cloud URL for
        /// every instance; a null cloudUrl restores the CloudBaseUrl fallback.
        /// </summary>
        public UsageLogUploader(TimeSpan uploadPeriod, DateTime baseDue, TimeSpan retryPeriod, int maxEntries, string cloudUrl, bool devScaffold)
        {
            if (uploadPeriod <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("uploadPeriod");
            }
            if (retryPeriod <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("retryPerod");
            }
            if (maxEntries <= 0)
            {
                throw new ArgumentOutOfRangeException("maxEntries");
            }

            m_uploadPeriod = uploadPeriod;
            m_baseDue = baseDue;
            m_retryPeriod = retryPeriod;
            m_maxEntries = maxEntries;
            m_devScaffold = devScaffold;
            g_cloudUrl = cloudUrl;
        }

        public static string CloudURL
        {
            get { return g_cloudUrl ?? System.Configuration.ConfigurationManager.AppSettings.Get("CloudBaseUrl"); }
        }

        private static string g_cloudUrl;

        public static string TASVersion { get; set; }

        /// <summary>
        /// Connects with ITAS client info, passing the installation ID and two ITAS strings unless
        /// devScaffold is set. On failure it logs the error, passes the message out through error
        /// and returns null. On success it marks the service instance Connected if its status
        /// differs, compared ignoring case. Errors from that status write are ignored, so the
        /// connection is still returned.
        /// </summary>
        public static CloudConnection ConnectToCloud(ServiceInstance si, bool devScaffold, out String error)
        {   //For use by TAS and APIsForTAS
            error = string.Empty;

            CloudConnection cloudConnect = null;

            try
            {
                ClientInfo clientInfo = new ClientInfo()
                {
                    ApplicationId = "ITAS",
                    AppVersion = TASVersion
                };
                cloudConnect = devScaffold ?
                    new CloudConnection(clientInfo, CloudURL) :
                    new CloudConnection(clientInfo, si.cloud_installation_id, "ITAS", "ITAS", CloudURL);
                cloudConnect.Connect();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("Can't connect to WELTADOR Cloud:" + e.Message);
                error = e.Message;
                return null;
            }

            string connected = CloudAdminUtil.ServiceInstanceStatus.Connected.ToString();
            if (!connected.Equals(si.service_instance_status, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    ServiceInstanceDataSource siSource = new ServiceInstanceDataSource();
                    siSource.Attach(si);
                    si.service_instance_status = connected;
                    siSource.Update2(si);
                }
                catch { }
            }
            return cloudConnect;
        }

        /// <summary>
        /// Returns null when there is no cloud connection system or Upload row, when the row is not
        /// yet due, when an earlier claim is still within the retry period, or when Update reports
        /// failure. Example with 15 minutes: a claim 10 minutes old is skipped, while one 20
        /// minutes old is replaced. Otherwise it returns the running task, whose result holds the
        /// number of entries sent and any exception.
        /// </summary>
        public Task<Tuple<int, Exception>> CheckForUpload()
        {
            Task<Tuple<int, Exception>> result = null;
            DateTime now = CloudadminDataSource.NowUtc;
            UploadDataSource source = new UploadDataSource();
            Upload u = source.Get(UploadID);
            ServiceInstanceDataSource siSource = new ServiceInstanceDataSource();
            ServiceInstance si = siSource.CloudConnectionSystem();
            if (si != null && u != null && now >= u.DueUtc)
            {
                if (!u.StartedUtc.HasValue || now >= u.StartedUtc.Value + m_retryPeriod)
                {
                    source.Attach(u);
                    u.StartedUtc = now;
                    if (source.Update(u))
                    {
                        // Detached before the task starts, because UploadToCloud attaches the row
                        // to its own data source.
                        source.Detach(u);
                        result = Task.Run(() => UploadToCloud(u, si));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Never throws: an exception ends the upload and is returned together with the count sent
        /// so far. If ConnectToCloud fails, nothing is written, so the row keeps its claim and
        /// CheckForUpload can retry once the retry period has passed.
        /// </summary>
        private Tuple<int, Exception> UploadToCloud(Upload u, ServiceInstance si)
        {
            int n = 0;
            Exception ex = null;

            try
            {
                // The claim time is the upper bound for this run and becomes CompletedUtc at the
                // end.
                var startUtc = u.StartedUtc.Value;

                UploadDataSource usource = new UploadDataSource();
                usource.Attach(u);
                TransactionLogDataSource tlSource = new TransactionLogDataSource();

                UsageLog aLog = new UsageLog
                {
                    SystemID = si.cloud_installation_id
                };

                string outError;
                CloudConnection cloudConnect = ConnectToCloud(si, m_devScaffold, out outError);

                if (cloudConnect != null)
                {
                    while (true)
                    {
                        // Each pass hands the last saved CompletedID back to Select, and an empty
                        // batch ends the loop.
                        var logs = tlSource.Select(u.CompletedUtc, startUtc, u.CompletedID, m_maxEntries);
                        if (!logs.Any())
                        {
                            break;
                        }

                        aLog.Usage = logs.Select(x => new UsageLogEntry
                        {
                            Timestamp = x.Timestamp,
                            UserName = x.UserName,
                            AppName = x.AppName,
                            DeviceID = x.DeviceID,
                            ClientPlatform = x.ClientPlatform,
                            Description = x.Description,
                            AppVersion = x.AppVersion,
                            PlatformVersion = x.PlatformVersion,
                            SystemID = x.SystemID,
                            VendorID = x.VendorID,
                            ClientVendorID = x.ClientVendorID,
                            Resource = x.Resource,
                            CloudAppVersion = x.CloudAppVersion,
                            TransactionID = x.TransactionID
                        }).ToList();

                        n += aLog.Usage.Count;

                        cloudConnect.PutOne(aLog);

                        // Progress is saved only after PutOne returns, so a failure mid-batch
                        // leaves CompletedID at the previous batch.
                        u.CompletedID = logs.Last().ID;
                        usource.Update2(u);
                    }

                    // Example with a 7-day period: a claim made 10 days after m_baseDue gives
                    // Ceiling(10/7) = 2, so the next due time is the base plus 14 days.
                    u.DueUtc = NextDue(startUtc);
                    u.CompletedUtc = startUtc;
                    // Clearing CompletedID and moving CompletedUtc to the claim time makes the
                    // next run's window start where this one ended.
                    u.CompletedID = null;
                    usource.Update2(u);
                }
            }
            catch (Exception e)
            {
                ex = e;
                System.Diagnostics.Trace.TraceError("Failed to Upload UsageLog - " + e.Message);
            }

            return Tuple.Create(n, ex);
        }

        /// <summary>
        /// Returns the smallest value of m_baseDue plus a whole multiple of the period that is not
        /// earlier than now. This also holds before the base: 10 days before it with a 7-day period
        /// gives Ceiling(-1.43) = -1, which is the base minus 7 days.
        /// </summary>
        private DateTime NextDue(DateTime now)
        {
            double days = m_uploadPeriod.TotalDays;
            return m_baseDue + TimeSpan.FromDays(Math.Ceiling((now - m_baseDue).TotalDays / days) * days);
        }
    }
}
