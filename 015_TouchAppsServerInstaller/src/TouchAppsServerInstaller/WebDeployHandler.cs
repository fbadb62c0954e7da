/*
 * Reads, edits, saves and runs a Web Deploy package found in a WebDeployPackage folder under the
 * current directory. ReadConfiguration must run first, because it fills the static fields that the
 * static properties, Deploy and SaveConfiguration depend on: the first *SetParameters.xml file,
 * its parsed WebDeployParameters and the first .cmd script. The parameters file is parsed line by
 * line into typed properties, and entries it does not recognize are kept aside. It is written back
 * in the same one-entry-per-line layout so that a later read can parse it again. Deploy runs the
 * package script with skip rules, and SaveConfiguration makes a one-time backup before overwriting
 * the file.
 */
using Microsoft.Web.Administration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Serialization;

namespace TouchAppsServerInstaller
{
   public static class WebDeployPackageHandler
   {
      /// <summary>
      /// One setParameter entry of the parameters file, kept as a name/value pair.
      /// </summary>
      [Serializable]
      public class SetParameter
      {
         public String Name { get; set; }
         public String Value { get; set; }

         /// <summary>
         /// Takes the first element's attributes by position, the first as Name and the second as
         /// Value, so attribute order matters and names are not checked. An element with fewer than
         /// two attributes throws, and input with no element at all yields null.
         /// </summary>
         public static SetParameter Deserialize(String value)
         {
            SetParameter parameter = new SetParameter();

            XmlTextReader xr = new XmlTextReader(new StringReader(value));
            while (xr.Read())
            {
               XmlNodeType nType = xr.NodeType;
               if (nType == XmlNodeType.Element)
               {
                  parameter.Name = xr.GetAttribute(0);
                  parameter.Value = xr.GetAttribute(1);
                  return parameter;
               }
            }

            return null;
         }

         public String Serialize()
         {
            return SerializeParameter(Name, Value);
         }

         public static String SerializeParameter(String name, String value)
         {
            using (StringWriter textWriter = new StringWriter())
            {
               using (XmlTextWriter xmlWriter = new XmlTextWriter(textWriter))
               {
                  xmlWriter.WriteStartElement("setParameter");
                  xmlWriter.WriteAttributeString("name", name);
                  xmlWriter.WriteAttributeString("value", value);
                  xmlWriter.WriteEndElement();
               }
               return textWriter.ToString();
            }
         }
      }

      [Serializable]
      public class WebDeployParameters
      {
         /// <summary>
         /// Entries whose names DeSerialize does not recognize, kept in file order so that
         /// Serialize can write them back after the known ones.
         /// </summary>
         private List<SetParameter> parameters;

         private const string APPLICATION_NAME = "IIS Web Application Name";
         private const string CLOUD_CONNECTION_STRING_NAME = "CloudConnectionString-Web.config Connection String";
         private const string CLOUD_ADMIN_ENTITIES_NAME = "cloudadminEntities-Web.config Connection String";
         private const string INITIAL_CATALOG = "Initial Catalog=";
         private const string INTEGRATED_SECURITY = "Integrated Security=";
         private const string DATA_SOURCE = "Data Source=";
         private const string USER_ID = "User ID=";
         private const string PASSWORD = "Password=";
         private const string BASE_URL = "BaseUrl";
         private const string LOOPBACK_URL = "LoopbackUrl";
         private const string EXTERNAL_URL = "ExternalUrl";
         private const string HTTPS_ENDPOINT = "HttpsEndpoint";
         private const string HTTP_ENDPOINT = "HttpEndpoint";
         private const string APPLICATION_INFO = "ApplicationInfo";

