using System;

namespace Weltador.Cloud.ObjectModel.Exceptions
{
  /// <summary>
  /// When activating, publishing, distributing on the app configurations
  /// some exception can be thrown. Here we wrap the different exceptions
  /// </summary>
  public class CloudAppException : Exception
  {
    /// <summary>
    /// One member per meaning; the name travels in the X-WELTADORCloud-AppError header and is parsed back by name.
    /// </summary>
    public enum ErrorType
    {
      /// <summary>The header named no known member.</summary>
      Unknown,
      /// <summary>No app matches the client's app name.</summary>
      AppNotFound,
      /// <summary>The requested resource type is not found in the app.</summary>
      InternalServer,
      /// <summary>The client or its protocol version is older than the app requires.</summary>
      ClientToOld,
      /// <summary>The app has no configuration for the system.</summary>
      SystemIdNotFound,
      /// <summary>The app secret is missing or wrong.</summary>
      APPLICATION_ERROR,
      /// <summary>A parameter the call needs is missing.</summary>
      InvalidParameter,
      /// <summary>The resource lacks the app or meta information the call needs.</summary>
      NullResource,
      /// <summary>Neither a customer server nor a custom resource is there to run the call.</summary>
      EXCEPTION,
      /// <summary>The app assembly carries no app name information.</summary>
      METHOD_FAILED
    }
    /// <summary>
    /// Both constructors set this, and the public setter lets it be changed afterwards.
    /// </summary>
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

    /// <summary>
    /// Keeps the caught exception as InnerException, so the first cause stays readable after
    /// wrapping.
    /// </summary>
    public CloudAppException( ErrorType errorID, string message, Exception innerException )
      : base( message, innerException )
    {
      ErrorID = errorID;
    }
  }
}
