/*
 * Bind direction, translated to the Fnd direction when variables are added.
 */
namespace Weltador.Cloud.Scripting.Execution
{
    public enum ParameterDirection
    {
        In,
        Out,
        InOut
    }
}
