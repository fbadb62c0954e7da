/*
 * Accepts a byte array only if it is a resource-only satellite assembly. It must load
 * reflection-only, reference nothing but mscorlib, define no types and hold at least one manifest
 * resource. The checks run in that order, and the first failure sets ErrorMsg and returns false.
 * On success, the assembly name, version and culture are read through AssemblyInformationReader
 * into the result's MetaData.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Weltador.Cloud.AssemblyUtils
{
    [Serializable]
    public class SatelliteVerifier : IAssemblyVerifier
    {        
        private const String UPLOAD_CONTAINER = "app-upload";

        private VerificationResult result = new VerificationResult();

        public SatelliteVerifier()
        {
        }

        public SatelliteVerifier(byte[] data)
        {
            VerifyAssembly(data);
        }

        public VerificationResult GetVerificationResult()
        {
            return result;
        }

        public bool VerifyAssembly(byte[] data)
        {
            try
            {   
                //load the assembly
                Assembly assembly = Assembly.ReflectionOnlyLoad(data);


                
                // check references
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                {
                    //only mscorlib is allowed to be referenced
                    if (!"mscorlib".Equals(reference.Name))
                    {
                        // Reached on the first reference not named mscorlib, and references after
                        // it are not checked. An mscorlib reference must itself load, or the catch
                        // below rejects the file.
                        result.ErrorMsg = "Invalid satellite assembly. Satellite assemblies should not reference " + reference.Name + ".";
                        return false;
                    }
                    else
                    {
                        //load for checking
                        Assembly.ReflectionOnlyLoad(reference.FullName);
                    }             
                  
                }
                                

                // no code allowed
                if (assembly.GetTypes().Count() > 0)
                {
                    // Any type defined in the assembly, public or not, counts as code.
                    result.ErrorMsg = "Invalid sattelite assembly. A satellite assembly should not contain code.";
                    return false;
                }

                // need at least resources
                if (assembly.GetManifestResourceNames().Count() < 1)
                {
                    result.ErrorMsg = "Invalid sattelite assembly. A satellite assembly should contain at lease one resource.";
                    return false;
                }
                             

                //read the manifest
                AssemblyInformationReader ai = new AssemblyInformationReader(assembly);
                
                //add existing assembly info
                SetBlobMeta("AssemblyName", ai.Title, result);
                SetBlobMeta("AssemblyVersion", ai.AssemblyVersion, result);
                // Each value is added only if it is non-empty, so a missing version or culture
                // leaves its key out.
                SetBlobMeta("Culture", ai.Culture, result);                

                return true;
                
            }
            catch // invalid assembly
            {
                // Catches every exception with one message, including a failed load of the file or
                // of mscorlib and a ReflectionTypeLoadException from GetTypes.
                result.ErrorMsg = "The selected file is not a valid assembly.";
                return false;
            }
        }      


        private bool SetBlobMeta(string metaName, string value, VerificationResult result)
        {
            if (!String.IsNullOrEmpty(value))
            {
                result.MetaData.Add(metaName, value);
                return true;
            }
            return false;
        }
    }
}
