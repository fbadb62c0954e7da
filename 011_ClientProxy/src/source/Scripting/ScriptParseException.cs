/*
 * Message-only exception thrown by both lexers when expected text, such as a newline or delimiter,
 * is missing.
 */
using System;

namespace Weltador.Cloud.Scripting
{
   class ScriptParseException : Exception
   {
      public ScriptParseException(string message) : base(message)
      {
      }
   }
}
