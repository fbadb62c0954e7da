// Stand-in for the Weltador.Fnd ERP access provider: a column of a data row or table.
using System;
using System.ComponentModel;

namespace Weltador.Fnd.Data
{
    /// <summary>
    /// A named, typed column; as a PropertyDescriptor it reads and writes the attribute of a row.
    /// </summary>
    public class FndDataColumn : PropertyDescriptor
    {
        private readonly FndAttributeType mType;

        internal FndDataColumn(string name, FndAttributeType type) : base(name, null)
        {
            mType = type;
        }

        /// <summary>The type of the column's attributes.</summary>
        public FndAttributeType Type
        {
            get { return mType; }
        }

        /// <summary>Properties of the column.</summary>
        public FndColumnProperties Flags { get; set; }

        public override Type ComponentType
        {
            get { return typeof(FndDataRow); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return typeof(FndAttribute); }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            return ((FndDataRow)component)[Name];
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            ((FndDataRow)component).Add(Name, (FndAttribute)value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Reads the value at a path of attribute names (each but the last naming an aggregate) of a row.
        /// </summary>
        /// <param name="path">The attribute names, outermost first.</param>
        /// <param name="row">The row to start at.</param>
        /// <param name="type">Receives the type of the attribute.</param>
        /// <param name="value">Receives the value: string, double, long, decimal, bool, DateTime, byte[],
        /// string[], FndDataRow (aggregate) or FndDataTable (array); null when the attribute is null.</param>
        /// <exception cref="FndSystemException">An attribute of the path does not exist.</exception>
        public static void GetValue(string[] path, FndDataRow row, ref FndAttributeType type, ref object value)
        {
            if (path == null || path.Length == 0) throw new ArgumentException("Empty attribute path.", "path");
            if (row == null) throw new ArgumentNullException("row");

            FndAttribute attribute = null;
            for (int i = 0; i < path.Length; i++)
            {
                if (i > 0)
                {
                    FndAggregateAttribute aggregate = attribute as FndAggregateAttribute;
                    if (aggregate == null || aggregate.IsNull)
                        throw new FndSystemException("Attribute '" + path[i - 1] + "' is not a record.");
                    row = aggregate.GetValue();
                }
                attribute = row[path[i]];
                if (attribute == null)
                    throw new FndSystemException("Attribute '" + path[i] + "' does not exist.");
            }
            type = attribute.ColumnType;
            value = attribute.ObjectValue;
        }
    }
}
