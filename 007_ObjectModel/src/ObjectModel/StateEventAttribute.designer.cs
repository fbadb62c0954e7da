namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class StateEventAttribute : Attribute
    {
        private readonly string mStateEventMethod;

        public string HandlerName
        {
            get;
            set;
        }

        public string StateEventMethod
        {
            get
            {
                return mStateEventMethod;
            }
        }

        public string PackageName
        {
            get;
            set;
        }

        public StateEventAttribute(string stateEventMethod)
        {
            mStateEventMethod = stateEventMethod;
        }
    }
}
