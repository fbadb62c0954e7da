using System;
using System.Text;
using System.Collections.Generic;

namespace Weltador.Cloud.Scripting
{
    /// <summary>
    /// This class represents the ServerMethod server call
    /// The server method call allows Remote Script clients to invoke
    /// Weltador.Fnd.Ifc.ServerMethod implementing objects running in the dbap_clo_p application.
    ///
    /// A ServerMethod remote script block looks like this (example:Person::GetPersonsBirthday):
    /// ServerMethod person_first_GetPersonsBirthday
    /// {
    ///     Call wph_clo_p_pr_person_first_getpersonsbirthday(
    ///             StatusPendingVarchar2 VarChar OutputOnly NOCACHE = "";
    ///             ResultDate FndDateTime = "2002-08-08T00:00:00Z";
    ///             FailedReason String OutputOnly NOCACHE = "";
    ///             AppsTableName VarChar OutputOnly
    ///             NOCACHE = "pj_d_lp_person_first_pup");
    /// }
    /// </summary>
    public class ServerMethod : ServerBase
    {
        private string mMethodName;

        private bool   mIsFunction;
        
        private List<ServerStorage> mParameters;
        
        private ServerStorage mReturnValue;
        
        /// <summary>
        /// The requested return type is kept so that ToScript can rebuild a null return value from
        /// it.
        /// </summary>
        private object mReturnType;

        /// <summary>
        /// The name of the method to call
        /// </summary>
        public string MethodName
        {
            get { return mMethodName; }
        }

        /// <summary>
        /// Is this method a function call?
        /// </summary>
        public bool IsFunction
        {
            get { return mIsFunction; }
        }
        
        /// <summary>
        /// The value returned by the function
        /// </summary>
        public ServerStorage ReturnValue
        {
            get { return mReturnValue; }
            set { mReturnValue = value; }
        }
        
        /// <summary>
        /// The list of parameters the call takes
        /// </summary>
        public List<ServerStorage> Parameters
        {
            get { return mParameters; }
        }

		/// <summary>
		/// Constructor of the object
		/// </summary>
		/// <param name="name">The name of the server method</param>
        public ServerMethod(string name) : base(name)
        {
            mParameters = new List<ServerStorage>();
            // It doesn't matter whether it's a procedure or a function, we still need return value variable as a place holder
            mReturnValue = new ServerStorage(){Storage = new StorageLiteral ("\"\"")};
            mMethodName = "";
            mIsFunction = false;
        }

        /// <summary>
        /// Creates a new instance of the ServerMethod class
        /// This is a factory method.
        /// </summary>
        /// <param name="lex">The lexer lexemes to generate an object from</param>
		/// <returns>Server method object generated</returns>
        public static new ServerMethod FromScript(ILex lex)
        {
            int token;

            // This is a placeholder name that is replaced by the parsed NAME.
            ServerMethod call = new ServerMethod("ParsingServerMethod");

            call.ExpectToken(lex, Lex.TOKENS.NAME);
            call.mName = lex.Value;
            call.ExpectToken(lex, '{');

            call.ExpectToken(lex, Lex.TOKENS.CALL);
            // The CALL token carries the method name in lex.Value.
            call.mMethodName = lex.Value;
            call.ExpectToken(lex, '(');
            token = lex.GetNextToken();

            call.mParameters.Clear();
            
            // Parameters are separated by ','. Token 0 also ends the loop, so input that stops
            // early keeps the parameters read so far.
            while (token != ')' && token != 0)
            {
                if (StorageBase.IsValidTypeToken(token))
                {
                    ServerStorage obj = ServerStorage.FromScript(lex, token);
                    call.mParameters.Add(obj);
                }
                else if (token != ',')
                {
                    throw new ScriptParseException("Error: in [ServerMethod] Unexpected argument type near: " + lex.GetSnippet(30));
                }
                    
                token = lex.GetNextToken();
            }

            // After ')' comes either ';' for a procedure, or a return storage followed by ';' for
            // a function.
            token = lex.GetNextToken();
            if (StorageBase.IsValidTypeToken(token))
            {
                call.mReturnValue = ServerStorage.FromScript(lex, token);
            }

            // Note: Both functions and methods can define a return parameter - it is just ignored if 
            // the call is a method
            if (token == ';')
            {
                call.mIsFunction = false;
                call.ExpectToken(lex, '}');
                return call;
            }
            call.mIsFunction = true;
            call.ExpectToken(lex, ';');
            call.ExpectToken(lex, '}');

            return call;
        }

