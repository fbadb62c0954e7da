/*
 * Reads manifest values of an assembly through CustomAttributeData, which inspects attribute
 * metadata without constructing the attributes and so suits assemblies loaded reflection-only. The
 * constructor scans the attribute list once and keeps the description and file version, each taken
 * from the first constructor argument. The name, version and culture come from the assembly's
 * AssemblyName on each access. GetCustomAttributeValue looks up any other attribute by full type
 * name and returns one of its named arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Weltador.Cloud.AssemblyUtils
{
    public class AssemblyInformationReader
    {
        private Assembly assembly;        
        private String description;
        private String fileVersion;

        public String Title
        {
            get
            {                
                return assembly.GetName().Name;
            }
        }

       

        public String Description
        {
            get
            {                
               return description;
            }
        }

        public String AssemblyVersion
        {
            get
            {                
                return assembly.GetName().Version == null? null : assembly.GetName().Version.ToString();
            }
        }

        public String FileVersion
        {
            get
            {                
               return fileVersion ;
            }
        } 
            
        public String Culture
        {
            get
            {
                return assembly.GetName().CultureInfo == null ? null : assembly.GetName().CultureInfo.Name;
                
            }
        }

        public AssemblyInformationReader(Assembly assembly)
        {
            this.assembly = assembly;
            // If an attribute type occurs more than once, the last occurrence overwrites the
            // earlier value. When none occurs, the field stays null.
            IList<CustomAttributeData> attributes = assembly.GetCustomAttributesData();

            foreach (CustomAttributeData attribute in attributes)
            {
                //every value we need is provided by each custom attribute constructor
                if ("System.Reflection.AssemblyDescriptionAttribute".Equals(attribute.Constructor.DeclaringType.FullName))
                {
                    this.description = (String)attribute.ConstructorArguments[0].Value;                                        
                }
                else if ("System.Reflection.AssemblyFileVersionAttribute".Equals(attribute.Constructor.DeclaringType.FullName))
                {
                    this.fileVersion = (String)attribute.ConstructorArguments[0].Value;
                }
            }           
        }

        /// <summary>
        /// Extracts a value from a given attribute
        /// </summary>
        /// <param name="attributeType">Full name of the Attribute type</param>
        /// <param name="parameterName">Name of the required value</param>
        /// <returns>Attribute value</returns>
        public Object GetCustomAttributeValue(String attributeType, String parameterName)
        {

            // Only the first attribute whose type name matches is examined. If that one lacks the
            // parameter, null comes back even when a later one has it.
            IList<CustomAttributeData> attributes = assembly.GetCustomAttributesData();

            //loop through all attributes to find the required one
            foreach (CustomAttributeData attribute in attributes)
            {
                if (attributeType.Equals(attribute.Constructor.DeclaringType.FullName))
                {
                    return GetCustomAttributeValue(attribute, parameterName);                   
                }
            }

            return null;
        }


        /// <summary>
        /// Searches only the named arguments, the Name = value assignments in the attribute usage,
        /// so values passed positionally to the attribute constructor are not found. For
        /// [AppVersion(Major = 1)] and "Major" it returns the boxed int 1, and it returns null for
        /// an absent name.
        /// </summary>
        private Object GetCustomAttributeValue(CustomAttributeData attributeData, String parameterName)
        {

            IList<CustomAttributeNamedArgument> parameters = attributeData.NamedArguments;

            //loop through all the parameters to get the required value
            foreach (CustomAttributeNamedArgument namedParameter in parameters)
            {
                if (parameterName.Equals(namedParameter.MemberInfo.Name))
                {
                    CustomAttributeTypedArgument parameter = namedParameter.TypedValue;
                    return parameter.Value;
                }
            }

            return null;
        }



    }
}
