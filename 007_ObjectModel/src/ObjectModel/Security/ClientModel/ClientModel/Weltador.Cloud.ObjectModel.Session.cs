using System;
using System.Xml.Serialization;
using System.Reflection;

namespace Weltador.Cloud.ObjectModel
{
	/// <summary>
	/// This assembly attribute sets the values for certain application settings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
   public class AppSettingsAttribute : Attribute
   {
      /// <summary>
      /// Locale parameter to check whether CustomField/DynamicProperties are enabled or not. 
      /// </summary>
      public bool CustomFieldEnabled { get; set; }
      /// <summary>
      /// Specifies whether this app can use the server side error handler instead of the 
      /// client side where logic in the old Client Exception Handler. Users are able to add post
      /// error actions like clearing the active record.
		/// 
		/// This <b>runtime UI</b> parameter is also defined in WELTADOR Cloud Automation.
		/// (WELTADOR Cloud Automation can override.)
      /// </summary>
      public bool UseServerSideErrorHandler { get; set; }

      /// <summary>
      /// Specifies whether this app should use the Messaging service to import all messages.
      /// 
      /// This <b>runtime UI</b> parameter is also defined in WELTADOR Cloud Automation.
      /// (WELTADOR Cloud Automation can override.)
      /// </summary>
      public bool UseMessaging { get; set; }
		/// <summary>
		/// Specifies if the GPS location should be retrieved
		/// 
		/// This <b>runtime UI</b> parameter is also defined in WELTADOR Cloud Automation.
		/// (WELTADOR Cloud Automation can override.)
		/// </summary>
      public bool GPSEnabled { get; set; }
		/// <summary>
		/// This parameter specifies if one user can be logged in with several devices at a time.
		/// 
		/// This <b>runtime UI</b> parameter is also defined in WELTADOR Cloud Automation.
		/// (WELTADOR Cloud Automation can override.)
		/// </summary>
      public bool AllowMultipleDevices { get; set; }

      /// <summary>
      /// Gets or sets the device register enabled.
      /// </summary>
      /// <value>
      /// The device register enabled.
      /// </value>
      public bool DeviceRegisterEnabled { get; set; }

      /// <summary>
      /// Supports mandatory two factor authentication.
      /// </summary>
      public bool SupportsMandatoryTwoFactorAuthentication { get; set; }
   }
}
