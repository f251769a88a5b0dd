/*
 * Declares User_Attribute, a change-notifying model with no properties of its own.
 */
namespace Bravatec.Core.Models.Sql.Tables
{
    public class User_Attribute : NotifyChangedProperty
    {
    }
}
