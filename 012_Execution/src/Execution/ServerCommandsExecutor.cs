namespace Weltador.Cloud.Scripting.Execution
{
	/// <summary>
	/// Class <c>ServerCommandsExecutor</c> is an object that runs the Server Commands given to it at creation.
	/// </summary>
	public class ServerCommandsExecutor : ExecuteBase
    {
        private ServerCommandCollection mServerCommands;

        /// <summary>
        /// Constructor for the ServerCommandsExecutor.
        /// </summary>
        /// <param name="commands">The collection of commands that you wish this object to run.</param>
        public ServerCommandsExecutor(ServerCommandCollection commands, IConnectionFactory factory)
            : base(true, commands, factory)
        {
            if (commands == null) throw new System.ArgumentNullException("commands");
            mServerCommands = commands;

            // One executor is added per server call in collection order. A nested collection
            // builds its own ServerCommandsExecutor, so the whole tree is created here, and an
            // unrecognised call adds null.
            foreach (ServerBase serverCall in mServerCommands.ServerCalls)
            {
                this.Executors.Add(ExecutorFactory.CreateFromServerCall(serverCall, factory));
            }
        }
    }
}
