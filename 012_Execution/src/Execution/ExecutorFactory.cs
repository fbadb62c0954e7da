namespace Weltador.Cloud.Scripting.Execution
{
    /// <summary>
    /// Helper Factory class to create ExecuteBase according to the ServerBase object.
    /// </summary>
    public static class ExecutorFactory
    {
        /// <summary>
        /// Instantiates an ExecuteBase from a ServerBase.
        /// </summary>
        /// <param name="call">The ServerBase.</param>
        /// <param name="factory">The IConnectionFactory.</param>
        /// <returns>An ExecuteBase object of the correct type.</returns>
        public static ExecuteBase CreateFromServerCall(ServerBase call, IConnectionFactory factory)
        {
            // The checks run in this order and the first matching type wins. A call of any other
            // type, or a null call, yields null.
            ServerCommandCollection scc = call as ServerCommandCollection;
            // A nested collection gets its own ServerCommandsExecutor, so nesting is built
            // recursively.
            if (scc != null) return new ServerCommandsExecutor(scc, factory);
            ServerSelect ss = call as ServerSelect;
            if (ss != null) return new ExecuteSelect(ss, factory);
            ServerMethod sm = call as ServerMethod;
            if (sm != null) return new ExecuteMethod(sm, factory);
            ServerAuthentication sa = call as ServerAuthentication;
            if (sa != null) return new ExecuteAuthentication(sa, factory);
            ServerActivity sact = call as ServerActivity;
            if (sact != null) return new ExecuteActivity(sact, factory);
            ServerBlock sb = call as ServerBlock;
            if (sb != null) return new ExecuteBlock(sb, factory);
            return null;
        }
    }
}