         /// <summary>
         /// The endpoint entries hold raw configuration markup as attribute values; the XML writer
         /// entity-escapes it when saving.
         /// </summary>
         private const string HTTPS_BINDING = "WebHttpBinding_IDownlinkInterface_Transport";
         private const string HTTP_BINDING = "WebHttpBinding_IDownlinkInterface";
         private const string HTTP_ENDPOINT_ELEMENT = "\r\n        " +
            "<endpoint address=\"\" binding=\"webHttpBinding\" bindingConfiguration=\"WebHttpBinding_IDownlinkInterface\" name=\"WELTADORCloudDownlink1\" contract=\"Weltador.Cloud.Downlink.Interface.ICloudService\"/>";
         private const string SERVICE_ELEMENT = "<service" + " " +
            "name=\"Weltador.TouchApps.OnPremise.ServerRole.Downlink\"" + " " +
            "behaviorConfiguration=\"downlinkBehaviour\">";


         public String ApplicationName { get; set; }
         public String WebSiteURL { get; set; }
         public String LoopbackURL { get; set; }
         public String ExternalURL { get; set; }
         //TAS-CloudAdmin connection string
         public String DatabaseName { get; set; }
         public String ServerInstance { get; set; }
         /// <summary>
         /// When true, Serialize writes the connection string without UserID and Password.
         /// </summary>
         public bool IntegratedSecurity { get; set; }
         public String UserID { get; set; }
         public String Password { get; set; }

         /// <summary>
         /// HttpsEndpoint chooses which binding configuration name is written, and HttpEndpoint
         /// chooses between the endpoint element and the service element. DeSerialize never sets
         /// either flag, so both stay false after a load.
         /// </summary>
         public bool HttpsEndpoint { get; set; }
         public bool HttpEndpoint { get; set; }

         //ApplicationInfo
         public String ApplicationInfo { get; set; }

         public WebDeployParameters()
         {
            parameters = new List<SetParameter>();
            HttpsEndpoint = false;
            HttpEndpoint = false;
         }

         /// <summary>
         /// Writes one entry per line: header, opening tag, the entries, and then the closing tag
         /// with no newline. DeSerialize depends on this layout when the header resource is a
         /// single line, since it skips the first two lines and the last.
         /// </summary>
         internal void Serialize(String path)
         {
            StreamWriter writer = new StreamWriter(path);

            writer.WriteLine(Properties.Resources.XML_HEADER);
            writer.WriteLine("<parameters>");
            // Lines built with String.Format are escaped by hand with SecurityElement.Escape,
            // whereas the SerializeParameter lines are escaped by the XML writer.
            writer.WriteLine(String.Format("<setParameter name=\"{0}\" value=\"{1}\" />", APPLICATION_NAME, SecurityElement.Escape(ApplicationName)));

            // The integrated form carries no credentials, so after a reload UserID and Password
            // come back null.
            if (IntegratedSecurity)
            {
               // &quot; turns into a real quote once the file is parsed as XML. Each key ends in
               // ';' because DeSerialize reads every value up to the next semicolon.
               writer.WriteLine(String.Format("<setParameter name=\"{0}\" value=\"metadata=res://*/CloudAdmin.csdl|res://*/CloudAdmin.ssdl|res://*/CloudAdmin.msl;provider=System.Data.SqlClient;provider connection string=&quot;Data Source={1};Integrated Security=True;Initial Catalog={2};&quot;\" />",
                  CLOUD_ADMIN_ENTITIES_NAME, SecurityElement.Escape(ServerInstance), SecurityElement.Escape(DatabaseName)));
            }
            else
            {
               writer.WriteLine(String.Format("<setParameter name=\"{0}\" value=\"metadata=res://*/CloudAdmin.csdl|res://*/CloudAdmin.ssdl|res://*/CloudAdmin.msl;provider=System.Data.SqlClient;provider connection string=&quot;Data Source={1};Initial Catalog={2};User ID={3};Password={4};&quot;\" />",
                  CLOUD_ADMIN_ENTITIES_NAME, SecurityElement.Escape(ServerInstance), SecurityElement.Escape(DatabaseName), SecurityElement.Escape(UserID), SecurityElement.Escape(Password)));
            }

            writer.WriteLine(SetParameter.SerializeParameter(BASE_URL, WebSiteURL));
            writer.WriteLine(SetParameter.SerializeParameter(LOOPBACK_URL, LoopbackURL));
            writer.WriteLine(SetParameter.SerializeParameter(EXTERNAL_URL, ExternalURL));
            // Both endpoint entries are derived from the flags rather than loaded, so their text
            // in the file is replaced on every save.
            writer.WriteLine(SetParameter.SerializeParameter(HTTPS_ENDPOINT, HttpsEndpoint ? HTTPS_BINDING : HTTP_BINDING));
            writer.WriteLine(SetParameter.SerializeParameter(HTTP_ENDPOINT, HttpEndpoint ? HTTP_ENDPOINT_ELEMENT : SERVICE_ELEMENT));
            writer.WriteLine(SetParameter.SerializeParameter(APPLICATION_INFO, ApplicationInfo));

            foreach (SetParameter param in parameters)
            {
               writer.WriteLine(param.Serialize());
            }
            writer.Write(("</parameters>"));
            writer.Close();
         }