        /// <summary>
        ///  Generates the script to call this method
        /// </summary>
        /// <returns>A string containing the script to this call</returns>
        /// <remarks>
        /// A simple example of the script is:
        ///     ServerMethod person_first_GetPersonsBirthday
        ///     {
        ///       Call wph_clo_p_pr_person_first_getpersonsbirthday(
        ///            StatusPendingVarchar2 VarChar OutputOnly NOCACHE = "";
        ///            ResultDate FndDateTime = "2002-08-08T00:00:00Z";
        ///            FailedReason String OutputOnly NOCACHE = "";
        ///            AppsTableName VarChar OutputOnly
        ///                    NOCACHE = "pj_d_lp_person_first_pup");
        ///     }
        /// </remarks>
        public override string ToScript(bool debugOutput)
        {
            string s            = "";
            // The delimiter is dropped for the last parameter. With three parameters, this writes
            // "a,", "b," and "c".
            string delimiter    = ",";

            s = s + "\tServerMethod " + mName + "\n";
            s = s + "\t{\n";
            s = s + "\t\tCall " + mMethodName + "\n";
            s = s + "\t\t(\n";
            for (int i = 0; i < mParameters.Count; i++)
            {
                if (i == (mParameters.Count - 1))
                {
                    delimiter = "";
                }
                s = s + "\t\t\t" + mParameters[i].ToScript(debugOutput) + delimiter + "\n";
            }

            s += "\t\t)";

            if (mIsFunction)
            {
                // The return value can be null only through the ReturnValue setter. It is then
                // rebuilt from the stored return type, or from "" if no type was given.
                if (mReturnValue == null)
                {
                    mReturnValue = new ServerStorage((mReturnType != null) ? mReturnType : "");
                }
                s += " " + mReturnValue.ToScript(debugOutput) + ";\n";
            }
            else
            {
                s += ";\n";
            }

            s +=  "\t}\n";

            return s;
        }

        /// <summary>
        /// This throws for procedures, even though they also hold a placeholder return value.
        /// </summary>
        private object GetReturnLiteralValue()
        {
            if (!mIsFunction)
            {
                throw new NotAFunctionCallException();
            }

            if (mReturnValue == null)
            {
                return null;
            }

            // The return storage must be a StorageLiteral, or this cast throws
            // InvalidCastException.
            return ((StorageLiteral)mReturnValue.Storage).Value;
        }

        /// <summary>
        /// An index past the end gives null, but a negative index throws from the list. The
        /// parameter storage must be a StorageLiteral.
        /// </summary>
        private object GetLiteralValue(int index)
        {
            if (index > (mParameters.Count-1))
            {
                return null;
            }
            return (mParameters[index].Storage as StorageLiteral).Value;
        }
        
        /// <summary>
        /// This replaces all earlier parameters, wrapping each argument in its own ServerStorage in
        /// the given order.
        /// </summary>
        private void SetCall(string callName, params object[] arguments)
        {
            mMethodName = callName;
            mParameters.Clear();
            foreach (var arg in arguments)
            {
                var ss      = new ServerStorage(arg);
                mParameters.Add(ss);
            }
        }
        
        /// <summary>
        /// Sets the method to use and the arguments in a procedure call
        /// </summary>
        /// <param name="methodName">The name of the method to call</param>
        /// <param name="arguments">A param list of arguments</param>
		/// <remarks>The values must be of the type allowed by the remote script engine,
		/// i.e. string, dateTime, int or double</remarks>
        public void SetMethodCall(string methodName, params object[] arguments)
        {
            mIsFunction = false;
            SetCall(methodName, arguments);
        }
        
