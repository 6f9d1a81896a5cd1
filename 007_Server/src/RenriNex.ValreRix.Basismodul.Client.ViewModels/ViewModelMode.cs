namespace RenriNex.ValreRix.Basismodul
{
    public enum ViewModelMode
    {
        Ansicht,
        Neu,
        Teil,
        NoLinks
    }
}
