/*
 * Connection abstraction: locale, context parameters, a credential check returning error text,
 * direct interface calls, cloning, and creation of commands and selects.
 */
using System;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.Scripting.Execution
{
    public interface IConnection
    {
        string Locale { get; set; }

        void ClearParameters();

        void AddParameter(string key, string value);

        IConnection Clone();

        string Authenticate();

        void Invoke(string intface, string operation, Object request, Object response);

        void Invoke(string intface, string operation, Object request);

        ICommand CreateCommand();

        ISelect CreateSelect();

        String LastTraceOutput { get; }
    }
}
