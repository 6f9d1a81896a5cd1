using System;
using System.IO;
using System.Linq;
using System.Net;
using RenriNex.Entities;
using RenriNex.Licensing;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Die Schule, zugleich der Mandant, dem die Daten gehören, mit ihrem Lizenzstand (<see cref="ILizenz"/>).
    /// </summary>
    [Serializable]
    [TableName("Schule")]
    public class Schule : BasisItem, IStandardConstructable, ILizenz
    {
        /// <summary>
        /// Die Adresse des Lizenzservers (eine Einstellung: appSettings "UriLicenseBase"); ohne sie wird keine Lizenz geladen.
        /// </summary>
        public static Uri UriLicenseBase { get; set; } =
            System.Configuration.ConfigurationManager.AppSettings["UriLicenseBase"] is string uri && uri.Length > 0 ? new Uri(uri) : null;

        private string schulname;
        private StammdatenEintrag schulnummer;
        private readonly Adresse adresse = new Adresse();
        private int? laufendesSchuljahr;
        private Lehrer rektor;
        private Lehrer konrektor;
        private Verwaltungsmitarbeiter sekretariat;
        private Verwaltungsmitarbeiter hausmeister;
        private string serial;
        private string llsSchuleId;
        private string guid;
        private string lizenznehmer;
        private int? schuljahr;
        private bool? isDemo;
        private string signatur;
        private string signatur2;
        private bool? isMandantenfaehig;
        private bool? isSaarbruecken;
        private bool? isActivationPending;
        private readonly ItemCollection<User> users = new ItemCollection<User>();
        private string schulname2;
        private FgtsTyp? fgtsTyp;
        private int? dsLoeschjahr;
        private Arzt notfallmediziner;
        private decimal? llsLeihentgelt;
        private Bitmap briefkopfBitmap = new Bitmap();
        private Bitmap fusszeileBitmap = new Bitmap();

        [ColumnMember(100)]
        public virtual string Schulname
        {
            get { return schulname; }
            set { Set(() => Schulname, ref schulname, value); }
        }

        [StammdatenEintragMember("Schulnummer")]
        public virtual StammdatenEintrag Schulnummer
        {
            get { return schulnummer; }
            set { Set(() => Schulnummer, ref schulnummer, value); }
        }

        [CompositionMember("fkSchuleAdresse")]
        public virtual Adresse Adresse
        {
            get { return adresse; }
        }

        /// <summary>Das Schuljahr, in dem die Schule arbeitet (Jahr seines Beginns).</summary>
        [ColumnMember]
        public virtual int? LaufendesSchuljahr
        {
            get { return laufendesSchuljahr; }
            set { Set(() => LaufendesSchuljahr, ref laufendesSchuljahr, value); }
        }

        public virtual int? LaufendesSchuljahrPlus1
        {
            get { return LaufendesSchuljahr + 1; }
        }

        public virtual event EventHandler LaufendesSchuljahrChanged
        {
            add { Events.AddHandler(() => LaufendesSchuljahr, value); }
            remove { Events.RemoveHandler(() => LaufendesSchuljahr, value); }
        }

        /// <summary>Die Kennung der Schule beim Export der Lernmittelfreiheit (LLS).</summary>
        [ColumnMember(20, DisplayName = "LLS Schul-ID")]
        public virtual string LLS_Schule_ID
        {
            get { return llsSchuleId; }
            set { Set(() => LLS_Schule_ID, ref llsSchuleId, value); }
        }

        [ManyToOneMember("FK_Schule_Rektor", ColumnName = "Rektor")]
        public virtual Lehrer Rektor
        {
            get { return rektor; }
            set { Set(() => Rektor, ref rektor, value); }
        }

        [ManyToOneMember("FK_Schule_Konrektor", ColumnName = "Konrektor")]
        public virtual Lehrer Konrektor
        {
            get { return konrektor; }
            set { Set(() => Konrektor, ref konrektor, value); }
        }

        [ManyToOneMember("FK_Schule_Sekretariat", ColumnName = "Sekretariat")]
        public virtual Verwaltungsmitarbeiter Sekretariat
        {
            get { return sekretariat; }
            set { Set(() => Sekretariat, ref sekretariat, value); }
        }

        [ManyToOneMember("FK_Schule_Hausmeister", ColumnName = "Hausmeister")]
        public virtual Verwaltungsmitarbeiter Hausmeister
        {
            get { return hausmeister; }
            set { Set(() => Hausmeister, ref hausmeister, value); }
        }

        /// <summary>Die Benutzer, die mit diesem Mandanten arbeiten.</summary>
        [ManyToManyMember("FK_USERSCHULE_SCHULE", "FK_USERSCHULE_USER", "UserSchule", IsInverse = true)]
        public virtual ItemCollection<User> Users
        {
            get { return users; }
        }

        #region Lizenz

        /// <summary>Die Seriennummer, mit der die Lizenz beim Lizenzserver geladen wird.</summary>
        [ColumnMember(50)]
        public virtual string Serial
        {
            get { return serial; }
            set { Set(() => Serial, ref serial, value); }
        }

        [ColumnMember(36, ColumnName = "Guid", IsVisible = false)]
        public virtual string GuidText
        {
            get { return guid; }
            set { Set(() => GuidText, ref guid, value); }
        }

        public virtual Guid? Guid
        {
            get { return guid == null ? (Guid?)null : new Guid(guid); }
            set { GuidText = value?.ToString(); }
        }

        [ColumnMember(200)]
        public virtual string Lizenznehmer
        {
            get { return lizenznehmer; }
            set { Set(() => Lizenznehmer, ref lizenznehmer, value); }
        }

        /// <summary>Das letzte Schuljahr, für das die Lizenz gilt.</summary>
        [ColumnMember]
        public virtual int? Schuljahr
        {
            get { return schuljahr; }
            set { Set(() => Schuljahr, ref schuljahr, value); }
        }

        [ColumnMember]
        public virtual bool? IsDemo
        {
            get { return isDemo; }
            set { Set(() => IsDemo, ref isDemo, value); }
        }

        [ColumnMember(500, IsVisible = false)]
        public virtual string Signatur
        {
            get { return signatur; }
            set { Set(() => Signatur, ref signatur, value); }
        }

        [ColumnMember(500, IsVisible = false)]
        public virtual string Signatur2
        {
            get { return signatur2; }
            set { Set(() => Signatur2, ref signatur2, value); }
        }

        [ColumnMember]
        public virtual bool? IsMandantenfaehig
        {
            get { return isMandantenfaehig; }
            set { Set(() => IsMandantenfaehig, ref isMandantenfaehig, value); }
        }

        [ColumnMember]
        public virtual bool? IsSaarbruecken
        {
            get { return isSaarbruecken; }
            set { Set(() => IsSaarbruecken, ref isSaarbruecken, value); }
        }

        /// <summary>Zweite Zeile des Schulnamens.</summary>
        [ColumnMember(100)]
        public virtual string Schulname2
        {
            get { return schulname2; }
            set { Set(() => Schulname2, ref schulname2, value); }
        }

        /// <summary>Die Form der Ganztagsschule (FGTS).</summary>
        [ConvertedColumnMember(typeof(FgtsTypConverter))]
        public virtual FgtsTyp? FgtsTyp
        {
            get { return fgtsTyp; }
            set { Set(() => FgtsTyp, ref fgtsTyp, value); }
        }

        /// <summary>Datenschutz: Schuljahr, bis zu dem Ehemalige aufbewahrt werden.</summary>
        [ColumnMember]
        public virtual int? DSLoeschjahr
        {
            get { return dsLoeschjahr; }
            set { Set(() => DSLoeschjahr, ref dsLoeschjahr, value); }
        }

        [ManyToOneMember("FK_Schule_Notfallmediziner", ColumnName = "Notfallmediziner")]
        public virtual Arzt Notfallmediziner
        {
            get { return notfallmediziner; }
            set { Set(() => Notfallmediziner, ref notfallmediziner, value); }
        }

        /// <summary>Das Leihentgelt der Lernmittelausleihe (LLS).</summary>
        [ColumnMember]
        public virtual decimal? LLSLeihentgelt
        {
            get { return llsLeihentgelt; }
            set { Set(() => LLSLeihentgelt, ref llsLeihentgelt, value); }
        }

        [CompositionMember("FK_Schule_Briefkopf", Fetch = false)]
        public virtual Bitmap BriefkopfBitmap
        {
            get { return briefkopfBitmap; }
            protected set { briefkopfBitmap = value; }
        }

        [CompositionMember("FK_Schule_Fusszeile", Fetch = false)]
        public virtual Bitmap FusszeileBitmap
        {
            get { return fusszeileBitmap; }
            protected set { fusszeileBitmap = value; }
        }

        /// <summary>Das Bild des Briefkopfs der Formulare.</summary>
        [PropertyMember]
        public virtual Picture Briefkopf => briefkopfBitmap.Blob;

        /// <summary>Das Bild der Fußzeile der Formulare.</summary>
        [PropertyMember]
        public virtual Picture Fusszeile => fusszeileBitmap.Blob;

        public virtual event EventHandler BriefkopfChanged;

        public virtual event EventHandler FusszeileChanged;

        public virtual void LoadBriefkopf(Stream stream)
        {
            briefkopfBitmap.Blob = new Picture(ReadAll(stream));
            BriefkopfChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void RemoveBriefkopf()
        {
            briefkopfBitmap.Blob = null;
            BriefkopfChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void LoadFusszeile(Stream stream)
        {
            fusszeileBitmap.Blob = new Picture(ReadAll(stream));
            FusszeileChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void RemoveFusszeile()
        {
            fusszeileBitmap.Blob = null;
            FusszeileChanged?.Invoke(this, EventArgs.Empty);
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>Der Hinweis, den Ausdrucke ohne gültige Lizenz tragen (sonst null).</summary>
        public virtual string LizenzInfo
        {
            get
            {
                if (IsDemo == true)
                    return "Demoversion";
                return LizenzStatus == LizenzStatus.Expired ? "Lizenz abgelaufen" : null;
            }
        }

        /// <summary>Die Aktivierung (das Laden der Lizenz) steht noch aus.</summary>
        [ColumnMember]
        public virtual bool? IsActivationPending
        {
            get { return isActivationPending; }
            set { Set(() => IsActivationPending, ref isActivationPending, value); }
        }

        /// <summary>
        /// Aktiviert, wenn die Signatur gilt und die Lizenz das laufende Schuljahr umfasst; im Schuljahr danach noch
        /// eine Karenzzeit; sonst abgelaufen.
        /// </summary>
        public virtual LizenzStatus LizenzStatus
        {
            get
            {
                if (Signatur == null || !this.IsSignaturValid() || !Schuljahr.HasValue)
                    return LizenzStatus.Expired;
                var laufendes = LaufendesSchuljahr ?? Context.BundeslandInfo.GetSchuljahrByDate(DateTime.Today);
                if (laufendes <= Schuljahr.Value)
                    return LizenzStatus.Activated;
                if (laufendes == Schuljahr.Value + 1)
                    return LizenzStatus.PeriodOfGrace;
                return LizenzStatus.Expired;
            }
        }

        /// <summary>Die Lizenz läuft ab (Karenzzeit).</summary>
        public virtual bool IsActivationExpiring
        {
            get { return LizenzStatus == LizenzStatus.PeriodOfGrace; }
        }

        /// <summary>Mehrere Mandanten sind nur mit einer gültigen mandantenfähigen Lizenz erlaubt.</summary>
        public virtual bool IsMandantenfaehigValid
        {
            get { return IsMandantenfaehig == true && Signatur2 != null && this.IsSignaturValid(); }
        }

        /// <summary>
        /// Lädt die Lizenz der Seriennummer vom Lizenzserver (<see cref="UriLicenseBase"/>) und übernimmt sie, wenn ihre Signatur gilt.
        /// </summary>
        public virtual void DownloadAndInstallLicense()
        {
            if (UriLicenseBase == null)
                throw new InvalidOperationException("Es ist kein Lizenzserver eingestellt (UriLicenseBase).");
            string text;
            using (var client = new WebClient())
                text = client.DownloadString(new Uri(UriLicenseBase, "license.php?serial=" + Uri.EscapeDataString(Serial ?? string.Empty)));
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, text);
                var license = License.Load(file);
                if (license == null || !license.IsSignaturValid())
                    throw new InvalidOperationException("Die geladene Lizenz ist ungültig.");
                license.CopyTo(this);
            }
            finally
            {
                File.Delete(file);
            }
        }

        #endregion

        public override string ToString()
        {
            return Schulname ?? string.Empty;
        }
    }
}
