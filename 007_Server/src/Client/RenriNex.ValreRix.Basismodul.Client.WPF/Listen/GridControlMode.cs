/*
 * Declares three grid control modes: Layout, Daten and Auswahl.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public enum GridControlMode
    {
        Layout,
        Daten,
        Auswahl
    }
}
