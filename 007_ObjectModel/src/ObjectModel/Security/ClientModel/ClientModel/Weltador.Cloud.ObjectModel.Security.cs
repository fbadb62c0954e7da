using System;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using Weltador.Fnd.Data;

namespace Weltador.Cloud.ObjectModel
{
   /// <summary>
   /// Describes an app: its name, vendor, version, assembly, configuration and the settings read from its <see cref="AppSettingsAttribute"/>.
   /// </summary>
   public class App : IComparable
   {
      /// <summary>
      /// App name
      /// </summary>
      public string Name { get; set; }
      /// <summary>
      /// App description
      /// </summary>
      public string Description { get; set; }
      /// <summary>
      /// App vendor
      /// </summary>
      public string Vendor { get; set; }
      /// <summary>
      /// Major app version number
      /// </summary>
      public int Major { get; set; }
      /// <summary>
      /// Minor app version number
      /// </summary>
      public int Minor { get; set; }
      /// <summary>
      /// Revision app version number
      /// </summary>
      public int Revision { get; set; }
      /// <summary>
      /// The database assembly generated for this app
      /// </summary>
      public System.Reflection.Assembly Assembly { get; set; }
      /// <summary>
      /// Version string generated based on Major, Minor and Revision
      /// </summary>
      public string Version
      {
         // Same "major.minor.revision" form as AppVersionAttribute.Version, e.g. "9.1.0".
         get { return String.Format("{0}.{1}.{2}", Major, Minor, Revision); }
      }
      /// <summary>
      /// The app configuration
      /// </summary>
      public AppConfigurationBase AppConfiguration { get; set; }

      private List<SecurityObjectAttribute> securityObjectAttributes;
      /// <summary>
      /// True until the settings have been read from Assembly. The flags below stay false until
      /// then.
      /// </summary>
      private bool _readAppSettings = true;
      private bool _deviceRegisterEnabled = false;
      private bool _supportsMandatoryTwoFactorAuthentication = false;
      private bool _enableAppInEE = false;

      /// <summary>
      /// Gets the device register enabled.
      /// </summary>
      public bool DeviceRegisterEnabled
      {
         get
         {
            // Reads the assembly settings on first use, so Assembly must be set before this getter
            // runs.
            GetAppSettingsAttribute();
            return _deviceRegisterEnabled;
         }
      }
      private void GetAppSettingsAttribute()
      {
         if (_readAppSettings)
         {
            // Only the first AppSettingsAttribute is used. With none present, every flag stays
            // false.
            AppSettingsAttribute[] appSettingsAtts = (AppSettingsAttribute[])this.Assembly.GetCustomAttributes(typeof(AppSettingsAttribute), false);
            if (appSettingsAtts != null && appSettingsAtts.Count() > 0)
            {
               AppSettingsAttribute AppSettings_att = appSettingsAtts[0];
               _deviceRegisterEnabled = AppSettings_att.DeviceRegisterEnabled;
               _supportsMandatoryTwoFactorAuthentication = AppSettings_att.SupportsMandatoryTwoFactorAuthentication;
               // The presence of the attribute alone enables the app, whatever its values.
               _enableAppInEE = true;
            }
            // Cleared even when no attribute exists, so the assembly is read at most once per
            // instance. Later changes to Assembly are not picked up.
            _readAppSettings = false;
         }
      }

      public bool SupportsMandatoryTwoFactorAuthentication
      {
         get
         {
            GetAppSettingsAttribute();
            return _supportsMandatoryTwoFactorAuthentication;
         }
      }

      /// <summary>
      /// Constructor
      /// </summary>
      public App()
      {
         securityObjectAttributes = new List<SecurityObjectAttribute>();
      }

      internal String minAndroidClientVersion;
      internal String minIOSClientVersion;
      internal String minWinPhoneClientVersion;

      /// <summary>
      /// Minimum Android mobile client version for this app.
      /// </summary>
      [Obsolete]
      public String MinAndroidClientVersion
      {
         get { return minAndroidClientVersion; }
         set { minAndroidClientVersion = value; }
      }

      /// <summary>
      /// Minimum iOS mobile client version for this app.
      /// </summary>
      [Obsolete]
      public String MinIOSClientVersion
      {
         get { return minIOSClientVersion; }
         set { minIOSClientVersion = value; }
      }

      /// <summary>
      /// Minimum WinPhone mobile client version for this app.
      /// </summary>
      [Obsolete]
      public String MinWinPhoneClientVersion
      {
         get { return minWinPhoneClientVersion; }
         set { minWinPhoneClientVersion = value; }
      }

      /// <summary>
      /// List of SecurityObjectAttributes.
      /// </summary>
      public List<SecurityObjectAttribute> SecurityObjectAttributes
      {
         get
         {
            // Sorts in place on every read and returns the live list, so callers can change the
            // app's list.
            securityObjectAttributes.Sort(new SecurityObjectAttribute.SecurityObjectAttributeComparer());
            return securityObjectAttributes;
         }
      }

      /// <summary>
      /// Compares this App to other App.
      /// </summary>
      public int CompareTo(Object obj)
      {
         // Only exact App instances compare. Any other type, including a subclass, throws.
         if (obj.GetType() == typeof(App))
            return new AppComparer().Compare(this, obj as App);
         throw new NotImplementedException();
      }

      public string GenerateRoleScript(ApplicationVersion applicationVersion)
      {
         return GrantScriptGenerator.GenerateRoleScript(this, applicationVersion);
      }

      private string GeneratePresObjectScript()
      {
         return GrantScriptGenerator.GeneratePresObjectScript(this);
      }

      /// <summary>
      /// Compares two App objects to see which one of them is earlier in time.
      /// </summary>
      public class AppComparer : IComparer<App>
      {
         /// <summary>
         /// The higher version sorts first. Example: x 2.0.0 against y 1.5.0 returns -1, so a
         /// sorted list runs newest to oldest.
         /// </summary>
         public int Compare(App x, App y)
         {
            if (x.Major != y.Major)
            {
               if (x.Major <= y.Major) return 1;
               return -1;
            }

            if (x.Minor != y.Minor)
            {
               if (x.Minor <= y.Minor) return 1;
               return -1;
            }

            if (x.Revision != y.Revision)
            {
               if (x.Revision <= y.Revision) return 1;
               return -1;
            }

            return 0;
         }
      }

      /// <summary>
      /// True only when the assembly carries an AppSettingsAttribute.
      /// </summary>
      public bool CanEnableAppInEE()
      {
         GetAppSettingsAttribute();
         return _enableAppInEE;
      }
   }
}
