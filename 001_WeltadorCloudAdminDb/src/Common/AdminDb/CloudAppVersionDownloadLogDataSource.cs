/*
 * Reads and writes download-log rows through the shared per-thread entity context of
 * CloudadminDataSource. Each new row is stamped with the truncated UTC time before the inherited
 * insert runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Objects;



namespace Weltador.Cloud.AdminDb
{
    public class CloudAppVersionDownloadLogDataSource : CloudadminDataSource
    {

        public IEnumerable<CloudAppVersionDownloadLog> Select()
        {
            return Context.cloud_app_version_download_log_tab.Select(item => item);
        }

        public bool Insert(CloudAppVersionDownloadLog cloudAppVersionDownloadLog)
        {
            cloudAppVersionDownloadLog.timestamp = CloudadminDataSource.NowUtc;
            return base.Insert(cloudAppVersionDownloadLog);
        }

    }
}
