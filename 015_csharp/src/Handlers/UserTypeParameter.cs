namespace RenriNex.Entities
{
    /// <summary>
    /// The parameters of a <see cref="ContextConvertedColumnUserType{T}"/> in the mapping.
    /// </summary>
    public class UserTypeParameter
    {
        public string Parameter { get; set; }
    }
}