         /// <summary>
         /// Returns -1 when no semicolon remains; the Substring length then goes negative and
         /// throws, so every key parsed with it needs a trailing ';'.
         /// </summary>
         private static int NextSemiPos(String value, int startIndex)
         {
            return value.IndexOf(';', startIndex);
         }

         /// <summary>
         /// Returns a new instance, or logs and returns null if anything throws, including a line
         /// with no element or too few attributes.
         /// </summary>
         public static WebDeployParameters DeSerialize(String path)
         {
            WebDeployParameters parameters = new WebDeployParameters();

            try
            {
               StreamReader reader = new StreamReader(path);
               String fulltext = reader.ReadToEnd();
               reader.Close();

               // Splitting on '\n' leaves a trailing '\r' in CRLF lines; the XML reader reaches
               // the element before that whitespace.
               String[] all = fulltext.Split('\n');

               //Skipping XML HEADER AND PARAMETERS
               for (int indx = 2; indx < all.Length - 1; indx++)
               {
                  // The loop bound also excludes the last line, which is expected to be the
                  // closing tag that Serialize writes without a newline.
                  SetParameter param = SetParameter.Deserialize(all[indx]);

                  if (param.Name == APPLICATION_NAME)
                  {
                     parameters.ApplicationName = param.Value;
                  }
                  else if (param.Name == CLOUD_CONNECTION_STRING_NAME)
                  {
                     // This entry is only read: Serialize writes the server and database back
                     // inside the cloudadminEntities entry instead.
                     String connectionString = param.Value;

                     int semiPos = connectionString.IndexOf(';');
                     // 12 is the length of "Data Source=". For "Data Source=SQL01;Initial
                     // Catalog=TAS", semiPos is 17, so Substring(12, 5) gives "SQL01".
                     parameters.ServerInstance = connectionString.Substring(12, semiPos - 12); // Data Source=

                     int initialCatalogPos = connectionString.IndexOf(INITIAL_CATALOG);
                     // DatabaseName takes everything after Initial Catalog= up to the end of the
                     // string.
                     parameters.DatabaseName = connectionString.Substring(initialCatalogPos + INITIAL_CATALOG.Length);
                  }
                  else if (param.Name == CLOUD_ADMIN_ENTITIES_NAME)
                  {
                     String crmEntityConnectionString = param.Value;

                     int integratedSecPos = crmEntityConnectionString.IndexOf(INTEGRATED_SECURITY);
                     // The key's presence alone sets the flag, whatever value follows it.
                     parameters.IntegratedSecurity = (integratedSecPos > 0);

                     int dataSourcePos = crmEntityConnectionString.IndexOf(DATA_SOURCE) + DATA_SOURCE.Length;
                     // For a value with provider connection string="Data Source=SQL01;Integrated
                     // Security=True;Initial Catalog=TAS;", this gives "SQL01", and the next step
                     // gives "TAS".
                     parameters.ServerInstance = crmEntityConnectionString.Substring(dataSourcePos, NextSemiPos(crmEntityConnectionString, dataSourcePos) - dataSourcePos);

                     int initialCatalogPos = crmEntityConnectionString.IndexOf(INITIAL_CATALOG) + INITIAL_CATALOG.Length;
                     parameters.DatabaseName = crmEntityConnectionString.Substring(initialCatalogPos, NextSemiPos(crmEntityConnectionString, initialCatalogPos) - initialCatalogPos);

                     int userIdPos = crmEntityConnectionString.IndexOf(USER_ID) + USER_ID.Length;
                     // An absent key makes IndexOf return -1, so the position is -1 + 8 = 7. That
                     // fails the > 8 test and leaves UserID null.
                     parameters.UserID = userIdPos > USER_ID.Length ? crmEntityConnectionString.Substring(userIdPos, NextSemiPos(crmEntityConnectionString, userIdPos) - userIdPos) : null;

                     int passwordPos = crmEntityConnectionString.IndexOf(PASSWORD) + PASSWORD.Length;
                     // As above: an absent key gives -1 + 9 = 8, which is not greater than 9, so
                     // Password stays null.
                     parameters.Password = passwordPos > PASSWORD.Length ? crmEntityConnectionString.Substring(passwordPos, NextSemiPos(crmEntityConnectionString, passwordPos) - passwordPos) : null;
                  }
                  else if (param.Name == BASE_URL)
                  {
                     parameters.WebSiteURL = param.Value;
                  }
                  else if (param.Name == EXTERNAL_URL)
                  {
                     parameters.ExternalURL = param.Value;
                  }
                  else if (param.Name == LOOPBACK_URL)
                  {
                     parameters.LoopbackURL = param.Value;
                  }
                  else if (param.Name == HTTPS_ENDPOINT || param.Name == HTTP_ENDPOINT)
                  {
                     // Do nothing we are generating the values and not using the ones in file. 
                  }
                  else if (param.Name == APPLICATION_INFO)
                  {
                     parameters.ApplicationInfo = param.Value;
                  }
                  else
                  {
                     // Unrecognized names are kept so that Serialize can write them back
                     // unchanged.
                     parameters.parameters.Add(param);
                  }
               }

               return parameters;
            }
            catch (Exception ex)
            {
               Trace.TraceError(ex.Message);
            }

            return null;
         }
      }

