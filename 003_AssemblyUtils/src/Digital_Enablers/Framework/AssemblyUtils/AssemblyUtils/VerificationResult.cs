/*
 * Carries a verifier's outcome: an error message on failure and metadata name-value pairs.
 */
using System;
using System.Collections.Generic;

namespace Weltador.Cloud.AssemblyUtils
{
    [Serializable]
    public class VerificationResult
    {
        public String ErrorMsg;
        public Dictionary<String, String> MetaData = new Dictionary<String, String>();
    }

   
}
