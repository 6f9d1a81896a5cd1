/*
 * Builds the warning row shown when a teacher is recorded as present on no weekday, and lets the
 * user correct it in place. The constructor creates one checkbox model per weekday from Monday to
 * Friday and binds each to the matching property of the teacher's PreviousBewegung object, so
 * ticking a box writes into that object rather than into this view model. Name and Vorname are
 * read from the teacher on every access, while the message text is fixed at construction.
 */
using RenriNex.ViewModels;
using RenriNex.Bind;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class AnwesendPlausiFehlerViewModel : PlausiFehlerViewModel
    {
        public AnwesendPlausiFehlerViewModel(ViewModel owner, Lehrer lehrer)
            : base(owner)
        {
            this.Lehrer = lehrer;
            this.Message = "Lehrer war an keinem Wochentag anwesend. Ist das korrekt?";
            
            // The checkboxes must exist before the binding calls below, which are made on them.
            this.AnwesendMo = new NullableBoolCheckBoxModel(this);
            this.AnwesendDi = new NullableBoolCheckBoxModel(this);
            this.AnwesendMi = new NullableBoolCheckBoxModel(this);
            this.AnwesendDo = new NullableBoolCheckBoxModel(this);
            this.AnwesendFr = new NullableBoolCheckBoxModel(this);

            // PreviousBewegung is read once here, so every binding targets the object held at
            // construction time; the property names are passed as strings and must match that
            // object's properties exactly.
            this.AnwesendMo.BindValue().ToSource(this.Lehrer.PreviousBewegung, "AnwesendMo");
            this.AnwesendDi.BindValue().ToSource(this.Lehrer.PreviousBewegung, "AnwesendDi");
            this.AnwesendMi.BindValue().ToSource(this.Lehrer.PreviousBewegung, "AnwesendMi");
            this.AnwesendDo.BindValue().ToSource(this.Lehrer.PreviousBewegung, "AnwesendDo");
            this.AnwesendFr.BindValue().ToSource(this.Lehrer.PreviousBewegung, "AnwesendFr");
        }
        public Lehrer Lehrer
        {
            get;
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
        public string Name
        {
            get
            {
                return this.Lehrer.Name;
            }
        }

        [Remote(Fetch = true)]
        public string Vorname
        {
            get
            {
                return this.Lehrer.Vorname;
            }
        }

        [Remote(Fetch = true)]
        public string Message
        {
            get;
            set;
        }

        [Remote(Fetch = true)]
        public NullableBoolCheckBoxModel AnwesendMo
        {
            get;
        }

        [Remote(Fetch = true)]
        public NullableBoolCheckBoxModel AnwesendDi
        {
            get;
        }

        [Remote(Fetch = true)]
        public NullableBoolCheckBoxModel AnwesendMi
        {
            get;
        }

        [Remote(Fetch = true)]
        public NullableBoolCheckBoxModel AnwesendDo
        {
            get;
        }

        [Remote(Fetch = true)]
        public NullableBoolCheckBoxModel AnwesendFr
        {
            get;
        }
    }
}
