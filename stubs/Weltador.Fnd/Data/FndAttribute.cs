// Stand-in for the Weltador.Fnd ERP access provider: the base of the typed attribute values.
using System;
using System.Globalization;

namespace Weltador.Fnd.Data
{
    /// <summary>
    /// A typed value of a data row or a bind variable; a null value has IsNull set.
    /// </summary>
    public abstract class FndAttribute
    {
        private object mValue;

        protected FndAttribute()
        {
            Existent = true;
        }

        /// <summary>
        /// True while the attribute holds no value. Setting it to true clears the value.
        /// </summary>
        public bool IsNull
        {
            get { return mValue == null; }
            set { if (value) mValue = null; }
        }

        /// <summary>
        /// Whether the attribute is present in the record sent to the server.
        /// </summary>
        public bool Existent { get; set; }

        internal bool Dirty { get; private set; }

        /// <summary>
        /// Marks the attribute as changed, so the server writes it.
        /// </summary>
        public void SetDirty()
        {
            Dirty = true;
        }

        /// <summary>
        /// The value as the CLR object the attribute holds (null when IsNull).
        /// </summary>
        internal object ObjectValue
        {
            get { return mValue; }
            set { mValue = value; }
        }

        /// <summary>The column type of the attribute.</summary>
        internal abstract FndAttributeType ColumnType { get; }

        /// <summary>The name of the attribute kind in the serialized row.</summary>
        internal abstract string Kind { get; }

        protected void Store(object value)
        {
            mValue = value;
            Existent = true;
        }

        /// <summary>
        /// The value as text (empty when null).
        /// </summary>
        public override string ToString()
        {
            if (mValue == null) return String.Empty;
            if (mValue is double) return ((double)mValue).ToString("R", CultureInfo.InvariantCulture);
            if (mValue is DateTime) return ((DateTime)mValue).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (mValue is byte[]) return Convert.ToBase64String((byte[])mValue);
            if (mValue is bool) return (bool)mValue ? "TRUE" : "FALSE";
            if (mValue is string[]) return String.Join(",", (string[])mValue);
            return Convert.ToString(mValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Creates an empty attribute of the kind a serialized row names.
        /// </summary>
        internal static FndAttribute Create(string kind)
        {
            switch (kind)
            {
                case "Text": return new FndTextAttribute();
                case "Alpha": return new FndAlphaAttribute();
                case "Enum": return new FndEnumAttribute();
                case "Bool": return new FndBoolAttribute();
                case "Number": return new FndNumberAttribute();
                case "Decimal": return new FndDecimalAttribute();
                case "Integer": return new FndIntegerAttribute();
                case "Date": return new FndDateAttribute();
                case "TimeStamp": return new FndTimeStampAttribute();
                case "Binary": return new FndBinaryAttribute();
                case "SimpleArray": return new FndSimpleArrayAttribute();
                case "Aggregate": return new FndAggregateAttribute();
                case "Array": return new FndArrayAttribute();
                default: throw new FndSystemException("Unknown attribute kind '" + kind + "'.");
            }
        }

        /// <summary>
        /// Creates an empty attribute for a column of a typed schema.
        /// </summary>
        internal static FndAttribute Create(FndDataColumn column)
        {
            switch (column.Type)
            {
                case FndAttributeType.Bool: return new FndBoolAttribute();
                case FndAttributeType.NumberColumnType: return new FndNumberAttribute();
                case FndAttributeType.ObjectDateColumnType: return new FndDateAttribute();
                case FndAttributeType.TimeStampColumnType: return new FndTimeStampAttribute();
                case FndAttributeType.BinaryColumnType: return new FndBinaryAttribute();
                case FndAttributeType.Aggregate: return new FndAggregateAttribute(column);
                case FndAttributeType.Array: return new FndArrayAttribute(column);
                default: return new FndTextAttribute();
            }
        }
    }
}
