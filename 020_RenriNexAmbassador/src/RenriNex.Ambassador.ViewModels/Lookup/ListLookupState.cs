namespace RenriNex.ViewModels.Lookup
{
    /// <summary>
    /// Der Zustand eines Nachschlagefelds über eine Eigenschaft, deren Kandidaten das bearbeitete Item liefert.
    /// </summary>
    public class ListLookupState<T, S> : ItemLookupState<T, S>
    {
        public ListLookupState(T editItem, string propertyName)
            : base(editItem, propertyName)
        {
        }
    }
}
