/*
 * Reads uplink and file-transfer settings from the application's config file on every property
 * access, so a changed value is seen the next time it is read. AppSettingsFtsConfiguration holds
 * the app server address and the FTS option and timeout values, and AppSettingsUplinkConfiguration
 * adds the uplink settings on top of it. A nested class gives the smaller IUplinkMinimal view
 * through the same static readers. The extension methods turn either configuration into an
 * FtsClient, an external URL, a ping result or decoded push-register credentials. The credential
 * values are Base64-encoded when read, and WeltadorUser and WeltadorPassword decode them again.
 */
using System;
using System.Configuration;
using System.Text;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Utils;

namespace Weltador.Cloud.Uplink
{
   /// <summary>
   /// Uplink configuration from AppSettings in a config file.
   /// </summary>
   public class AppSettingsUplinkConfiguration : AppSettingsFtsConfiguration, IUplinkConfiguration
   {
      /// <summary>
      /// Derived FTS universal address satisfies IUplinkConfiguration contract so that there is no compile time error.
      /// A run-time exception will be thrown when used unless AppServerUri is set at construction.
      /// </summary>
      public static IUplinkConfiguration CreateUplinkConfiguration( string appServerUri )
      {
         return new AppSettingsUplinkConfiguration( appServerUri );
      }

      /// <summary>
      /// Returns the nested view, which, unlike the full configuration, reads ExternalUplinkURL
      /// from the config file.
      /// </summary>
      public static IUplinkMinimal CreateMinimal()
      {
         return new AppSettingsUplinkMinimal();
      }

      /// <summary>
      /// A null appServerUri is kept, and AppServerUri then falls back to the "AppServerURL" app
      /// setting on each read.
      /// </summary>
      protected AppSettingsUplinkConfiguration( string appServerUri ) : base( appServerUri ) { }

      /// <summary>
      /// AppSettings returns null for a missing key, so this and the other key reads yield null
      /// when the setting is absent.
      /// </summary>
      public string SystemID  // read-only
      {
         get { return ConfigurationManager.AppSettings["CustomerShortName"]; }
      }

      public string SystemName // read-only
      {
         get { return ConfigurationManager.AppSettings["CustomerLongName"]; }
      }

      public string AppServerURL
      {
         get { return AppServerUri; }
      }

      public string UplinkURL
      {
         get { return ReadUplinkUrl(); }
      }

      /// <summary>
      /// Always null in this class, so GetExternalUrl falls back to UplinkURL for it.
      /// </summary>
      public string ExternalUplinkURL
      {
         get { return null; }
      }

      public string KeyContainerName
      {
         get { return ConfigurationManager.AppSettings["KeyContainerName"]; }
      }

      public string WELTADORCloudDownlinkURL
      {
         get { return ConfigurationManager.AppSettings["WELTADORCloudDownlinkURL"]; }
      }

      public ApplicationVersion ApplicationVersion
      {
         get
         {
            // If TryParse fails, including when the key is missing, version keeps its default zero
            // value. A numeric string such as "2" also parses, even if it names no defined member.
            ApplicationVersion version;
            Enum.TryParse( ConfigurationManager.AppSettings["ApplicationVersion"], out version );
            return version;
         }
      }

      public int MaxConcurrentCalls
      {
         get { return ReadMaxConcurrentCalls(); }
      }

      public string EncodedWeltadorUserForPushRegister
      {
         get { return ReadWeltadorUserForPushRegister(); }
      }

      public string EncodedWeltadorPasswordForPushRegister
      {
         get { return ReadWeltadorPasswordForPushRegister(); }
      }

      private static string ReadUplinkUrl()
      {
         return ConfigurationManager.AppSettings["UplinkURL"];
      }

      private static string ReadExternalUplinkUrl()
      {
         return ConfigurationManager.AppSettings["ExternalUplinkURL"];
      }

      /// <summary>
      /// Returns -1 when the key is missing or not an integer: "8" gives 8, "abc" gives -1,
      /// matching the -1 default of UplinkConfiguration.
      /// </summary>
      private static int ReadMaxConcurrentCalls()
      {
         int maxConcurrentCalls;
         return !int.TryParse( ConfigurationManager.AppSettings["MaxConcurrentCalls"], out maxConcurrentCalls ) ? -1 : maxConcurrentCalls;
      }

      /// <summary>
      /// Encodes the raw setting's UTF-8 bytes as Base64, so "bob" (bytes 62 6F 62) becomes "Ym9i";
      /// an empty or missing setting gives null rather than "".
      /// </summary>
      private static string ReadWeltadorUserForPushRegister()
      {
         string weltadorUserForPushRegister = ConfigurationManager.AppSettings["WeltadorUserForPushRegister"];
         return !string.IsNullOrEmpty( weltadorUserForPushRegister ) ? Convert.ToBase64String( Encoding.UTF8.GetBytes( weltadorUserForPushRegister ) ) : null;
      }

      private static string ReadWeltadorPasswordForPushRegister()
      {
         string weltadorPasswordForPushRegister = ConfigurationManager.AppSettings["WeltadorPasswordForPushRegister"];
         return !string.IsNullOrEmpty( weltadorPasswordForPushRegister ) ? Convert.ToBase64String( Encoding.UTF8.GetBytes( weltadorPasswordForPushRegister ) ) : null;
      }

