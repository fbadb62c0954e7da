/*
 * Checks that a byte array holds an assembly carrying the AppVersionAttribute and gathers its
 * manifest data into a VerificationResult. VerifyAssembly loads the bytes reflection-only and
 * makes sure each referenced assembly loads too. It then uses AssemblyInformationReader to read
 * the application name and version and the standard assembly attributes. Each found value goes
 * through SetBlobMeta into the result's MetaData, and a failure sets ErrorMsg and returns false.
 * Callers either pass the bytes to the constructor or call VerifyAssembly themselves, then read
 * the outcome through GetVerificationResult.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;



namespace Weltador.Cloud.AssemblyUtils
{
    [Serializable]
    public class AppVerifier : IAssemblyVerifier
    {
        
           
        private const String UPLOAD_CONTAINER = "app-upload";

        /// <summary>
        /// Filled by VerifyAssembly and returned by reference. Repeated calls add to the same
        /// dictionary, where Add throws on a key already present.
        /// </summary>
        private VerificationResult result = new VerificationResult();

        public AppVerifier()
        {
        }

        public AppVerifier(byte[] data)
        {
            // The boolean outcome is dropped here, so callers see a failure only through ErrorMsg
            // on the result.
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
                //load the assembly to read the manifest
                Assembly assembly= System.Reflection.Assembly.ReflectionOnlyLoad(data);

                foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                {                  
                    try
                    {
                        // A reference that fails with a FileLoadException is retried by its simple
                        // name. Any other exception, or a failed retry, reaches the outer catch
                        // and rejects the file.
                        System.Reflection.Assembly.ReflectionOnlyLoad(reference.FullName);
                    }
                    catch (FileLoadException loadException)
                    {
                        System.Diagnostics.Trace.TraceError(loadException.Message);
                        // retry with the simple name
                        System.Reflection.Assembly.ReflectionOnlyLoad(reference.Name);
                   }                  

                }    
                                



                //read the manifest
                AssemblyInformationReader ai = new AssemblyInformationReader(assembly);

                //set cloud application information
                string application = (string)ai.GetCustomAttributeValue("Weltador.Cloud.ObjectModel.AppVersionAttribute", "Name");

                if (application == null || application.Length == 0)
                {
                    result.ErrorMsg = "The selected file is not a valid WELTADOR Cloud Application.";
                    return false;
                }

                SetBlobMeta("AppName", application, result);
                // If Major, Minor or Revision is missing, the int cast of null throws and the
                // outer catch rejects the file. With 1, 2 and 3 the version reads "1.2.3".
                string appVersion = String.Format("{0}.{1}.{2}",
                (int)ai.GetCustomAttributeValue("Weltador.Cloud.ObjectModel.AppVersionAttribute", "Major"),
                (int)ai.GetCustomAttributeValue("Weltador.Cloud.ObjectModel.AppVersionAttribute", "Minor"),
                (int)ai.GetCustomAttributeValue("Weltador.Cloud.ObjectModel.AppVersionAttribute", "Revision"));


                if (appVersion != null && appVersion.Length > 0)
                {                   
                    SetBlobMeta("AppVersion", appVersion, result);
                }

                //add existing assembly info
                SetBlobMeta("AssemblyName", ai.Title, result);
                SetBlobMeta("AssemblyVersion", ai.AssemblyVersion, result);
                SetBlobMeta("FileVersion", ai.FileVersion, result);


                // if we couldn't get the description use the application name
                if (!SetBlobMeta("Description", ai.Description, result))
                {
                    // AppName is certain to be present here, because an empty name returned
                    // earlier. Description was not added, so Add meets no duplicate key.
                    SetBlobMeta("Description", (string)result.MetaData["AppName"], result);
                }
                
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
                result.ErrorMsg = "The selected file is not a valid WELTADOR Cloud Application.";
                return false;
            }

            return true;
        }


        private bool SetBlobMeta(string metaName, string value, VerificationResult result)
        {
            if (value != null && value.Length > 0)
            {
                result.MetaData.Add(metaName, value);
                return true;
            }
            return false;
        }
    }
}
