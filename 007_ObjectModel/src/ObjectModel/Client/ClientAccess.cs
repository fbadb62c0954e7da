using System;
using System.ComponentModel;

namespace Weltador.Cloud.ObjectModel.Exceptions
{
  /// <summary>
  /// The exception should never be thrown outside the context of Weltador.Cloud and/or Weltador.Integration.
  /// </summary>
  public class CloudAuthorizationException : Exception
  {
    public enum ErrorType
    {
      ERROR_UNKNOWN,
      ERROR_INVALID_AUTHORIZATION_HEADER,
      ERROR_SYSTEM_DOES_NOT_EXIST,
      ERROR_SYSTEM_BLOCKED,
      ERROR_SESSION_TIMEOUT,
      ERROR_SECURITY_EXCEPTION,
      ERROR_UPLINK_AUTHENTICATION,
      APP_DEVICE_REGISTRATION_REQUEST_SENT,
      APP_DEVICE_PENDING_APPROVAL,
      ERROR_APP_DEVICE_REJECTED,
      ERROR_USER_BLOCKED,
      ERROR_USER_BLOCKED_TIMEOUT,
      ERROR_CODE_REQUIRED,
      ERROR_INVALID_CODE,
      ERROR_RENEW_SECRET,
      ERROR_TFA_REQUIRED,
      ERROR_UNSUPPORTED_WELTADOR_APPLICATIONS_VERSION,
      ERROR_WELTADOR_APPLICATIONS_SERVER_NOT_REACHABLE,
      ERROR_CERTIFICATE_NOT_SET,
    }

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
      [Description( "Unknown Error" )]
      ERROR_UNKNOWN,
      [Description( "Propagated System Exception" )]
      ERROR_PROGATED_SYSTEM_EXCEPTION,
      [Description( "Propagated Application Exception" )]
      ERROR_PROPAGATED_APPLICATION_EXCEPTION,
      [Description( "Resource Exception" )]
      ERROR_RESOURCE_EXCEPTION
    }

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
