namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;

    [AttributeUsage(AttributeTargets.Class)]
    public class ViewAttribute : Attribute
    {
        private readonly string mViewName;

        public string ViewName
        {
            get
            {
                return mViewName;
            }
        }

        public ViewAttribute(string viewName)
        {
            mViewName = viewName;
        }
    }
}
