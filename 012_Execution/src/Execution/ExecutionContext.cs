using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.Scripting.Execution
{
	/// <summary>
	/// Class <c>ExecutionContext</c> is a helper class that help call to execute.
	/// </summary>
	public class ExecutionContext
    {
		#region members
        private string mUser;

        private string mAppServerURL;

        private string mKeyContainerName;

        private string mClientLocale;

		private ServerCommandCollection mServerCommands;
        #endregion

        #region properties
        internal string User
        {
            get
            {
                return mUser;
            }
        }

        internal string ClientLocale
        {
            get
            {
                return mClientLocale;
            }
        }

        internal string AppServerURL
        {
            get
            {
                return mAppServerURL;
            }
        }

        internal string KeyContainerName
        {
            get
            {
                return mKeyContainerName;
            }
        }

        internal ServerCommandCollection ServerCommands
        {
            get
            {
                return mServerCommands;
            }
        }

        /// <summary>
        /// Set to ApplicationVersion.UNKNOWN when the five-argument constructor is used.
        /// </summary>
        internal ApplicationVersion ApplicationVersion
        {
            get;
            private set;
        }
		#endregion

		/// <summary>
		/// Constructor to make ExecutionContext.
		/// </summary>
        /// <param name="user">The user that will run the transaction.</param>
        /// <param name="locale">The client's locale.</param>
        /// <param name="commands">The ServerCommandCollection of the ExecutionContext.</param>
        public ExecutionContext(string user, string locale, string keyContainerName, string appServerURL, ServerCommandCollection commands)
            : this(user, locale, keyContainerName, appServerURL, commands, ApplicationVersion.UNKNOWN)
        {
        }

        /// <summary>
        /// Constructor to make ExecutionContext.
        /// </summary>
        /// <param name="user">The user that will run the transaction.</param>
        /// <param name="locale">The client's locale.</param>
        /// <param name="commands">The ServerCommandCollection of the ExecutionContext.</param>
        /// <param name="applicationBaseVersion">The ApplicationBaseVerson. Used for translations.</param>
        public ExecutionContext(string user, string locale, string keyContainerName, string appServerURL, ServerCommandCollection commands, ApplicationVersion applicationBaseVersion)
		{
			mUser = user;
			mClientLocale = locale;
			mServerCommands = commands;
            mKeyContainerName = keyContainerName;
            mAppServerURL = appServerURL;
            ApplicationVersion = applicationBaseVersion;
		}

        /// <summary>
        /// Choose a connection out of the connection pool to use.
        /// </summary>
        /// <returns>A connection</returns>
        public ConnectionInfo GetPooledConnection()
        {
            // mConnectionPool is static, so every ExecutionContext in the process shares one pool.
            // The key combines user and application server URL, so the same user on two servers
            // gets separate entries.
            string key = ConnectionPool.Key(mUser, mAppServerURL);
            return mConnectionPool.Acquire(key, mClientLocale);
        }

        /// <summary>
        /// Returns if a connection with the key is in the current connection pool.
        /// </summary>
        /// <param name="key">The key to search with.</param>
        /// <returns>If a connection pool exists with that key</returns>
        public static bool UserInConnectionPool(string key)
        {
            // The key must be built with ConnectionPool.Key to match pool entries.
            return mConnectionPool.Exists(key);
        }

        /// <summary>
        /// Release a connection back to the connection pool. This is necessary as some connections will not get returned.
        /// </summary>
        /// <param name="info">A ConnectionInfo.</param>
        public void ReleasePooledConnection(ConnectionInfo info)
        {
            mConnectionPool.Release(info);
        }

		/// <summary>
		/// Add a ServerException to the collection.
		/// </summary>
		/// <param name="call">The ServerBase that failed.</param>
		/// <param name="type">The StatusType of the exception.</param>
        /// <param name="message">The message returned from the Server.</param>
		public void AddServerException( ServerBase call, ServerException.StatusType type, string message )
		{
			// The failure is stored as an entry of ServerCommands itself, next to the calls being
			// run.
			ServerException exception = new ServerException(call, type, message);
			ServerCommands.AddServerCall(exception);
		}

        /// <summary>
        /// Remove the connection with that user.
        /// </summary>
        public void AuthenticationFailed()
        {
            // Drops the pool entry for this context's user and URL after a failed login.
            mConnectionPool.Remove(ConnectionPool.Key(mUser, mAppServerURL));
        }

        /// <summary>
        /// Add to the ConnectionPool as a connection template.
        /// </summary>
        public void SetTemplateConnection(string user, IConnection connection)
        {
            // Keyed by the given user rather than this context's user, but with this context's
            // URL.
            mConnectionPool.Add(ConnectionPool.Key(user, mAppServerURL), connection);
        }

        /// <summary>
        /// The mConnectionPool used to hold connections to the application server.
        /// </summary>
        static private ConnectionPool mConnectionPool = new ConnectionPool();
    }
}