      private const string WEBDEPLOY_PACKAGE = "WebDeployPackage";
      private static String path;
      /// <summary>
      /// Set only by ReadConfiguration. Every static property accessor dereferences it, so they
      /// throw until a read has succeeded.
      /// </summary>
      private static WebDeployParameters Parameters;
      /// <summary>
      /// The parameters file chosen by ReadConfiguration, which SaveConfiguration overwrites.
      /// </summary>
      private static string setParametersFilename;

      /// <summary>
      /// These properties read and write the loaded Parameters instance, so their values are what
      /// SaveConfiguration persists.
      /// </summary>
      public static String ApplicationName { get { return Parameters.ApplicationName; } set { Parameters.ApplicationName = value; } }
      public static String ApplicationInfo { get { return Parameters.ApplicationInfo; } set { Parameters.ApplicationInfo = value; } }
      public static String WebSiteURL { get { return Parameters.WebSiteURL; } set { Parameters.WebSiteURL = value; } }
      public static String ExternalURL { get { return Parameters.ExternalURL; } set { Parameters.ExternalURL = value; } }
      public static String LoopbackURL { get { return Parameters.LoopbackURL; } set { Parameters.LoopbackURL = value; } }
      public static String DatabaseName { get { return Parameters.DatabaseName; } set { Parameters.DatabaseName = value; } }
      public static String ServerInstance { get { return Parameters.ServerInstance; } set { Parameters.ServerInstance = value; } }
      public static String UserID { get { return Parameters.UserID; } set { Parameters.UserID = value; } }
      public static String Password { get { return Parameters.Password; } set { Parameters.Password = value; } }
      public static bool IntegratedSecurity { get { return Parameters.IntegratedSecurity; } set { Parameters.IntegratedSecurity = value; } }
      public static bool HttpsEndpoint { get { return Parameters.HttpsEndpoint; } set { Parameters.HttpsEndpoint = value; } }
      public static bool HttpEndpoint { get { return Parameters.HttpEndpoint; } set { Parameters.HttpEndpoint = value; } }

