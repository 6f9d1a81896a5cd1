namespace RenriNex.Entities
{
    /// <summary>
    /// Common constants for all entity modules.
    /// </summary>
    public class EntityConsts
    {
        /// <summary>
        /// When the container contains elements of a type which contain members of type object, the property of the wrapper is called that
        /// holds the value of the member.
        /// For example the wrapper type ItemBaseIdObjectValue contains the property ObjectValue.
        /// </summary>
        public const char PropertySeparator = '_';
        /// <summary>
        /// The name of some tables.
        /// </summary>
        public const string This = "This";
    }
}
