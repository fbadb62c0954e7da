using System;

namespace Weltador.Cloud.ObjectModel
{
	/// <summary>
	/// This attribute sets the version information for the entire Application.
	/// 
	/// When using the Client SDK all these attributes
	/// must be added once to one single source file in the app project.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class AppVersionAttribute : System.Attribute
   {
		/// <summary>
		/// Full user visible name of the App. e.g. "Paint Material Consumption", "Preventive Maintenance Planner", etc.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Part of the app version identification. See also <see cref="Minor"/> and <see cref="Revision"/>.
		/// </summary>
      public int Major { get; set; }
		/// <summary>
		/// See also <see cref="Major"/>.
		/// </summary>
      public int Minor { get; set; }
		/// <summary>
		/// See also <see cref="Major"/>.
		/// </summary>
      public int Revision { get; set; }
		/// <summary>
		/// Sets the history branch in Historical Code App
		/// </summary>
		public string Component { get; set; }

		/// <summary>
		/// Building the app version as <c>major.minor.revision</c> string.
		/// </summary>
      public string Version
      {
         // No padding or validation. Example: Major 9, Minor 1, Revision 0 gives "9.1.0".
         get
         {
            return "" + Major + "." + Minor + "." + Revision;
         }
      }

      /// <summary>
      /// Returned by the obsolete getters when no named argument sets them.
      /// </summary>
      internal String minAndroidClientVersion = "0.1.0";
      internal String minIOSClientVersion = "0.1.0";
      internal String minWinPhoneClientVersion = "0.1.0";

		/// <summary>
		/// This attribute does not do anything for 9.1 and onwards. Mobile client version checking is removed from 9.1 onwards.
		/// </summary>
      [Obsolete]
      public String MinAndroidClientVersion
      {
         get
         {
            return minAndroidClientVersion;
         }
         set
         {
            minAndroidClientVersion = value;
         }
      }

      /// <summary>
      /// This attribute does not do anything for 9.1 and onwards. Mobile client version checking is removed from 9.1 onwards.
      /// </summary>
      [Obsolete]
      public String MinIOSClientVersion
      {
         get
         {
            return minIOSClientVersion;
         }
         set
         {
            minIOSClientVersion = value;
         }
      }

      /// <summary>
      /// This attribute does not do anything for 9.1 and onwards. Mobile client version checking is removed from 9.1 onwards.
      /// </summary>
      [Obsolete]
      public String MinWinPhoneClientVersion
      {
         get
         {
            return minWinPhoneClientVersion;
         }
         set
         {
            minWinPhoneClientVersion = value;
         }
      }
	}
}
