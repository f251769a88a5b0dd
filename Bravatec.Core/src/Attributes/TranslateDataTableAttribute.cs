using System;

namespace Bravatec.Core.Attributes
{
    /// <summary>
    /// Names the DataTable column a property is read from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TranslateDataTableAttribute : Attribute
    {
        public TranslateDataTableAttribute(string columnName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; }
    }
}
