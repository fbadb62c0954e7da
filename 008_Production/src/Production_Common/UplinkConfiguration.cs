/*
 * Holds the uplink and FTS settings as plain properties that can be saved to and loaded from an
 * XML file with XmlSerializer. The parameterless constructor sets placeholder defaults. Because
 * XmlSerializer calls that constructor before filling in values, any element missing from a loaded
 * file keeps its default. A copy constructor snapshots any IUplinkConfiguration, such as the
 * config-file reader, so it can be saved, and Equals compares two configurations field by field.
 * FtsServerURL is computed from AppServerURL and is never stored.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml.Serialization;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.Uplink
{
   /// <summary>
   /// Uplink configuration. Serializable.
   /// FtsServerURL calculated from AppServerURL.
   /// </summary>
   [Serializable]
   public class UplinkConfiguration : IUplinkConfiguration
   {
      /// <summary>
      /// The constructor assigns this as the default downlink address.
      /// </summary>
      const string WELTADOR_CLOUD_DOWNLINK_URL = "https://downlink.example:8080/Downlink.svc/";

      public string SystemID { get; set; }
      public string SystemName { get; set; }
      public string AppServerURL { get; set; }
      public string UplinkURL { get; set; }
      public string ExternalUplinkURL { get; set; }
      public string KeyContainerName { get; set; }
      public string WELTADORCloudDownlinkURL { get; set; }
      public ApplicationVersion ApplicationVersion { get; set; }
      public int MaxConcurrentCalls { get; set; }

      /// <summary>
      /// FTS universal address, defaulted from AppServerURL.
      /// </summary>
      [XmlIgnore]
      public Uri FtsServerURL
      {
         get
         {
            // Throws UriFormatException while AppServerURL is "" or not an absolute URI. The
            // property is XmlIgnore so that serialization never evaluates it.
            return FtsClient.FtsFromAppServerUri( new Uri( AppServerURL ) );
         }
      }

      /// <summary>
      /// XmlSerializer leaves out an element whose value equals its DefaultValue, so an option or
      /// timeout of 0 is not written to the file.
      /// </summary>
      [DefaultValue( default( int ) )]
      public int FtsOptions { get; set; }

      [DefaultValue( default( int ) )]
      public int FtsTimeout { get; set; }

      /// <summary>
      /// The XML element name drops the Encoded prefix. The value is expected to be Base64 text,
      /// which WeltadorUser decodes.
      /// </summary>
      [DefaultValue( "" )]
      [XmlElement( ElementName = "WeltadorUserForPushRegister" )]
      //Encoded with base64.
      public string EncodedWeltadorUserForPushRegister { get; set; }

      [DefaultValue( "" )]
      [XmlElement( ElementName = "WeltadorPasswordForPushRegister" )]
      //Encoded with base64.
      public string EncodedWeltadorPasswordForPushRegister { get; set; }

      public UplinkConfiguration()
      {
         // The first empty assignments to SystemName, AppServerURL, KeyContainerName and UplinkURL
         // are overwritten with placeholders below. SystemID stays "" and ExternalUplinkURL stays
         // null.
         SystemID = "";
         SystemName = "";
         AppServerURL = "";
         KeyContainerName = "";
         UplinkURL = "";
         WELTADORCloudDownlinkURL = WELTADOR_CLOUD_DOWNLINK_URL;

         SystemName = "This is the name of the system";
         KeyContainerName = "KEYS";
         AppServerURL = "http://apphost:58080";
         UplinkURL = "http://localhost/uplink/";

         // -1 is the same value AppSettingsUplinkConfiguration returns when MaxConcurrentCalls is
         // missing.
         MaxConcurrentCalls = -1;

         FtsOptions = ( int )FtsOption.None;
         FtsTimeout = 0;
      }

      public static UplinkConfiguration Create( string path )
      {
         var serializer = new XmlSerializer( typeof( UplinkConfiguration ) );
         // FileMode.Open throws when the file does not exist. A malformed document makes
         // Deserialize throw InvalidOperationException.
         using( var stream = new FileStream( path, FileMode.Open ) )
         {
            return ( UplinkConfiguration )serializer.Deserialize( stream );
         }
      }

      /// <summary>
      /// Loads the file, then copies the loaded instance field by field through the copy
      /// constructor.
      /// </summary>
      public UplinkConfiguration( string fileName )
         : this( Create( fileName ) )
      {
      }

      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Tests")]
      public UplinkConfiguration( IUplinkConfiguration uc )
      {
         if( uc == null )
         {
            throw new ArgumentNullException("uc");
         }

         // Copies every stored setting; FtsServerURL follows from the copied AppServerURL. For
         // AppSettingsUplinkConfiguration the source re-reads the config file once per property.
         this.SystemID = uc.SystemID;
         this.SystemName = uc.SystemName;
         this.AppServerURL = uc.AppServerURL;
         this.KeyContainerName = uc.KeyContainerName;
         this.UplinkURL = uc.UplinkURL;
         this.ExternalUplinkURL = uc.ExternalUplinkURL;
         this.WELTADORCloudDownlinkURL = uc.WELTADORCloudDownlinkURL;
         this.ApplicationVersion = uc.ApplicationVersion;
         this.MaxConcurrentCalls = uc.MaxConcurrentCalls;
         this.EncodedWeltadorUserForPushRegister = uc.EncodedWeltadorUserForPushRegister;
         this.EncodedWeltadorPasswordForPushRegister = uc.EncodedWeltadorPasswordForPushRegister;

         this.FtsOptions = uc.FtsOptions;
         this.FtsTimeout = uc.FtsTimeout;
      }

      public void Save( string fileName )
      {
         var x = new XmlSerializer( typeof( UplinkConfiguration ) );
         // FileMode.Create overwrites an existing file.
         var s = new FileStream( fileName, FileMode.Create );
         x.Serialize( s, this );
         s.Close();
      }

      public bool Equals( IUplinkConfiguration other )
      {
         // Strings are compared ordinally, so null and "" differ. For example, an AppSettings
         // source with no ExternalUplinkURL (null) does not equal a default instance loaded from
         // XML unless both hold null.
         return ( other != null ) &&
            ( this.SystemID == other.SystemID ) &&
            ( this.SystemName == other.SystemName ) &&
            ( this.AppServerURL == other.AppServerURL ) &&
            ( this.KeyContainerName == other.KeyContainerName ) &&
            ( this.UplinkURL == other.UplinkURL) &&
            ( this.ExternalUplinkURL == other.ExternalUplinkURL ) &&
            ( this.WELTADORCloudDownlinkURL == other.WELTADORCloudDownlinkURL ) &&
            ( this.ApplicationVersion == other.ApplicationVersion) &&
            ( this.MaxConcurrentCalls == other.MaxConcurrentCalls) &&
            ( this.FtsOptions == other.FtsOptions ) &&
            ( this.FtsTimeout == other.FtsTimeout ) &&
            ( this.EncodedWeltadorUserForPushRegister == other.EncodedWeltadorUserForPushRegister ) &&
            ( this.EncodedWeltadorPasswordForPushRegister == other.EncodedWeltadorPasswordForPushRegister );
      }
   }
}
