using System;

namespace Weltador.Cloud.ObjectModel.Exceptions
{
  /// <summary>
  /// When activating, publishing, distributing on the app configurations
  /// some exception can be thrown. Here we wrap the different exceptions
  /// </summary>
  public class CloudAppException : Exception
  {
    public enum ErrorType
    {
      ERROR_UNKNOWN,
      ERROR_APP_NOT_FOUND,
      ERROR_APP_RESOURCE_NOT_FOUND,
      ERROR_APP_VERSION,
      ERROR_APP_CONFIG_NOT_FOUND
    }
    public ErrorType ErrorID { get; set; }

    // --------------------------------------
    //
    // Constructors
    //

    public CloudAppException( ErrorType errorID, string message )
      : base( message )
    {
      ErrorID = errorID;
    }

    public CloudAppException( ErrorType errorID, string message, Exception innerException )
      : base( message, innerException )
    {
      ErrorID = errorID;
    }
  }
}