      /// <summary>
      /// Shares the outer class's static readers, so both views return the same values for the keys
      /// they have in common.
      /// </summary>
      class AppSettingsUplinkMinimal : IUplinkMinimal
      {
         public string UplinkURL
         {
            get { return ReadUplinkUrl(); }
         }

         public string ExternalUplinkURL
         {
            get { return ReadExternalUplinkUrl(); }
         }

         public int MaxConcurrentCalls
         {
            get { return ReadMaxConcurrentCalls(); }
         }

         public string EncodedWeltadorUserForPushRegister
         {
            get { return ReadWeltadorUserForPushRegister(); }
         }

         public string EncodedWeltadorPasswordForPushRegister
         {
            get { return ReadWeltadorPasswordForPushRegister(); }
         }
      }
   }

   /// <summary>
   /// Common for processes which interact with FTS from config file.
   /// </summary>
   public class AppSettingsFtsConfiguration : IFtsConfiguration
   {
      /// <summary>
      /// Null means no address was given, not an empty address; only null triggers the fallback in
      /// AppServerUri.
      /// </summary>
      string m_appServerUri;

      public static IFtsConfiguration CreateFtsConfiguration( string appServerUri )
      {
         return new AppSettingsFtsConfiguration( appServerUri );
      }

      protected AppSettingsFtsConfiguration( string appServerUri )
      {
         m_appServerUri = appServerUri;
      }

      /// <summary>
      /// FTS universal address, defaulted from AppServerURL.
      /// </summary>
      public Uri FtsServerURL // read-only
      {
         get
         {
            // new Uri throws ArgumentNullException when the address is null and UriFormatException
            // when it is malformed; CreateFtsClient catches both. The relative path is resolved
            // under standard Uri rules, so the last path segment of a base without a trailing
            // slash is replaced.
            return FtsClient.FtsFromAppServerUri( new Uri( AppServerUri ) );
         }
      }

      public int FtsOptions // read-only
      {
         get
         {
            // A missing or non-numeric setting leaves 0, which as an FtsOption set has no flags.
            int result;
            int.TryParse( ConfigurationManager.AppSettings["FtsOptions"], out result );
            return result;
         }
      }

      public int FtsTimeout // read-only
      {
         get
         {
            // A result of 0 is below the client's 15000 ms minimum, so FtsClient replaces it with
            // its 3000000 ms default.
            int result;
            int.TryParse( ConfigurationManager.AppSettings["FtsTimeout"], out result );
             return result;
         }
      }

      protected string AppServerUri
      {
         get
         {
            // Only a null field falls back to the config file; an empty string is returned as it
            // is.
            return m_appServerUri == null ? ConfigurationManager.AppSettings["AppServerURL"] : m_appServerUri;
         }
      }
   }

   /// <summary>
   /// Common for processes which interact with FTS.
   /// </summary>
   public static class UplinkConfigurationExtensions
   {
      /// <summary>
      /// Obtains FtsClient from specified IFtsConfiguration instance or null on error.
      /// </summary>
      public static FtsClient CreateFtsClient( this IFtsConfiguration configuration )
      {
         try
         {
            // The int read from FtsOptions is cast straight to the flags enum, so any bit pattern
            // is accepted.
            return configuration == null ? null : new FtsClient( configuration.FtsServerURL, ( FtsOption )configuration.FtsOptions, configuration.FtsTimeout );
         }
         catch( UriFormatException )
         {
         }
         catch( ArgumentOutOfRangeException )
         {
         }
         catch( ArgumentNullException )
         {
         }
         // A null configuration and the three caught exceptions from building the address or
         // client all end here. Any other exception propagates.
         return null;
      }

      /// <summary>
      /// Obtains Ext URL or URL from specified IUplinkConfiguration instance.
      /// </summary>
      public static string GetExternalUrl( this IUplinkMinimal configuration )
      {
         if( configuration == null )
         {
            throw new ArgumentNullException( "configuration" );
         }
         // An empty external URL counts as absent, just like null.
         return string.IsNullOrEmpty( configuration.ExternalUplinkURL ) ? configuration.UplinkURL : configuration.ExternalUplinkURL;
      }


      public static bool PingApplicationServer( this IUplinkConfiguration configuration, out string error )
      {
         // A null configuration passes a null URL on instead of throwing.
         return PingApplicationServer( configuration == null ? null : configuration.AppServerURL, out error );
      }

      public static bool PingApplicationServer( string applicationServerUrl, out string error )
      {
         return ApplicationServerUtils.PingApplicationServer( applicationServerUrl, out error );
      }

      public static string WeltadorUser( this IUplinkMinimal config )
      {
         // Reverses the Base64 encoding back to UTF-8 text. A value that is not valid Base64 makes
         // FromBase64String throw FormatException, which is not caught here.
         return ( config == null || string.IsNullOrEmpty( config.EncodedWeltadorUserForPushRegister ) ) ? null : Encoding.UTF8.GetString( Convert.FromBase64String( config.EncodedWeltadorUserForPushRegister ) );
      }

      public static string WeltadorPassword( this IUplinkMinimal config )
      {
         return ( config == null || string.IsNullOrEmpty( config.EncodedWeltadorPasswordForPushRegister ) ) ? null : Encoding.UTF8.GetString( Convert.FromBase64String( config.EncodedWeltadorPasswordForPushRegister ) );
      }

   }
}
