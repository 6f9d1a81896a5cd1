/*
 * Base for error rows about one missing field of a student. It holds the student, always reports
 * Fehler, and reads Name and Vorname from the student on each access; subclasses such as the
 * gender, religion, nationality and school-origin rows set Message and add their own editor.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class SimpleSchülerPlausiFehlerViewModel : PlausiFehlerViewModel
    {
        public SimpleSchülerPlausiFehlerViewModel(ViewModel owner, Schüler schüler)
            : base(owner)
        {
            this.Schüler = schüler;
        }

        public Schüler Schüler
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
        public string Name
        {
            get
            {
                return this.Schüler.Name;
            }
        }

        [Remote(Fetch = true)]
        public string Vorname
        {
            get
            {
                return this.Schüler.Vorname;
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
