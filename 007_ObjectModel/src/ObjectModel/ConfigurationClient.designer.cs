namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;
    
    [AttributeUsage(AttributeTargets.Property)]
    public class ResourceConfigurationAttribute : System.Attribute
    {
    }

}
