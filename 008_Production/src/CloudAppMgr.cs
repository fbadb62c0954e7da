/*
 * Loads app logic assemblies from a configured folder into the shared app manager and reloads them
 * about one second after any .dll in that folder is created, changed or deleted. Each load runs
 * under a lock on the app list: it reads the main and satellite assemblies, deletes database app
 * and version rows that no longer match a loaded app, then reapplies every stored configuration.
 * Configuration sync walks each service instance, can insert default app, version and
 * configuration rows, and adds or removes per-system configurations from their enabled flags.
 * Initialise must run after ResourceLocation is set.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System;
using System.Timers;

using Weltador.Cloud.Base;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.Production
{
   public class AppManager : AppManagerBase, IDisposable

   {
      #region Static Members definitions

      // A string containing the location where the application logic assemblies are saved
      private static string assemblyLocation = "";
      private static string assemblyDownloadLocation = "";

      /// <summary>
      /// Read by the constructor, so it must be set before Initialise, or no assemblies load and no
      /// watcher is created.
      /// </summary>
      public static string ResourceLocation
      {
         get { return assemblyLocation; }
         set { assemblyLocation = value; }
      }

      public static string ResourceDownloadLocation
      {
         get { return assemblyDownloadLocation; }
         set { assemblyDownloadLocation = value; }
      }

      #endregion

      private DateTime mLastAppConfigurationUpdate = DateTime.MinValue;

      /// <summary>
      /// The constructor is private, so this is the only way to create the manager; it loads all
      /// assemblies synchronously before Instance is assigned.
      /// </summary>
      public static void Initialise()
      {
         AppManagerBase.Instance = new AppManager();
      }

      private AppManager()
      {
         // Subscribed before the first load so that dependencies requested while loading app
         // assemblies go through the base resolver.
         AppDomain.CurrentDomain.AssemblyResolve += base.CurrentDomain_AssemblyResolve;
         LoadAppAssemblies();

         // configure watcher
         if (Directory.Exists(assemblyLocation))
         {
            // The watcher exists only when the folder existed at startup; without it, changes are
            // never picked up and Dispose has nothing to release.
            watcher = new FileSystemWatcher();
            watcher.Path = assemblyLocation;

            // Watch for changes in file names and LastWrite times.
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;

            // Only watch dll files.
            watcher.Filter = "*.dll";

            // Add event handlers.
            watcher.Created += AssembliesChanged;
            watcher.Changed += AssembliesChanged;
            watcher.Deleted += AssembliesChanged;

            // Begin watching.
            watcher.EnableRaisingEvents = true;
         }
      }

      public override ISystemLogger SystemLogger
      {
         get { return CloudSystemLogger.Instance; }
      }

      /// <summary>
      /// Unhooks all three handlers so that a burst of file events from one deployment leads to a
      /// single reload rather than one per file.
      /// </summary>
      private void AssembliesChanged(object sender, FileSystemEventArgs e)
      {
         Trace.TraceInformation("File: {0} {1}!", e.FullPath, e.ChangeType);
         Timer t = new Timer();

         // stop watching changes
         watcher.Changed -= AssembliesChanged;
         watcher.Created -= AssembliesChanged;
         watcher.Deleted -= AssembliesChanged;
         // (wait a second, so all the assemblies in the update are copied into place)
         t.Interval = 1000;
         // System.Timers.Timer repeats by default, so t_Elapsed stops it before doing the reload.
         t.Elapsed += t_Elapsed;
         t.Start();
      }

      /// <summary>
      /// Counts completed reload triggers; used only in the trace message.
      /// </summary>
      private int i;

      /// <summary>
      /// Runs on a thread-pool thread. The handlers are hooked again only after LoadAppAssemblies
      /// returns, so file events raised during the reload are not handled.
      /// </summary>
      private void t_Elapsed(object sender, ElapsedEventArgs e)
      {
         ((Timer)sender).Stop();
         i++;

         Trace.TraceInformation("AssembliesChanged: " + i);

         // reload the appmanager
         LoadAppAssemblies();

         // start watching for changes again
         watcher.Changed += AssembliesChanged;
         watcher.Created += AssembliesChanged;
         watcher.Deleted += AssembliesChanged;
      }

      /// <summary>
      /// Prunes the admin database against the apps just loaded. A CloudApp row is deleted when no
      /// loaded app has its name, and a CloudAppVersion row when GetApp finds no app for its name
      /// and version pair. Any exception is only traced, so the remaining rows stay and the load
      /// carries on.
      /// </summary>
      private void RemoveDeletedApps()
      {
         CloudAppDataSource appDs = new CloudAppDataSource();
         CloudAppVersionDataSource appVersionDs = new CloudAppVersionDataSource();
         try
         {
            // get all apps in db.
            foreach (CloudApp cloudApp in appDs.Select())
            {
               if (Apps.Where(app => app.Name == cloudApp.app_name).Count() == 0)
               {
                  appDs.Delete(cloudApp);
               }
            }
            // Get all app versions in the database, slightly more complicated as we can not be certain we don't have multiple versions of an app in the db.
            List<CloudAppVersion> appVersions = appVersionDs.Select();
            CloudadminDataSource.ClearContext();
            foreach (CloudAppVersion appVersion in appVersions)
            {
               if (GetApp(appVersion.app_name, appVersion.version) == null)
               {
                  appVersionDs.Delete(appVersion);
               }
            }
         }
         catch(Exception e)
         {
            Trace.TraceError("RemoveDeletedApps: " + e.Message);
         }
      }

      /// <summary>
      /// The order matters: assemblies must be loaded before RemoveDeletedApps compares the
      /// database against them, and configurations are applied last so they target the new app set.
      /// EndAppUpdate runs in finally, even when loading throws.
      /// </summary>
      protected override void LoadAppAssemblies()
      {
         try
         {
            lock (apps)
            {
               BeginAppUpdate();

               if (Directory.Exists(assemblyLocation))
               {
                  LoadAppAssembliesFromFile(assemblyLocation);
                  LoadSatelliteAssemblies(assemblyLocation);
                  RemoveDeletedApps();

                  // A MinValue cutoff makes the next sync ask for configurations changed since the
                  // earliest possible time, so every configuration is applied to the reloaded
                  // apps, not just recent changes.
                  mLastAppConfigurationUpdate = DateTime.MinValue;
                  LoadUpdatedConfigurations();
               }
               else
               {
                  Trace.TraceError(String.Format("Assembly location directory ({0}) does not exist", assemblyLocation));
               }
            }
         }
         finally
         {
            EndAppUpdate();
         }
      }

      /// <summary>
      /// A missing record or empty configuration text leaves the app's current AppConfiguration as
      /// it is. Otherwise the stored text is deserialised through the existing configuration object
      /// and replaces it.
      /// </summary>
      public override void LoadAppConfiguration(App app, String systemId)
      {
         InstanceAppConfiguration configuration = new InstanceAppConfigurationDataSource().Get(app.Name, app.Version, systemId);
         if (configuration != null && !string.IsNullOrEmpty(configuration.configuration))
         {
            app.AppConfiguration = app.AppConfiguration.Deserialize(configuration.configuration);
         }
      }

      /// <summary>
      /// Searches only first-level subfolders of the assembly folder, such as per-culture folders.
      /// Only files matching "*.resources.*.dll" are loaded, so satellite files in the root folder
      /// itself are ignored.
      /// </summary>
      private void LoadSatelliteAssemblies(string assemblyLocation)
      {
         DirectoryInfo directory = new DirectoryInfo(assemblyLocation);
         foreach (DirectoryInfo subDirectory in directory.EnumerateDirectories())
         {
            foreach (FileInfo assemblyFile in subDirectory.EnumerateFiles("*.resources.*.dll"))
            {
               LoadAssemblyFromFile(assemblyFile.FullName);
            }
         }
      }

      public override bool SatelliteAssemblyLoaded(String assemblyName, String assemblyVersion, String culture)
      {
         return AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetName().Name == assemblyName && a.GetName().Version.ToString() == assemblyVersion && a.GetName().CultureInfo.Name == culture)
            .FirstOrDefault() != null;
      }
      public override void LoadUpdatedConfigurations()
      {
         Trace.TraceInformation("AppManager.LoadUpdatedConfigurations mLastAppConfigurationUpdate={0}", mLastAppConfigurationUpdate);

         // Defaults apply when a setting is missing. Boolean.TryParse sets its output to false
         // when parsing fails, so an unreadable GenerateDefaultConfigurations value turns
         // generation off.
         bool generateDefaultConfiguration = true;
         bool enableDefaultConfiguration = false;

         try
         {
            String generateDefaultConfigurationSetting = ConfigurationManager.AppSettings.Get("GenerateDefaultConfigurations");
            if (!String.IsNullOrEmpty(generateDefaultConfigurationSetting))
               Boolean.TryParse(generateDefaultConfigurationSetting, out generateDefaultConfiguration);

            generateDefaultConfigurationSetting = ConfigurationManager.AppSettings.Get("EnableDefaultConfigurations");
            if (!String.IsNullOrEmpty(generateDefaultConfigurationSetting))
               Boolean.TryParse(generateDefaultConfigurationSetting, out enableDefaultConfiguration);
         }
         catch (Exception e)
         {
            Trace.TraceError("LoadUpdatedConfigurations: " + e.GetBaseException().Message);
         }

         // Taken before any query runs and stored only after every service instance has been
         // processed. If anything throws, the old cutoff stays, and the next call asks again for
         // the same changes.
         DateTime currentLoadTimeStamp = DateTime.UtcNow;

         try
         {
            CloudAppDataSource appDatasource = new CloudAppDataSource();
            CloudAppVersionDataSource appVersionDatasource = new CloudAppVersionDataSource();
            foreach (ServiceInstance serviceInstance in new ServiceInstanceDataSource().Select())
            {
               String systemId = serviceInstance.cloud_installation_id;
               InstanceAppConfigurationDataSource configurationDatasource = new InstanceAppConfigurationDataSource();

               // For each system, this fills in any missing app row, version row and configuration
               // row for every loaded app. New configuration rows have null content and take their
               // enabled flag from EnableDefaultConfigurations. A failed configuration insert is
               // traced and skipped, so the other apps are still handled.
               if (generateDefaultConfiguration)
               {
                  foreach (App app in apps)
                  {
                     if (appDatasource.Get(app.Name) == null)
                     {
                        appDatasource.Insert(new CloudApp { app_name = app.Name, vendor_id = "weltador" });
                     }
                     if (appVersionDatasource.Get(app.Name, app.Version) == null)
                     {
                        appVersionDatasource.Insert(new CloudAppVersion { app_name = app.Name, version = app.Version, visibility = "Public", description = app.Name });
                     }
                     if (!configurationDatasource.Exist(app.Name, app.Version, systemId))
                     {
                        try
                        {
                           configurationDatasource.Insert(app.Name, app.Version, systemId, null,enableDefaultConfiguration);
                        }
                        catch (Exception e)
                        {
                           Trace.TraceError("LoadUpdatedConfigurations: " + e.Message + (e.InnerException != null ? e.InnerException.Message : ""));
                        }
                     }
                  }
               }

               List<InstanceAppConfiguration> updatedConfigurations = (List<InstanceAppConfiguration>)configurationDatasource.SelectUpdatedConfigurations(systemId, mLastAppConfigurationUpdate);
               if (updatedConfigurations != null)
               {
                  foreach (InstanceAppConfiguration configuration in updatedConfigurations)
                  {
                     
                     // A configuration is withdrawn from this system when either the instance flag
                     // or the admin flag is off. It is added or updated only when both are on.
                     if (configuration.enabled == false || configuration.admin_enabled == false)
                     {
                        RemoveConfiguration(configuration.app_name, configuration.version, systemId);
                     }
                     else if (configuration.enabled && configuration.admin_enabled)
                     {
                        AddOrUpdateConfiguration(configuration.app_name, configuration.version, systemId, configuration.configuration, configuration.updated,configuration.mandatory_tfa);
                     }
                  }
               }
            }

            // Reached only when the whole loop completes without an exception.
            mLastAppConfigurationUpdate = currentLoadTimeStamp;
         }
         catch (Exception e)
         {
            Trace.TraceError("LoadUpdatedConfigurations: " + e.Message + (e.InnerException != null ? Environment.NewLine + "Inner Exception: " + Environment.NewLine + e.InnerException : ""));
         }
      }

      /// <summary>
      /// Static entry point for refreshing configurations on the shared manager; it relies on
      /// Initialise having set Instance.
      /// </summary>
      public static void UpdateLastUpdateMeta()
      {
         AppManagerBase.Instance.LoadUpdatedConfigurations();
      }

      #region IDisposable Pattern
      private FileSystemWatcher watcher;

      /// <summary>
      /// Only the file watcher is released. There is no finalizer, so the disposing false path does
      /// nothing.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (watcher != null)
               watcher.Dispose();

         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
      #endregion

   }
}
