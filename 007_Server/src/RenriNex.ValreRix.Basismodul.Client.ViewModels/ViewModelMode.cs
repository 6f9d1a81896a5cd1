/*
 * Four distinct modes. View, Edit and Bearbeiten are aliases equal to Ansicht, value 0.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public enum ViewModelMode
    {
        Ansicht,
        Neu,
        Teil,
        NoLinks,
        View = Ansicht,
        Edit = Ansicht,
        Bearbeiten = Ansicht,
    }
}
