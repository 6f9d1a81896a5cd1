/*
 * Frames a content view model with header data read once from the context: the school name, the
 * school year as text, and the licence info as a watermark. The values are copied in the
 * constructor and are not updated afterwards.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;


namespace RenriNex.ValreRix.Basismodul
{
    public class PageInfoViewModel : ContentViewModel
    {
        public PageInfoViewModel(ViewModel owner, BasisItemContext context, ViewModel content) :
            base(owner)
        {
            // Example: 2023 gives "2023/2024" and 0 gives an empty string; with no school year,
            // Info stays unset.
            if (context.Schule.LaufendesSchuljahr is int schuljahr)
                Info = schuljahr != 0 ? $"{schuljahr}/{schuljahr + 1}" : string.Empty;
            Watermark = context.Schule.LizenzInfo;
            Schulname = context.Schule.Schulname;
            Content = content;
        }

        [Remote]
        public string Schulname
        {
            get => Store.Get(() => Schulname);
            set => Store.Set(() => Schulname, value);
        }

        [Remote]
        public string Info
        {
            get => Store.Get(() => Info);
            set => Store.Set(() => Info, value);
        }

        [Remote]
        public string Watermark
        {
            get => Store.Get(() => Watermark);
            set => Store.Set(() => Watermark, value);
        }
    }
}
