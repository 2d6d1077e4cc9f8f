/*
 * Mapping attributes: [Table("name")] names the table a class is stored in, [PrimaryKey] marks
 * the column that identifies a row.
 */
using System;

namespace Alsanor.Foundation.Sqlite
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }

        public TableAttribute(string name)
        {
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }
}
