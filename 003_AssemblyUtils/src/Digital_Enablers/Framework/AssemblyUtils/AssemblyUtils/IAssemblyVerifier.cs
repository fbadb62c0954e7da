/*
 * Common contract that lets callers read the outcome of any assembly verifier.
 */
namespace Weltador.Cloud.AssemblyUtils
{
    public interface IAssemblyVerifier
    {
        VerificationResult GetVerificationResult();
    }
}
