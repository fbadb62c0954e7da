using System;

namespace Weltador.Cloud.ObjectModel
{
    /// <summary>
    /// Marks a property of a <see cref="Resource"/> as a field: a value that is read from and written to the
    /// server (through its column name) and that is sent to the client.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class FieldAttribute : Attribute
    {
        /// <summary>
        /// A field that has no column name of its own.
        /// </summary>
        public FieldAttribute()
        {
        }

        /// <summary>
        /// A field bound to a column.
        /// </summary>
        /// <param name="columnName">Name of the column (view attribute) on the server.</param>
        public FieldAttribute(string columnName)
        {
            ColumnName = columnName;
        }

        /// <summary>
        /// Name of the column (view attribute) on the server.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// The field is not sent to the client.
        /// </summary>
        public bool IgnoreInResult { get; set; }

        /// <summary>
        /// The field is left out of the selects built for the server.
        /// </summary>
        public bool IgnoreInServerCalls { get; set; }

        /// <summary>
        /// The field is left out of the attribute strings sent to the server.
        /// </summary>
        public bool IgnoreInAttr { get; set; }

        /// <summary>
        /// The field is (part of) the primary key.
        /// </summary>
        public bool Key { get; set; }

        /// <summary>
        /// The field is (part of) the key of the parent resource.
        /// </summary>
        public bool ParentKey { get; set; }

        /// <summary>
        /// The field must have a value.
        /// </summary>
        public bool Mandatory { get; set; }

        /// <summary>
        /// The value is owned by the client.
        /// </summary>
        public bool OwnedByClient { get; set; }

        /// <summary>
        /// The value is a key that the client creates until the server has given the real one.
        /// </summary>
        public bool TemporaryClientKey { get; set; }

        /// <summary>
        /// SQL expression that gives the value.
        /// </summary>
        public string SqlExpression { get; set; }

        /// <summary>
        /// Name of the table column, when it differs from <see cref="ColumnName"/>.
        /// </summary>
        public string TableColumnName { get; set; }

        /// <summary>
        /// Name of the parent's column that a <see cref="ParentKey"/> field is bound to.
        /// </summary>
        public string ParentColumnName { get; set; }

        /// <summary>
        /// Expression that tells whether the value may be updated.
        /// </summary>
        public string UpdateAllowedExpression { get; set; }

        /// <summary>
        /// Expression that tells whether the value is mandatory.
        /// </summary>
        public string MandatoryExpression { get; set; }

        /// <summary>
        /// Prompt shown for the field.
        /// </summary>
        public string Prompt { get; set; }

        /// <summary>
        /// Data type of the field.
        /// </summary>
        public DataType DataType { get; set; }

        /// <summary>
        /// Length of the field.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Flags for the client.
        /// </summary>
        public ClientFlags ClientFlags { get; set; }

        /// <summary>
        /// The field holds a list of child resources; set by <see cref="Resource"/> when it reads the fields.
        /// </summary>
        public bool IsListField { get; set; }
    }
}
