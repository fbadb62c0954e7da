namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;
    using System.Text;
    using System.Linq;

    internal static class GrantScriptGenerator
    {
        private static void AddViews(StringBuilder sb, App app, Boolean mandatory, ApplicationVersion applicationVersion)
        {
            foreach (SecurityObjectAttribute soa in app.SecurityObjectAttributes.OrderBy(soa => soa.Name))
            {
                if (soa.ObjectType == SecurityObjectType.View && soa.Mandatory == mandatory && soa.ApplicationVersions.Contains(applicationVersion))
                {
                    if (!string.IsNullOrEmpty(soa.GrantInfo))
                    {
                        sb.Append("   -- Grant Info: " + soa.GrantInfo);
                        sb.Append(Environment.NewLine);
                    }
                    sb.Append(String.Format("   Security_SYS.Grant_View('{0}', role_);", soa.Name.ToUpperInvariant()));
                    sb.Append(Environment.NewLine);
                }
            }
        }

        private static void AddPOViews(StringBuilder sb, App app, Boolean mandatory)
        {
            foreach (SecurityObjectAttribute soa in app.SecurityObjectAttributes)
            {
                if (soa.ObjectType == SecurityObjectType.View && soa.Mandatory == mandatory)
                {
                    if (!string.IsNullOrEmpty(soa.GrantInfo))
                    {
                        sb.Append("   -- Grant Info: " + soa.GrantInfo);
                        sb.Append(Environment.NewLine);
                    }
                    sb.Append(String.Format("   Security_SYS.New_Pres_Object_Sec(pres_object_, '{0}', 'VIEW', '4', 'Manual');", soa.Name.ToUpperInvariant()));
                    sb.Append(Environment.NewLine);
                }
            }
        }

        private static void AddPOVMethods(StringBuilder sb, App app, Boolean mandatory)
        {
            foreach (SecurityObjectAttribute soa in app.SecurityObjectAttributes)
            {
                if (soa.ObjectType == SecurityObjectType.Method && soa.Mandatory == mandatory)
                {
                    if (!string.IsNullOrEmpty(soa.GrantInfo))
                    {
                        sb.Append("   -- Grant Info: " + soa.GrantInfo);
                        sb.Append(Environment.NewLine);
                    }
                    sb.Append(String.Format("   Security_SYS.New_Pres_Object_Sec(pres_object_, '{0}', 'METHOD', '2', 'Manual');", soa.Name));
                    sb.Append(Environment.NewLine);
                }
            }
        }

        private static void AddMethods(StringBuilder sb, App app, Boolean mandatory, ApplicationVersion applicationVersion)
        {
            foreach (SecurityObjectAttribute soa in app.SecurityObjectAttributes.OrderBy(soa => soa.Name))
            {
                if (soa.ObjectType == SecurityObjectType.Method && soa.Mandatory == mandatory && soa.ApplicationVersions.Contains(applicationVersion))
                {
                    if (!string.IsNullOrEmpty(soa.GrantInfo))
                    {
                        sb.Append("   -- Grant Info: " + soa.GrantInfo);
                        sb.Append(Environment.NewLine);
                    }
                    sb.Append(String.Format("   Security_SYS.Grant_Method('{0}', role_);", soa.Name));
                    sb.Append(Environment.NewLine);
                }
            }
        }

        private static void AddActivities(StringBuilder sb, App app, Boolean mandatory, ApplicationVersion applicationVersion)
        {
            foreach (SecurityObjectAttribute soa in app.SecurityObjectAttributes.OrderBy(soa => soa.Name))
            {
                if (soa.ObjectType == SecurityObjectType.Activity && soa.Mandatory == mandatory && soa.ApplicationVersions.Contains(applicationVersion))
                {
                    if (!string.IsNullOrEmpty(soa.GrantInfo))
                    {
                        sb.Append("   -- Grant Info: " + soa.GrantInfo);
                        sb.Append(Environment.NewLine);
                    }
                    sb.Append(String.Format("   Security_SYS.Grant_Activity('{0}', role_);", soa.Name));
                    sb.Append(Environment.NewLine);
                }
            }
        }

        public static string GeneratePresObjectScript(App app)
        {
            string retVal = Properties.Resources.PresentationObject;
            StringBuilder mandatoryPos = new StringBuilder();
            AddPOViews(mandatoryPos, app, false);
            String views = mandatoryPos.ToString();

            StringBuilder mandatoryPos1 = new StringBuilder();
            AddPOVMethods(mandatoryPos1, app,  false);
            String methods = mandatoryPos1.ToString();

            return string.Format(retVal, views, methods);
        }

        public static string GenerateRoleScript(App app, ApplicationVersion applicationVersion)
        {
            string retVal = Properties.Resources.RoleScript;

            string roleName = String.Format("TOUCHAPP_{0}", app.Name.Replace(' ', '_')).ToUpper();
            string roleComment = String.Format("Role grant for the TouchApp: {0}. Generated from Cloud Resource Version: {1}.", app.Name, app.Version, applicationVersion.ToString());

            StringBuilder mandatoryViews = new StringBuilder();
            mandatoryViews.Append("   --- Mandatory Views ---");
            mandatoryViews.Append(Environment.NewLine);
            AddViews(mandatoryViews, app, true, applicationVersion);
            mandatoryViews.Append(Environment.NewLine);
            mandatoryViews.Append("   --- Optional Views ---");
            mandatoryViews.Append(Environment.NewLine);
            AddViews(mandatoryViews, app, false, applicationVersion);
            mandatoryViews.Append(Environment.NewLine);

            String views = mandatoryViews.ToString();

            StringBuilder mandatoryMethods = new StringBuilder();
            mandatoryMethods.Append("   --- Mandatory Methods ---");
            mandatoryMethods.Append(Environment.NewLine);
            AddMethods(mandatoryMethods, app, true, applicationVersion);
            mandatoryMethods.Append(Environment.NewLine);
            mandatoryMethods.Append("   --- Optional Methods ---");
            mandatoryMethods.Append(Environment.NewLine);
            AddMethods(mandatoryMethods, app, false, applicationVersion);
            mandatoryMethods.Append(Environment.NewLine);

            String methods = mandatoryMethods.ToString();

            StringBuilder mandatoryActivities = new StringBuilder();
            mandatoryActivities.Append("   --- Mandatory Activities ---");
            mandatoryActivities.Append(Environment.NewLine);
            AddActivities(mandatoryActivities, app, true, applicationVersion);
            mandatoryActivities.Append(Environment.NewLine);
            mandatoryActivities.Append("   --- Optional Activities ---");
            mandatoryActivities.Append(Environment.NewLine);
            AddActivities(mandatoryActivities, app, false, applicationVersion);
            mandatoryActivities.Append(Environment.NewLine);

            String activities = mandatoryActivities.ToString();

            return string.Format(retVal, roleName, applicationVersion.ToString(), roleComment, views + methods + activities);
        }
    }
}
