namespace RenriNex.Remoting
{
    /// <summary>
    /// Wert-Definition diskreter Typen wie numerische Datentypen als auch String und DateTime, sind alle in der Lage ihren Wert nach json zu serialsieren.
    /// </summary>
    public interface IValueDefinition
    {
        /// <summary>
        /// Wert.
        /// </summary>
        object GetValue();
    }
}
