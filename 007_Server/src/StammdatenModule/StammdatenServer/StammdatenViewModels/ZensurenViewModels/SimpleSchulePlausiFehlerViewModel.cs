/*
 * Base for error rows about one missing field of a school, holding the school and always reporting
 * Fehler. Unlike the student base it exposes no name, only a Message, which subclasses such as the
 * school number row set.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class SimpleSchulePlausiFehlerViewModel : PlausiFehlerViewModel
    {
        public SimpleSchulePlausiFehlerViewModel(ViewModel owner, Schule schule)
            : base(owner)
        {
            this.Schule = schule;
        }

        public Schule Schule
        {
            get;
        }

        [Remote(Fetch = true)]
        public override PlausiFehlerTyp FehlerTyp
        {
            get
            {
                return PlausiFehlerTyp.Fehler;
            }
        }

        [Remote(Fetch = true)]
        public string Message
        {
            get;
            set;
        }
    }
}
