// Stand-in for the Weltador.Fnd ERP access provider: the exceptions the access provider raises.
using System;

namespace Weltador.Fnd
{
    /// <summary>
    /// An error of the access provider or of the application server that is not the application's own.
    /// </summary>
    public class FndSystemException : Exception
    {
        public FndSystemException(string message) : base(message) { }

        public FndSystemException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The application server could not be reached.
    /// </summary>
    public class FndConnectionFailedException : FndSystemException
    {
        public FndConnectionFailedException(string message) : base(message) { }

        public FndConnectionFailedException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The application server refused the user: a failed login or a missing privilege.
    /// </summary>
    public class FndSecurityException : Exception
    {
        public FndSecurityException(string message) : base(message) { }

        public FndSecurityException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// An error raised by the application code on the server.
    /// </summary>
    public class FndApplicationException : Exception
    {
        public FndApplicationException(string message) : base(message) { }

        public FndApplicationException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Log levels of the access provider's debug settings.
    /// </summary>
    public enum LogLevel
    {
        Off
    }
}
