namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;

    [AttributeUsage(AttributeTargets.Class)]
    [Obsolete("This attribute no longer has any effect on runtime behavior")]
    public class PackageAttribute : Attribute
    {
        protected readonly string mPackageName;

        public string PackageName
        {
            get
            {
                return mPackageName;
            }
        }

        public PackageAttribute(string packageName)
        {
            mPackageName = packageName;
        }
    }
}
