/*
 * Creates connections and wraps execution so failures become ServerException records; also exposes
 * the timeout and logging settings and decrypts password tokens.
 */
using System;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.Scripting.Execution
{
    public interface IConnectionFactory
    {
        TimeSpan ConnectionTimeout { get; }

        bool LogToFile { get; }

        IConnection CreateConnection(string url, string user, String password, ApplicationVersion version);

        void TryExecute(Action<ExecutionContext> executeCB, ExecutionContext ec, ServerBase call);

        String DecryptPassword(string keyContainerName, String token);
    }
}
