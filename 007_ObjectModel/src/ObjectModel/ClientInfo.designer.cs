namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;
    
    public class ClientInfo
    {
        public const string Android  = "Android";
        public const string iOS      = "iOS";
        public const string Windows  = "Windows";
        public const string WinPhone = "WinCE";

        /// <summary>
        /// Return the AppName sent by the Touch client when making a request
        /// </summary>
        public string AppName
        {
            get;
            set;
        }

        /// <summary>
        /// Return the AppVersion sent by the Touch client when making a request
        /// </summary>
        public string AppVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Return the Client ApplicationId sent by the Touch client when making a request
        /// </summary>
        public string ApplicationId
        {
            get;
            set;
        }

        /// <summary>
        /// Return the OS sent by the Touch client when making a request
        /// </summary>
        public string OS
        {
            get;
            set;
        }

        /// <summary>
        /// Return the Operating System sent by the Touch client when making a request
        /// </summary>
        public string OSversion
        {
            get;
            set;
        }

        /// <summary>
        /// Return the Locale sent by the Touch client when making a request.
        /// The format is &lang_land&. Language is lower case and Land is upper
        /// (example: en_US)
        /// </summary>
        public string Locale
        {
            get;
            set;
        }

        /// <summary>
        /// Return the ClientAppVendor sent by the Touch client when making a request
        /// </summary>
        public string ClientAppVendor
        {
            get;
            set;
        }

        /// <summary>
        /// Return the Protocol Version Used by the Touch client when making a request
        /// </summary>
        public string ProtocolVersion
        {
            get;
            set;
        }
    }
}
