/*
 * Command abstraction: set the text, bind named values, run it without results, then read bound
 * values back by name or position.
 */
using System;

namespace Weltador.Cloud.Scripting.Execution
{
    public interface ICommand
    {
        String CommandText { get; set; }

        void AddParameter(String name, Object value, ParameterDirection direction);

        Object GetParameterValue(String name);

        Object GetParameterValue(int index);

        void ExecuteNonQuery();
    }
}
