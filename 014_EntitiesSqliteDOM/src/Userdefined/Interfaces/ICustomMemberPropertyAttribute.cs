/*
 * Attribute contract naming a target property plus a custom property name and value.
 */
namespace RenriNex.Entities
{
    public interface ICustomMemberPropertyAttribute
    {
        string PropName { get; set; }
        string CustomPropertyName { get; }
        object CustomPropertyValue { get; }
    }
}
