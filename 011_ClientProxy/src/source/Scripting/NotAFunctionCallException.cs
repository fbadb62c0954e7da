/*
 * Carries no message or data; only its type identifies the condition.
 */
using System;

namespace Weltador.Cloud.Scripting
{
    class NotAFunctionCallException : Exception
    {
        public NotAFunctionCallException()
            :base()
        {
        }
    }
}
