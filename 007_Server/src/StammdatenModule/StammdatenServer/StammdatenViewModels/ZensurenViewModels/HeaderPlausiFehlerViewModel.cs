/*
 * Row that only carries a caption and reports FehlerTyp Header; the class statistics check inserts
 * one before each class's errors, with a caption such as "Klasse 5a".
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class HeaderPlausiFehlerViewModel : PlausiFehlerViewModel
    {
        public HeaderPlausiFehlerViewModel(ViewModel owner, string caption)
            : base(owner)
        {
            this.Caption = caption;
        }

        public override PlausiFehlerTyp FehlerTyp
        {
            get
            {
                return PlausiFehlerTyp.Header;
            }
        }

        [Remote(Fetch = true)]
        public string Caption
        {
            get;
            set;
        }
    }
}
