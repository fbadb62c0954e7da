// Stand-in for the Weltador.Fnd ERP access provider: the bind variables of a PL/SQL command.
using System;
using System.Collections.Generic;
using Weltador.Fnd.Data;

namespace Weltador.Fnd.AccessProvider.PLSQL
{
    /// <summary>
    /// Whether the server reads a bind variable, writes it, or both.
    /// </summary>
    public enum FndBindVariableDirection
    {
        In,
        Out,
        InOut
    }

    /// <summary>
    /// A named value bound to :name in a command's text.
    /// </summary>
    public class FndBindVariable
    {
        public FndBindVariable(FndBindVariableDirection direction, string name, FndAttribute value)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (value == null) throw new ArgumentNullException("value");
            Direction = direction;
            Name = name;
            Value = value;
        }

        internal FndBindVariableDirection Direction { get; private set; }

        internal string Name { get; private set; }

        /// <summary>The value; out values are written into it.</summary>
        public FndAttribute Value { get; private set; }
    }

    /// <summary>
    /// The bind variables of a command, in the order they were added.
    /// </summary>
    public class FndBindVariableCollection
    {
        private readonly List<FndBindVariable> mItems = new List<FndBindVariable>();

        internal FndBindVariableCollection()
        {
        }

        /// <summary>The bind variable of the name (not case-sensitive).</summary>
        public FndBindVariable this[string name]
        {
            get
            {
                int index = IndexOf(name);
                if (index < 0) throw new FndSystemException("Bind variable :" + name + " is not defined.");
                return mItems[index];
            }
        }

        /// <summary>The bind variable added at the index.</summary>
        public FndBindVariable this[int index]
        {
            get { return mItems[index]; }
        }

        public void Add(FndBindVariable variable)
        {
            if (variable == null) throw new ArgumentNullException("variable");
            mItems.Add(variable);
        }

        public void AddFndNumberVariable(string name, double value, FndBindVariableDirection direction)
        {
            Add(new FndBindVariable(direction, name, new FndNumberAttribute(value)));
        }

        public void AddFndTextVariable(string name, string value, FndBindVariableDirection direction)
        {
            Add(new FndBindVariable(direction, name, value == null ? new FndTextAttribute() : new FndTextAttribute(value)));
        }

        public void AddFndTimeStampVariable(string name, DateTime value, FndBindVariableDirection direction)
        {
            Add(new FndBindVariable(direction, name, new FndTimeStampAttribute(value)));
        }

        public void AddFndBinaryVariable(string name, byte[] value, FndBindVariableDirection direction)
        {
            Add(new FndBindVariable(direction, name, value == null ? new FndBinaryAttribute() : new FndBinaryAttribute(value)));
        }

        internal int IndexOf(string name)
        {
            return mItems.FindIndex(v => String.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
