using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace Weltador.Cloud.ObjectModel
{
	// -----------------------------------------------------------------------
	//
	// Data Model Declarations
	//

	public enum ClientFlags
	{
		None = 0,
		/// <summary>
		/// Bit values meant to be combined with |. Example: InsertAllowed | UpdateAllowed = 0x04 |
		/// 0x08 = 0x0C = 12. There is no [Flags] attribute, so ToString of a combination prints the
		/// number.
		/// </summary>
		Hidden = 0x00000001,
		Password = 0x00000002,
		InsertAllowed = 0x00000004,
		UpdateAllowed = 0x00000008,
		ReadOnly = 0x00000010
	}

	public enum DataType
	{
		None = 0,
		Text = 1,
		LongText = 2,
		UppercaseText = 3,
		LowercaseText = 4,
		Number = 5,
		Decimal = 6,
		Currency = 7,
		Percentage = 8,
		Integer = 9,
		Date = 10,
		Timestamp = 11,
		Time = 12,
		Binary = 13,
		Objid = 14,
		Objversion = 15,
		Enumeration = 16,
		EnumerationLookup = 17,
		Boolean = 18,
		/// <summary>
		/// The upper-case names are aliases with the same values, so DATE == Date == 10. Parsing
		/// either name gives the same value, and ToString may return either name.
		/// </summary>
		TEXT = Text,
		LONG_TEXT = LongText,
		UPPER_TEXT = UppercaseText,
		LOWER_TEXT = LowercaseText,
		CURRENCY = Currency,
		/// <summary>
		/// Alias of Percentage (8); the spelling is kept as is, since parsing is by exact name.
		/// </summary>
		PERSENT = Percentage,
		DATE = Date,
		TIME = Time,
		ENUM = Enumeration,
		ENUM_LOOKUP = EnumerationLookup,
		BOOLEAN = Boolean
	}

	public enum Direction
	{
		In = 0,
		Out = 1,
		InOut = 2
	}

	/// <summary>
	/// Activity is 0, so it is the default of an unset field.
	/// </summary>
	public enum SecurityObjectType
	{
		Activity,
		Method,
		View
	};

#region Enumerations

	public enum ApplicationVersion
	{
		/// <summary>
		/// UNKNOWN is 0 and so is the default; the real versions start at 1.
		/// </summary>
		UNKNOWN,
		APPS75,  // WELTADOR/Applications 7.5
		APPS8,   // WELTADOR/Applications 8
		APPS9,   // WELTADOR/Applications 9
		APPS10   // WELTADOR/Applications 10
	}

#endregion
#region Logging

	/// <summary>
	/// Defines categories for log entries.
	/// </summary>
	public enum LogCategory
	{
		[Description("Sign In")]
		Access,
		[Description("Failed Authorization")]
		Authorization,
		[Description("Failed Authentication")]
		Authentication,
		[Description("Configuration Update")]
		Configuration,
		[Description("App Management")]
		AppManager,
		[Description("Other")]
		Other
	}

	public enum LogSource
	{
		[Description("Admin Portal")]
		AdminPortal,
		[Description("Customer Portal")]
		CustomerPortal,
		[Description("Client")]
		Client,
		[Description("Other")]
		Other,
		[Description("Touch Apps Server")]
		TAS,
		[Description("Web")]
		Web,
		[Description("App Server")]
		AppSrv,
		[Description("Platform Version Received")]
		PlatformVersionReceived,
		[Description("Server")]
		Server,
		[Description("Server Role")]
		ServerRole,
		[Description("Management")]
		Management,
		[Description("Application Server")]
		APPLICATIONSERVER,
		[Description("Web Page")]
		WEBPAGE,
		[Description("Web Client")]
		WebClient
	}

#endregion

	// -----------------------------------------------------------------------
	//
	// Data Model - Configuration Interfaces
	//

	public interface IEnablableConfiguration
	{
		bool Enabled { get; set; }
	}
	public interface INamedConfiguration
	{
		string Name { get; set; }
	}

	/// <summary>
	/// Implemented by configurations that allow blocking of authentication
	/// </summary>
	public interface IBlockAuthentication
	{
		/// <summary>
		/// The system id that is currently blocked
		/// </summary>
		string SystemID { get; }

		/// <summary>
		/// The duration for which to block a customer. Overrides the max design time value.
		/// Will also be used for next failanting logon attempt
		/// Override is reset after each login attempt
		/// Value cound not exceed value in config
		/// </summary>
		TimeSpan? Duration { get; }

		/// <summary>
		/// The threshold value for when in time to block. 
		/// </summary>
		int? Threshold { get; }
	}

	public interface IPushRegistry
	{
		string RegistrationId { get; }
		/// <summary>
		/// Null when the registration has no expiry time.
		/// </summary>
		DateTime? ExpirationTime { get; }
	}

	public interface INotificationResult
	{
		long Failure { get; }
		long Success { get; }
	}

	public interface ISystemLogger
	{
		IDictionary<string, string> GetCategoryList();
		IDictionary<string, string> GetSourceList();

		IEnumerable<SystemLogView> SelectForVendor( string category, string source, string userID, string vendorID, DateTime? fromDate, DateTime? toDate );
		IEnumerable<SystemLogView> SelectForCustomer( string category, string source, string customerID, DateTime? fromDate, DateTime? toDate );

		/// <summary>
		/// Gets all name items in a category
		/// If category is null, all names are returned
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		IEnumerable<SystemLogView> Select( string category, string source, List<string> customers, DateTime? fromDate, DateTime? toDate );

		void CreateClientAccessLogEntry( string message );
		void CreateConfigurationUpdateLogEntry( LogSource source, string customer, string message );

		void CreateAppManagementLogEntry( LogSource source, string customer, string message );

		void CreateFailedAuthorizationLogEntry( LogSource source, string customer, string user, string privilege );

		void CreateFailedAuthenticationLogEntry( LogSource source, string customer, string user, string errorMsg );

		void CreateSignInLogEntry( LogSource source, string user, string systemId );

		void CreateLogEntry( LogCategory category, LogSource source, string customerID, string message );
	}

	public enum ComponentPatchSet
	{
		/// <summary>
		/// Unknown (0) is the default and differs from None (1), which states that there is no
		/// patch set.
		/// </summary>
		Unknown,
		None,
		CPS1,
		CPS2,
		CPS3,
		CPS4,
		CPS5,
		CPS6,
		CPS7,
		CPS8
	}

	public interface IPushClient
	{
		IPushRegistry RegisterPnsHandle( string registrationId, string pnsHandle, string os, string tag );

		INotificationResult SendNotification( PushContent content, string os, string tag );

		void Configure( AppConfigurationBase appConfigBase );
	}

	public enum ParamValueType
	{
		/// <summary>
		/// Members are implicitly numbered 0 to 4 in order, so inserting a member shifts the values
		/// after it.
		/// </summary>
		BOOLEAN,
		Text,
		Number,
		DATE,
		CUSTOM
	}
}
