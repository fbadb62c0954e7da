namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;
    
    public class SystemLogView
    {
        public int LogID
        {
            get;
            set;
        }

        public string Category
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public System.DateTime LogDate
        {
            get;
            set;
        }

        public string Source
        {
            get;
            set;
        }

        public string SystemID
        {
            get;
            set;
        }

        public string WeltadorCustomerID
        {
            get;
            set;
        }

        public SystemLogView()
            : base()
        {
        }
    }
}
