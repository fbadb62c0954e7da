/*
 * Parses a module information string into ApplicationComponent objects keyed by component ID,
 * splitting it into records and fields with the separator constants of AttributeString. Each
 * record's third field holds a version, optionally followed by a hyphen and patch text, which is
 * split into Version, PatchVersion and ComponentPatchSet. The FNDBAS record also fills the two out
 * values, the foundation patch set and the application version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Weltador.Cloud.ObjectModel
{
   /// <summary>
   /// Represents an Application Component and stores the version information.
   /// </summary>
   public class ApplicationComponent
   {
      /// <summary>
      /// Unique Id of the component. essentially the Product Code.
      /// </summary>
      public string ID { get; set; }
      /// <summary>
      /// Version of the Component. 
      /// </summary>
      public string Version { get; set; }
      /// <summary>
      /// A function to get the major version part of a component version.
      /// </summary>
      public int MajorVersion
      {
         get
         {
            int retVal = 0;
            // Only the text before the first dot is parsed, so "7.2.1" gives 7; when that text is
            // not a number, as in "x.1", the result is 0.
            var versionSplit = Version.Split(new char[] { '.' });
            if (versionSplit.Count() > 0 && !int.TryParse(versionSplit[0], out retVal))
               return 0;
            return retVal;
         }
      }

      /// <summary>
      /// Component patch set.
      /// </summary>
      public ComponentPatchSet ComponentPatchSet { get; set; }

      /// <summary>
      /// Component patch version.
      /// </summary>
      public string PatchVersion { get; set; }

      /// <summary>
      /// Every non-empty record needs at least three fields, field 0 being the ID and field 2 the
      /// version; a repeated ID makes Dictionary.Add throw.
      /// </summary>
      public static Dictionary<string, ApplicationComponent> GetComponents(string moduleInfo, out ApplicationVersion applicationVersion, out ComponentPatchSet foundationPatchSet)
      {
         Dictionary<string, ApplicationComponent> ret = new Dictionary<string, ApplicationComponent>();
         // Unless an FNDBAS record maps it below, the application version stays at the first value
         // Enum.GetValues returns.
         applicationVersion = (ApplicationVersion)(Enum.GetValues(typeof(ApplicationVersion)).GetValue(0));
         foundationPatchSet = ComponentPatchSet.Unknown;

         foreach (string moduleString in moduleInfo.Split(new char[] { AttributeString.RecordSeperator }))
         {
            if (String.IsNullOrEmpty(moduleString))
               continue;

            string[] bits = moduleString.Split(new char[] { AttributeString.FieldSeperator });
            int seperatorPos = bits[2].IndexOf('-');
            string majorVersion = String.Empty;
            string patchVersion = String.Empty;
            ComponentPatchSet componentPatchSet = ComponentPatchSet.Unknown;
            ApplicationComponent component = new ApplicationComponent();
            if (seperatorPos < 0)
            {
               majorVersion = bits[2];
               componentPatchSet = ComponentPatchSet.None;
            }
            else
            {
               majorVersion = bits[2].Substring(0, seperatorPos);
               patchVersion = bits[2].Substring(seperatorPos + 1);
               // For "6.0.0-(CPS: Core 3)" this gives Version "6.0.0"; the regex takes the single
               // digit 3 and, if the enum defines CPS3, sets that patch set and clears
               // PatchVersion. Other text such as "SP2" stays as PatchVersion with patch set
               // Unknown.
               var regex = new Regex(@"^\(CPS:\s*Core\s*(?<cps>\d)\)$");
               var patchSetMatch = regex.Match(patchVersion);
               if (patchSetMatch.Success && Enum.TryParse("CPS" + patchSetMatch.Groups["cps"].Value, out componentPatchSet))
                  patchVersion = String.Empty;
            }
            component = new ApplicationComponent()
            {
               ID = bits[0],
               Version = majorVersion,
               ComponentPatchSet = componentPatchSet,
               PatchVersion = patchVersion
            };

            if (component.ID == "FNDBAS")
            {
               foundationPatchSet = component.ComponentPatchSet;
               // FNDBAS versions other than these three leave the application version unchanged.
               switch (majorVersion)
               {
                  case "4.1.0":
                     applicationVersion = ApplicationVersion.APPS75;
                     break;
                  case "5.0.0":
                     applicationVersion = ApplicationVersion.APPS8;
                     break;
                  case "6.0.0":
                     applicationVersion = ApplicationVersion.APPS9;
                     break;
               }
            }
            ret.Add(component.ID, component);
         }
         return ret;
      }
   }

}
