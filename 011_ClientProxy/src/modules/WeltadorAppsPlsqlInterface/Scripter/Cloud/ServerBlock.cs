/*
 * Represents a named server call made of block source text plus a list of bind variables, and
 * converts it to and from remote script. Callers fill it through the BlockSource property and
 * SetBindVariable. ToScript writes a BlockSource section and then a BindVariables section, and
 * FromScript rebuilds the same two parts from lexer tokens in that order. The GetBindVariable
 * overloads search the parameter list by name and convert the stored literal to the requested
 * type, returning a sentinel when the name is absent. Every parameter is expected to hold a
 * StorageNamedLiteral, since the name lookup casts each one to that type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;

using Weltador.Fnd.Data;

namespace Weltador.Cloud.Scripting
{
    public class ServerBlock : ServerBase
    {
        /// <summary>
        /// Bind variables in insertion order. The same list is written by ToScript, filled by
        /// FromScript and SetBindVariable, and searched by GetLiteralValue.
        /// </summary>
        private List<ServerStorage> mParameters;
        private string              mBlockSource;

        public ServerBlock(string name) : base(name)
        {
            mParameters = new List<ServerStorage>();
        }
        
        public string BlockSource
        {
            get { return mBlockSource; }
            set { mBlockSource = value; }
        }
        
        public List<ServerStorage> Parameters
        {
            get { return mParameters; }
        }
        
        public override string ToScript(bool debugOutput)
        {
            // Use a StringWriter rather than a StringBuilder because StringWriter
            // uses a StringBuilder with a higher starting capacity
            StringWriter sb = new StringWriter();
            
            sb.WriteLine("\t" + nameof(ServerBlock) + " " + mName);
            sb.WriteLine("\t{");
            sb.WriteLine("\t\tBlockSource");
            sb.WriteLine("\t\t{");
            
            // The source is wrapped in a StorageLiteral so it is written in the literal form that
            // FromScript later reads back through ServerStorage.FromScript.
            StorageLiteral sl = new StorageLiteral(mBlockSource);
            sb.WriteLine(sl.ToScript(debugOutput));
            
            sb.WriteLine("\t\t}");
            sb.WriteLine("\t\tBindVariables");
            sb.WriteLine("\t\t{");
            
            for (int i = 0; i < mParameters.Count; i++)
            {
                // Each bind variable ends with a semicolon, which the parsing loop in FromScript
                // skips as a separator.
                sb.WriteLine("\t\t\t" + mParameters[i].ToScript(debugOutput) + ";");
            }
            
            sb.WriteLine("\t\t}");
            sb.WriteLine("\t}");

            return sb.ToString();
        }
        
        public static new ServerBlock FromScript(ILex lex)
        {
            int token;
            
            ServerBlock call    = new ServerBlock("ParsingServerBlock");

            call.ExpectToken(lex, Lex.TOKENS.NAME);
            call.mName = lex.Value;
            call.ExpectToken(lex, '{');
            
            // First get the block source as a literal
            call.ExpectToken(lex, Lex.TOKENS.BLOCK_SOURCE);
            call.ExpectToken(lex, '{');
            // This is the first token of the source literal. It is handed to
            // ServerStorage.FromScript, which continues reading from the same lexer.
            token = lex.GetNextToken();
            
            StorageLiteral src = ServerStorage.FromScript(lex, token).Storage as StorageLiteral;
            call.mBlockSource = src.Value.ToString(); 
            
            call.ExpectToken(lex, '}');

            // Now get the bindings
            call.ExpectToken(lex, Lex.TOKENS.BIND_VARIABLES);
            
            call.ExpectToken(lex, '{');
            token = lex.GetNextToken();

            // The list is emptied so that only the parsed bindings remain.
            call.mParameters.Clear();
            
            // The loop ends at the brace that closes BindVariables or at a zero token. Semicolons
            // between entries are skipped, and any token that is neither a storage type nor a
            // semicolon raises a parse error.
            while (token != '}' && token != 0)
            {
                if (StorageBase.IsValidTypeToken(token))
                {
                    ServerStorage obj = ServerStorage.FromScript(lex, token);
                    call.mParameters.Add(obj);
                }
                else if (token != ';') 
                {
                    throw new ScriptParseException("Error: in [ServerMethod] Unexpected argument type near: " + lex.GetSnippet(30));
                }

                token = lex.GetNextToken();
            }

            return call;
        }
        
        /// <summary>
        /// Sets the bind variables to use with the block call
        /// </summary>
        /// <param name="name">The name of the binding variable</param>
        /// <param name="value">The value to remote script for the variable</param>
		///	<remarks>The value *must* be of the type allowed by the remote script engine,
		/// i.e. string, dateTime, int or double. If not, the value will be converted to string value.</remarks>
        public void SetBindVariable(string name, object value)
        {
            if (value == null)
            {
                // A null value is only traced. It is still added as a binding below.
                Trace.TraceError($"SetBindVariable called with null value for parameter '{name}'");
            }

            // Bindings are appended without checking the name, so setting the same name twice
            // keeps both entries and the getters only ever see the first one.
            mParameters.Add(new ServerStorage(new StorageNamedLiteral(name, value)));
        }
        
        private object GetLiteralValue(string name)
        {
            foreach (ServerStorage parameter in mParameters)
            {
                StorageNamedLiteral nl = parameter.Storage as StorageNamedLiteral;
                // The first parameter whose name matches wins. A stored null value cannot be told
                // apart from a missing name by the callers.
                if (nl.Name == name)
                {
                    return nl.Value;
                }
            }
            
            return null;    
        }
        
        public void GetBindVariable(string name, out string value)
        {
            object paramval = GetLiteralValue(name);
            if (paramval != null)
            {
                value = paramval.ToString();
            }
            else
            {
                value = null;
            }
        }
        
        public void GetBindVariable(string name, out int value)
        {
            object paramval = GetLiteralValue(name);
            if (paramval != null)
            {
                if (paramval is int)
                {
                    value = (int)paramval;
                }
                else
                {
                    // Non-int values are parsed from their string form, and a failed parse leaves
                    // 0. For example, "42" gives 42 and "abc" gives 0, whereas a missing name
                    // gives int.MinValue.
                    int.TryParse((paramval is string) ? (string)paramval : TypeConverter.Convert(paramval, false), out value);
                }
            }
            else
            {
                value = int.MinValue;
            }
        }
        
        public void GetBindVariable(string name, out double value)
        {
            object paramval = GetLiteralValue(name);
            if (paramval != null)
            {
                if (paramval is double)
                {
                    value = (double)paramval;
                }
                else
                {
                    // Parsing follows double.TryParse with the current culture. A failed parse
                    // yields 0, while a missing name yields NaN below.
                    double.TryParse((paramval is string) ? (string)paramval : TypeConverter.Convert(paramval, false), out value);
                }
            }
            else
            {
                value = double.NaN;
            }
        }
        
        public void GetBindVariable(string name, out DateTime value)
        {
            object paramval = GetLiteralValue(name);
            if (paramval != null)
            {
                if (paramval is DateTime)
                {
                    value = (DateTime)paramval;
                }
                else
                {
                    // A failed parse yields DateTime.MinValue, the same value returned for a
                    // missing name.
                    DateTime.TryParse((paramval is string) ? (string)paramval : TypeConverter.Convert(paramval, false), out value);
                }
            }
            else
            {
                value = DateTime.MinValue;
            }
        }
        
        public void GetBindVariable(string name, out byte[] value)
        {
            object paramval = GetLiteralValue(name);
            // Returns null both when the name is missing and when the stored value is not a byte
            // array. No conversion is attempted.
            value  = paramval as byte[];
        }
    }
}