      /// <summary>
      /// The first .cmd file found in the package folder; Deploy runs it.
      /// </summary>
      public static string CommandFileName { get; set; }

      /// <summary>
      /// A different non-empty name replaces ApplicationName in the loaded parameters. The change
      /// stays in memory until SaveConfiguration writes it.
      /// </summary>
      public static CommandScriptResult Deploy(bool deploy, string applicationName = null)
      {
         CommandScriptHandler commandHandeler = new CommandScriptHandler();
         if (!String.IsNullOrEmpty(applicationName) && applicationName != ApplicationName)
         {
            ApplicationName = applicationName;
         }

         bool useShell = true;
         // A missing or unparsable UseShellExecueForWebDeploy setting keeps the default of true.
         if (Boolean.TryParse(ConfigurationManager.AppSettings["UseShellExecueForWebDeploy"], out bool parsedUseShell))
         {
            useShell = parsedUseShell;
         }

         // These skip rules keep the sync from deleting .log files, the Apps folder and the
         // Downloads contents on the target. absolutePath is a regular expression, so each doubled
         // backslash in the resulting string matches one literal backslash.
         string[] arguments = new string[] { "\"-skip:skipAction=Delete,objectName=filePath,absolutePath=\\\\*.log\"",
            "\"-skip:skipAction=Delete,objectName=filePath,absolutePath=\\\\Apps\\\\\"",
            "\"-skip:skipAction=Delete,objectName=filePath,absolutePath=\\\\Downloads\\\\.*\"",
            "\"-skip:skipAction=Delete,objectName=filePath,absolutePath=\\\\Downloads\\\\.*\\\\*\"" };

         // /y carries out the deployment and /t runs only a trial, chosen by the deploy flag.
         return commandHandeler.ExecuteScript(CommandFileName, useShell, (deploy ? "/y" : "/t"), arguments[0], arguments[1], arguments[2], arguments[3]);
      }

      /// <summary>
      /// Searches under the current directory, not basePath, which appears only in the error text.
      /// Each search takes the first file enumerated and stops.
      /// </summary>
      public static bool ReadConfiguration(string basePath, out String error)
      {
         path = Path.Combine(Environment.CurrentDirectory, WEBDEPLOY_PACKAGE);

         if (!Directory.Exists(path))
         {
            error = String.Format("Could not find WebDeployPackage in directory: '{0}'.", basePath);
            return false;
         }

         foreach (String file in Directory.EnumerateFiles(path, "*SetParameters.xml"))
         {
            setParametersFilename = file;
            Parameters = WebDeployParameters.DeSerialize(file);
            break;
         }

         if (setParametersFilename == null)
         {
            error = "Coudldn't find a SetParameters.xml file";
            return false;
         }

         // DeSerialize returns null on a parse failure, so this case is reported apart from a
         // missing file.
         if (Parameters == null)
         {
            error = String.Format("Could not read parameters file: '{0}'.", setParametersFilename);
            return false;
         }

         foreach (String file in Directory.EnumerateFiles(path, "*.cmd"))
         {
            CommandFileName = file;
            break;
         }

         if (CommandFileName == null)
         {
            error = "Coudldn't find a MSDeploy Comamnd file";
            return false;
         }

         error = null;
         return true;
      }

      /// <summary>
      /// Requires a successful ReadConfiguration, since it uses the chosen file name and the loaded
      /// parameters.
      /// </summary>
      public static void SaveConfiguration()
      {
         // The .org copy is made only when none exists, so it keeps the file as it was before the
         // first save; later saves overwrite only the original file.
         var orgFile = setParametersFilename + ".org";
         if (!File.Exists(orgFile))
         {
            File.Copy(setParametersFilename, orgFile, true);
         }

         Parameters.Serialize(setParametersFilename);
      }

   }
}