        /// <summary>
        /// Sets the function to call and the arguments in a function call
        /// </summary>
        /// <param name="functionName">The name of the function to call</param>
        /// <param name="returnType">A literal or datatype to indicate return type. See remarks.</param>
        /// <param name="arguments">The arguments for a function call</param>
		/// <remarks>The return type specified can be a literal value, in which case the literal value
		/// will act as the default value if the function does not return a value (browser aside this shouldn't
		/// happen as if the plpgsql function fails an ifc exception will be thrown).
		/// If the type of the return value is specified using a type, e.g. string or int, then the value will
		/// be null if the function does not return a value.
		/// The values in the arguments **must** be of the type allowed by the remote script engine,
		/// i.e. string, dateTime, int or double</remarks>
        public void SetFunctionCall(string functionName, object returnType, params object[] arguments)
        {
            mIsFunction = true;
            mReturnType = returnType;
            // When the return type fails this check, mReturnValue keeps its earlier content, and
            // mReturnType is still stored for ToScript.
            if (StorageBase.IsValidStorageType(returnType))
                mReturnValue = new ServerStorage(returnType);
            SetCall(functionName, arguments);
        }
        
        public void GetParameter(int index, out string value)
        {
            // A value that is not a string gives null rather than its text.
            value = GetLiteralValue(index) as string;
        }
        
        /// <summary>
        /// A missing index gives int.MinValue. Text that does not parse gives 0.
        /// </summary>
        public void GetParameter(int index, out int value)
        {
            object paramval = GetLiteralValue(index);
            if (paramval != null)
            {
                int.TryParse((paramval is string)?(string)paramval : TypeConverter.Convert(paramval, false), out value);
            }
            else
            {
                value = int.MinValue;
            }
        }
        
        /// <summary>
        /// A missing index gives NaN. Text that does not parse gives 0.
        /// </summary>
        public void GetParameter(int index, out double value)
        {
            object paramval = GetLiteralValue(index);
            if (paramval != null)
            {
                double.TryParse((paramval is string)?(string)paramval : TypeConverter.Convert(paramval, false), out value);
            }
            else
            {
                value = double.NaN;
            }
        }
        
        /// <summary>
        /// A missing index gives DateTime.MinValue, which is also what TryParse leaves when the
        /// text does not parse.
        /// </summary>
        public void GetParameter(int index, out DateTime value)
        {
            object paramval = GetLiteralValue(index);
            if (paramval != null) 
            {
                DateTime.TryParse((paramval is string)?(string)paramval : TypeConverter.Convert(paramval, false), out value);
            }
            else
            {
                value = DateTime.MinValue;
            }
        }
        
        public void GetReturnValue(out string value)
        {
            value = GetReturnLiteralValue() as string;
        }
        
        /// <summary>
        /// Procedures throw from GetReturnLiteralValue before any conversion. A null value gives
        /// int.MinValue, and text that does not parse gives 0.
        /// </summary>
        public void GetReturnValue(out int value)
        {
            object retval = GetReturnLiteralValue();
            if (retval != null)
            {
                int.TryParse((retval is string)?(string)retval : TypeConverter.Convert(retval, false), out value);
            }
            else
            {
                value = int.MinValue;
            }
        }
        
        public void GetReturnValue(out double value)
        {
            object retval = GetReturnLiteralValue();
            if (retval != null)
            {
                double.TryParse((retval is string)?(string)retval : TypeConverter.Convert(retval, false), out value);
            }
            else
            {
                value = double.NaN;
            }
        }
        
        public void GetReturnValue(out DateTime value)
        {
            object retval = GetReturnLiteralValue();
            if (retval != null)
            {
                DateTime.TryParse((retval is string)?(string)retval : TypeConverter.Convert(retval, false), out value);
            }
            else
            {
                value = DateTime.MinValue;
            }
        }
    }
}
