/*
 * Declares Table, a change-notifying model with no properties of its own.
 */
namespace Bravatec.Core.Models.Sql.Tables.Sys
{
    public class Table : NotifyChangedProperty
    {
    }
}
