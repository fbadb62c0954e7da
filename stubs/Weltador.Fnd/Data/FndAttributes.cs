// Stand-in for the Weltador.Fnd ERP access provider: the typed attributes.
using System;

namespace Weltador.Fnd.Data
{
    /// <summary>A text value.</summary>
    public class FndTextAttribute : FndAttribute
    {
        public FndTextAttribute() { }

        public FndTextAttribute(string value) { Store(value); }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.Text; } }

        internal override string Kind { get { return "Text"; } }

        public string GetValue() { return (string)ObjectValue; }

        public void SetValue(string value) { Store(value); }
    }

    /// <summary>An upper case key text value.</summary>
    public class FndAlphaAttribute : FndTextAttribute
    {
        public FndAlphaAttribute() { }

        public FndAlphaAttribute(string value) : base(value) { }

        internal override string Kind { get { return "Alpha"; } }
    }

    /// <summary>The database value of an enumeration.</summary>
    public class FndEnumAttribute : FndTextAttribute
    {
        public FndEnumAttribute() { }

        public FndEnumAttribute(string value) : base(value) { }

        internal override string Kind { get { return "Enum"; } }
    }

    /// <summary>A boolean value.</summary>
    public class FndBoolAttribute : FndAttribute
    {
        public FndBoolAttribute() { }

        public FndBoolAttribute(bool value) { Store(value); }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.Bool; } }

        internal override string Kind { get { return "Bool"; } }

        public bool GetValue(bool defaultValue) { return IsNull ? defaultValue : (bool)ObjectValue; }

        public void SetValue(bool value) { Store(value); }
    }

    /// <summary>A floating point number.</summary>
    public class FndNumberAttribute : FndAttribute
    {
        public FndNumberAttribute() { }

        public FndNumberAttribute(double value) { Store(value); }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.NumberColumnType; } }

        internal override string Kind { get { return "Number"; } }

        public double GetValue(double defaultValue) { return IsNull ? defaultValue : (double)ObjectValue; }

        public void SetValue(double value) { Store(value); }
    }

    /// <summary>A decimal number.</summary>
    public class FndDecimalAttribute : FndAttribute
    {
        public FndDecimalAttribute() { }

        public FndDecimalAttribute(decimal value) { Store(value); }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.NumberColumnType; } }

        internal override string Kind { get { return "Decimal"; } }

        public decimal GetValue(decimal defaultValue) { return IsNull ? defaultValue : (decimal)ObjectValue; }

        public void SetValue(decimal value) { Store(value); }
    }

    /// <summary>An integer number.</summary>
    public class FndIntegerAttribute : FndAttribute
    {
        public FndIntegerAttribute() { }

        public FndIntegerAttribute(long value) { Store(value); }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.NumberColumnType; } }

        internal override string Kind { get { return "Integer"; } }

        public long GetValue(long defaultValue) { return IsNull ? defaultValue : (long)ObjectValue; }

        public void SetValue(long value) { Store(value); }
    }

    /// <summary>A date (the ERP's DATE).</summary>
    public class FndDateAttribute : FndAttribute
    {
        public FndDateAttribute() { }

        public FndDateAttribute(DateTime value) { Store(value); }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.ObjectDateColumnType; } }

        internal override string Kind { get { return "Date"; } }

        public DateTime GetValue(DateTime defaultValue) { return IsNull ? defaultValue : (DateTime)ObjectValue; }

        public void SetValue(DateTime value) { Store(value); }
    }

    /// <summary>A date and time.</summary>
    public class FndTimeStampAttribute : FndAttribute
    {
        public FndTimeStampAttribute() { }

        public FndTimeStampAttribute(DateTime value) { Store(value); }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.TimeStampColumnType; } }

        internal override string Kind { get { return "TimeStamp"; } }

        public DateTime GetValue(DateTime defaultValue) { return IsNull ? defaultValue : (DateTime)ObjectValue; }

        public void SetValue(DateTime value) { Store(value); }
    }

    /// <summary>Binary data.</summary>
    public class FndBinaryAttribute : FndAttribute
    {
        public FndBinaryAttribute() { }

        public FndBinaryAttribute(byte[] value) { Store(value); }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.BinaryColumnType; } }

        internal override string Kind { get { return "Binary"; } }

        public byte[] GetValue() { return (byte[])ObjectValue; }

        public void SetValue(byte[] value) { Store(value); }
    }

    /// <summary>A list of texts.</summary>
    public class FndSimpleArrayAttribute : FndAttribute
    {
        public FndSimpleArrayAttribute() { }

        public FndSimpleArrayAttribute(string[] value) { Store(value); }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.Text; } }

        internal override string Kind { get { return "SimpleArray"; } }

        public string[] GetValue() { return (string[])ObjectValue; }

        public void SetValue(string[] value) { Store(value); }
    }

    /// <summary>A nested record.</summary>
    public class FndAggregateAttribute : FndAttribute
    {
        public FndAggregateAttribute() { }

        public FndAggregateAttribute(FndDataRow value) { Store(value); }

        public FndAggregateAttribute(FndDataColumn column) { Column = column; }

        internal FndDataColumn Column { get; private set; }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.Aggregate; } }

        internal override string Kind { get { return "Aggregate"; } }

        public FndDataRow GetValue() { return (FndDataRow)ObjectValue; }

        public void SetValue(FndDataRow value) { Store(value); }
    }

    /// <summary>A nested table of records.</summary>
    public class FndArrayAttribute : FndAttribute
    {
        public FndArrayAttribute() { }

        public FndArrayAttribute(FndDataTable value) { Store(value); }

        public FndArrayAttribute(FndDataColumn column) { Column = column; }

        internal FndDataColumn Column { get; private set; }

        internal override FndAttributeType ColumnType { get { return FndAttributeType.Array; } }

        internal override string Kind { get { return "Array"; } }

        public FndDataTable GetValue() { return (FndDataTable)ObjectValue; }

        public void SetValue(FndDataTable value) { Store(value); }
    }
}
