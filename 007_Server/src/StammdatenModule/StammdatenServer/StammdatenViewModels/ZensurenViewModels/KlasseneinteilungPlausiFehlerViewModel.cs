/*
 * Warning row stating that a class level has students without a class; it refers to no single
 * student, so it offers no name or editor, only the message.
 */
using System;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class KlasseneinteilungPlausiFehlerViewModel : PlausiFehlerViewModel
    {
        public KlasseneinteilungPlausiFehlerViewModel(ViewModel owner, int klassenstufe)
            : base(owner)
        {
            // For klassenstufe 7 the message ends in "Klassenstufe 7".
            this.Message = String.Format("Es gibt klassenlose Schüler in der Klassenstufe {0}", klassenstufe);
        }

        [Remote(Fetch = true)]
        public override PlausiFehlerTyp FehlerTyp
        {
            get
            {
                return PlausiFehlerTyp.Warnung;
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
