namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;
    using System.Linq;
    using System.Reflection;
    using Weltador.Cloud.ObjectModel;
    
    
    public static class PushClientFactory
    {
        /// <summary>
        /// This method create an instance of the PushClient, if the client implements the IPushClient using the PushClientAttribute
        /// </summary>
        public static IPushClient Create(Assembly a, AppConfigurationBase appConfigBase)
        {
            IPushClient pc = null;
            if (a != null)
            {
                Type[] types = a.GetExportedTypes();
                foreach (Type t in types)
                {
                    object[] att = t.GetCustomAttributes(typeof(PushClientAttribute), false);
                    if (att.Any())
                    {
                        pc = Activator.CreateInstance(t) as IPushClient;
                        if (pc != null)
                        {
                            pc.Configure(appConfigBase);
                            break;
                        }
                    }
                }
            }
            return pc;
        }
    }
}
