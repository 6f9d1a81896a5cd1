/*
 * Declares an abstract list filter that exposes the grid model it filters and two ways to refresh
 * that grid's items, one of them forced.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public abstract class ListeFilter
    {
        public abstract GridControlModel GridControl { get; }

        public abstract void ForceUpdateItemsSource();
        public abstract void UpdateItemsSource();
    }
}
