namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;
    using Weltador.Fnd.Data;
    
    public class CloudStatusResource : Resource
    {
        public const string StatusApplicationError = "ApplicationError";
        public const string StatusSystemError = "SystemError";
        public const string StatusOK = "OK";

        [Field]
        public string Status
        {
            get;
            set;
        }

        [Field]
        public string Source
        {
            get;
            set;
        }

        [Field]
        public string Message
        {
            get;
            set;
        }

        [Field]
        public string InvocationUser
        {
            get;
            set;
        }

        [Field]
        public DateTime InvocationTime
        {
            get;
            set;
        }

        public CloudStatusResource()
            : base()
        {
        }

        public CloudStatusResource(Resource source, string status, string message)
            : base()
        {
            Source = source.GetType().Name;
            Message = message;
            InvocationUser = source.Username;
            InvocationTime = DateTime.Now;
            Status = status;
        }
    }
}
