// Stand-in for the Weltador.Fnd ERP access provider: the enumerations of its data model.
using System;

namespace Weltador.Fnd.Data
{
    /// <summary>
    /// The type of a column or attribute.
    /// </summary>
    public enum FndAttributeType
    {
        AlphaColumnType,
        NumberColumnType,
        ObjectDateColumnType,
        TimeStampColumnType,
        BinaryColumnType,
        Text,
        Bool,
        Aggregate,
        Array
    }

    /// <summary>
    /// Properties of a column.
    /// </summary>
    [Flags]
    public enum FndColumnProperties
    {
        MandatoryPassed = 1
    }

    /// <summary>
    /// What a row asks the server to do with it.
    /// </summary>
    public enum FndDataRowState
    {
        Unchanged,
        New,
        Modified,
        Removed
    }
}
