/*
 * Builds the row for a student whose address cannot be mapped to a municipality, with lookup
 * editors for country, federal state, place and district bound to the student. The constructor
 * picks the message from whether Gemeinde is null at that moment, while FehlerTyp rereads Gemeinde
 * on every access, so the severity can change after the user edits the address but the message
 * text does not.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class GemeindePlausiFehlerViewModel : PlausiFehlerViewModel
    {
        public GemeindePlausiFehlerViewModel(ViewModel owner, Schüler schüler)
            : base(owner)
        {
            this.Schüler = schüler;
            // With no Gemeinde the address counts as incomplete; with a Gemeinde set, the place
            // combination is only flagged as not statistically evaluable.
            if(schüler.Gemeinde == null)
                this.Message = "Adresse des Schülers nicht vollständig angegeben";
            else
                this.Message = "Ort und Ortsteil können statistisch nicht ausgewertet werden."+
                    "Der Schüler wird unter \"Sonstige Gemeinde\" geführt.";
            this.Wohnland = new StammdatenLookupModel<object>(this, schüler, "Wohnland");
            this.Wohnbundesland = new StammdatenLookupModel<object>(this, schüler, "Wohnbundesland");
            this.Ort = new OrtLookupModel(this, schüler);
            this.Ortsteil = new OrtsteilLookupModel(this, schüler);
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
                // A set Gemeinde gives Warnung and null gives Fehler, matching the two messages
                // chosen in the constructor.
                if (this.Schüler.Gemeinde != null)
                    return PlausiFehlerTyp.Warnung;
                else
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

        [Remote(Fetch = true)]
        public StammdatenLookupModel<object> Wohnland
        {
            get;
        }

        [Remote(Fetch = true)]
        public StammdatenLookupModel<object> Wohnbundesland
        {
            get;
        }

        [Remote(Fetch = true)]
        public OrtLookupModel Ort
        {
            get;
        }

        [Remote(Fetch = true)]
        public OrtsteilLookupModel Ortsteil
        {
            get;
        }
    }
}
