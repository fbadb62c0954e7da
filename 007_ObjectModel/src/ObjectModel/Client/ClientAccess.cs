using System;
using System.ComponentModel;

namespace Weltador.Cloud.ObjectModel.Exceptions
{
  /// <summary>
  /// The exception should never be thrown outside the context of Weltador.Cloud and/or Weltador.Integration.
  /// </summary>
  public class CloudAuthorizationException : Exception
  {
    /// <summary>
    /// One member per meaning; the name travels in the X-WELTADORCloud-AuthorizationError header and is parsed back by name.
    /// </summary>
    public enum ErrorType
    {
      /// <summary>The header named no known member.</summary>
      Unknown,
      /// <summary>The authorization header is missing or malformed.</summary>
      NoHeader,
      /// <summary>The system ID names no system.</summary>
      Unauthorized,
      /// <summary>The system is blocked.</summary>
      BLOCKED_SYSTEM,
      /// <summary>The session (or the authenticator token) has expired; the client signs in again.</summary>
      SESSION_NOT_FOUND,
      /// <summary>The application server refused the user (security exception).</summary>
      ApplicationNotAvailable,
      /// <summary>The application server refused the sign-in (wrong user or password).</summary>
      ERROR_UPLINK_AUTHENTICATION,
      /// <summary>The device is registered and waits for approval; the request mail is sent.</summary>
      AppPendingApproval,
      /// <summary>The device still waits for approval.</summary>
      AppPendingApprovalMailSent,
      /// <summary>The device is rejected.</summary>
      DeviceRejected,
      /// <summary>The user is blocked after failed sign-ins.</summary>
      AccountLocked,
      /// <summary>Timed out waiting for the user's authentication lock.</summary>
      LockTimeout,
      /// <summary>Two-factor authentication is on, but no code was sent.</summary>
      TfaMissingCode,
      /// <summary>The two-factor code is wrong.</summary>
      TfaInvalidCode,
      /// <summary>Two-factor authentication is off, but a code was sent: the secret must be renewed.</summary>
      TfaMismatch,
      /// <summary>The app requires two-factor authentication.</summary>
      TwoFactorAuthenticationRequired,
      /// <summary>The system's WELTADOR Applications version is not supported.</summary>
      UnsupportedApps,
      /// <summary>The application server cannot be reached.</summary>
      ERROR_WELTADOR_APPLICATIONS_SERVER_NOT_REACHABLE,
      /// <summary>The system certificate that the client encrypts the password with is missing.</summary>
      InvalidCertificate,
      /// <summary>The uplink authenticator token cannot be validated (wrong token, or no uplink certificate).</summary>
      InvalidToken,
      /// <summary>The system is not configured for the application server.</summary>
      AuthorisationFailed,
      /// <summary>The authentication method is not allowed for the resource.</summary>
      InvalidAuthenticationMethod,
      /// <summary>The cache secret is missing or wrong.</summary>
      Authentication,
    }

    /// <summary>
    /// The member name is what travels in the header, so renaming a member makes the other side
    /// read Unknown.
    /// </summary>
    public ErrorType ErrorID { get; set; }

    // --------------------------------------
    //
    // Constructors
    //

    public CloudAuthorizationException(ErrorType errorID, string message)
      : base(message)
    {
      ErrorID = errorID;
    }
              
    /// <summary>
    /// Keeps the caught exception as InnerException alongside the error type.
    /// </summary>
    public CloudAuthorizationException(ErrorType errorID, string message, Exception innerException)
      : base(message, innerException)
    {
      ErrorID = errorID;
    }
  }

  /// <summary>
  /// The exception should never be thrown outside the context of Weltador.Cloud and/or Weltador.Integration.
  /// </summary>
  public class CloudInternalServerException : Exception
  {
    /// <summary>
    /// This type has a single member, so every instance reports the same error type.
    /// </summary>
    public enum ErrorType
    {
      ERROR_CLOUD_UNKNOWN_EXCEPTION
    }

    public ErrorType ErrorID { get; set; }

    // --------------------------------------
    //
    // Constructors
    //

    public CloudInternalServerException( string message )
      : base( message )
    {
      // Callers cannot choose the type; both constructors always set the only member.
      ErrorID = ErrorType.ERROR_CLOUD_UNKNOWN_EXCEPTION;
    }

    public CloudInternalServerException( string message, Exception innerException )
      : base( message, innerException )
    {
      ErrorID = ErrorType.ERROR_CLOUD_UNKNOWN_EXCEPTION;
    }
  }

  /// <summary>
  /// Invoked (at Weltador.AppServer.Cloud) when the HTTP request cannot be handled because of an uplink restart
  /// </summary>
  public class UplinkRestartedException : Exception
  {
    /// <summary>
    /// Only the constructor assigns this; the private setter keeps it fixed afterwards.
    /// </summary>
    public CustomerServer ServerInstance { get; private set; }

    public UplinkRestartedException(string message, Exception inner, CustomerServer server) :
      base(message, inner)
    {
      ServerInstance = server;
    }
  }

  /// <summary>
  /// The exception is propagated to the client when a runtime exception has occured in a cloud service.
  /// </summary>
  public class CloudResourceException : Exception
  {
    /// <summary>
    /// The error type in that describes the context of a exception.
    /// </summary>
    public enum ErrorType
    {
      /// <summary>
      /// These Description texts are display strings kept separate from the member names, so the
      /// two can differ.
      /// </summary>
      [Description( "Unknown Error" )]
      Unknown,
      [Description( "Propagated System Exception" )]
      SystemError,
      [Description( "Propagated Application Exception" )]
      ApplicationError,
      [Description( "Resource Exception" )]
      ERROR_RESOURCE_EXCEPTION,
      [Description( "Resource Not Found" )]
      NoResource,
      [Description( "Invalid Data" )]
      DataConstraintException,
      [Description( "Invalid Parameter" )]
      INVALID_PARAMETER,
      [Description( "Unprocessable Entity" )]
      UnprocessableEntity
    }

    /// <summary>
    /// Set by both constructors; the setter also allows later changes.
    /// </summary>
    public ErrorType ErrorID { get; set; }

    // --------------------------------------
    //
    // Constructors
    //
    public CloudResourceException( ErrorType errorID, string message )
      : base( message )
    {
      ErrorID = errorID;
    }

    public CloudResourceException( ErrorType errorID, string message, Exception innerException )
      : base( message, innerException )
    {
      ErrorID = errorID;
    }
  }

}
