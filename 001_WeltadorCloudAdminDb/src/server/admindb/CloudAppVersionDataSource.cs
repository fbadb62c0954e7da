/*
 * Reads and changes rows of the app version table through the shared Context, and sets an app
 * version's visibility while passing the matching admin enable flag on to instance app
 * configuration. Publishing, restricting and disabling each call Update first and touch instance
 * configuration only when it returns true. Version checks split dotted strings and compare the
 * parts as integers, one position at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
   public class CloudAppVersionDataSource:CloudadminDataSource
    {
       public List<CloudAppVersion> Select()
       {
           return Context.app_version_tab.Select(so => so).ToList();
       }

       public List<CloudAppVersion> Select(string appName)
       {
           return Context.app_version_tab.Where(so => so.app_name == appName).ToList();
       }

       /// <summary>
       /// Unlike Get, First throws InvalidOperationException when no row has this app name and
       /// version.
       /// </summary>
       public CloudAppVersion Select(string appName, string version)
       {
           return Context.app_version_tab.Where(so => (so.app_name == appName && so.version == version)).First();
       }

       public CloudAppVersion Get(string appName, string version)
       {
           return Context.app_version_tab.Where(so => (so.app_name == appName && so.version == version)).FirstOrDefault();
       }

       /// <summary>
       /// Switches the table to NoTracking so the row comes straight from the database and is not
       /// attached to Context; the finally block restores the previous MergeOption even when the
       /// query throws.
       /// </summary>
       public CloudAppVersion Get2(string appName, string version)
       {
           // Bypass EntityFramework object cache
           var tmp = Context.app_version_tab.MergeOption;
           Context.app_version_tab.MergeOption = System.Data.Objects.MergeOption.NoTracking;
           try
           {
               return Context.app_version_tab.Where(so => (so.app_name == appName && so.version == version)).FirstOrDefault();
           }
           finally
           {
               Context.app_version_tab.MergeOption = tmp;
           }
       }

       /// <summary>
       /// A null argument still runs SaveChanges, flushing whatever else is pending on Context. On
       /// failure the added object is detached so a later SaveChanges does not send it again, then
       /// the original exception is rethrown.
       /// </summary>
       public void Insert2(CloudAppVersion appVersion)
       {
           if (appVersion != null)
           {
               Context.app_version_tab.AddObject(appVersion);
           }

           try
           {
               Context.SaveChanges();
           }
           catch
           {
               if (appVersion != null)
               {
                   Context.app_version_tab.Detach(appVersion);
               }

               throw;
           }                      
       }

       public bool Disable(CloudAppVersion appVersion)
       {
           // The visibility change stays on the object even when Update returns false.
           appVersion.visibility = "Disabled";
           if(this.Update(appVersion))
           {
               InstanceAppConfigurationDataSource db = new InstanceAppConfigurationDataSource();
               db.SetAdminEnableFlag(appVersion.app_name, appVersion.version, false, true);
               return true;
           }

           return false;
       }

       //Following function will check whether the version provided is the latest version of that App
       public bool isLatestVersion(string appName, string version)
       {
           List<CloudAppVersion> apps = Select();
           apps = apps.Where(a => a.app_name == appName).ToList();
           string[] versionToUpdate = version.Split('.');
           foreach (var appVersion in apps)
           {
               string[] version2 = appVersion.version.Split('.');
               if (!isLatestVersion(versionToUpdate, version2, 0))
                   return false;
           }
           return true;
       }

       public string getLatestVersion(string appName)
       {
           return Select().Where(a => a.app_name == appName).ToList().OrderBy(a => a.version).ToList().LastOrDefault().version;
       }

       /// <summary>
       /// Compares part by part from index count. Example: '2.1' against '2.0.5' is true at index 1
       /// since 1 &gt; 0; '2.0' against '2.0.1' runs out of parts at index 2 and returns 2 &gt;= 3,
       /// false; equal strings give true. Convert.ToInt32 throws FormatException on a non-numeric
       /// part.
       /// </summary>
       private bool isLatestVersion(string[] version1, string[] version2, int count)
       {
           if (count >= version1.Length || count >= version2.Length)
               return version1.Length >= version2.Length;
           if (Convert.ToInt32(version1[count]) > Convert.ToInt32(version2[count]))
               return true;
           else if (Convert.ToInt32(version1[count]) < Convert.ToInt32(version2[count]))
               return false;
           else if (Convert.ToInt32(version1[count]) == Convert.ToInt32(version2[count]))
           {
               count++;
               return isLatestVersion(version1, version2, count);
           }
           return true;
       }

       public bool PublishAsPublic(CloudAppVersion appVersion)
       {
           appVersion.visibility = "Public";
           if (Update(appVersion))
           {
               InstanceAppConfigurationDataSource iac = new InstanceAppConfigurationDataSource();
               iac.SetAdminEnableFlag(appVersion.app_name, appVersion.version, true, false);

               ServiceInstanceDataSource sid = new ServiceInstanceDataSource();
               // Adds the newly public version to each service instance that Select returns.
               foreach (ServiceInstance si in sid.Select())
               {
                   iac.AddAppVersionToInstance(appVersion, si);
               }


               return true;
           }
           return false;
       }

       public bool PublishAsRestricted(CloudAppVersion appVersion)
       {
           appVersion.visibility = "Restricted";
           if (Update(appVersion))
           {
               InstanceAppConfigurationDataSource iac = new InstanceAppConfigurationDataSource();
               iac.SetAdminEnableFlag(appVersion.app_name, appVersion.version, false, false);
               return true;
           }
           return false;
       }
       /// <summary>
       /// Runs the sp_CopyConfigurations stored procedure; systemID defaults to null and
       /// disableOldVersion to true.
       /// </summary>
       public void CopyConfigurations(string fromAppName, string fromAppVersion, string toAppName, string toAppVersion, string systemID = null, Boolean disableOldVersion=true)
       {
           Context.sp_CopyConfigurations(fromAppName, fromAppVersion, toAppName, toAppVersion, systemID, disableOldVersion);
       }
    }
}
