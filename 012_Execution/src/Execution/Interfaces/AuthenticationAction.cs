namespace Weltador.Cloud.Scripting.Execution
{
    /// <summary>
    /// Actions to take upon an unsuccessful authentication.
    /// </summary>
    public enum AuthenticationAction
    {
        /// <summary>
        /// Authenticate is declared first, so it is the default value.
        /// </summary>
        Authenticate,
        Block,
        Wait
    }
}
