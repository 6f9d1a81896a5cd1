using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenriNex.Entities;
using RenriNex.Licensing;
using RenriNex.WebHelper;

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
        /// Die Adresse des Lizenzservers (Lizenzen, Aktivierungsanfragen).
        /// </summary>
        public static readonly Uri UriLicenseBase = new Uri("https://licenses.example/lizenzen/schule/");

        private string schulname;
        private string schulname2;
        private Institution notfallmediziner;
        private string krankenhausName;
        private string krankenhausTelefon;
        private FgtsTyp? fgtsTyp;
        private int? dsLoeschjahr;
        private DateTime? dbCreationDate;
        private int? activationEmailRetryCount;
        private decimal? llsLeihentgelt;
        private Bitmap briefkopfBitmap = new Bitmap();
        private Bitmap fusszeileBitmap = new Bitmap();
        private StammdatenEintrag schulnummer;
        private Adresse adresse = new Adresse();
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

        [ColumnMember(100)]
        public virtual string Schulname
        {
            get { return schulname; }
            set { Set(() => Schulname, ref schulname, value); }
        }

        [ColumnMember(100)]
        public virtual string Schulname2
        {
            get { return schulname2; }
            set { Set(() => Schulname2, ref schulname2, value); }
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
            protected set { adresse = value; }
        }

        /// <summary>Das Schuljahr, in dem die Schule arbeitet (Jahr seines Beginns).</summary>
        [ColumnMember]
        public virtual int? LaufendesSchuljahr
        {
            get { return laufendesSchuljahr; }
            set { Set(() => LaufendesSchuljahr, ref laufendesSchuljahr, value); }
        }

        [PropertyMember]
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

        [ManyToOneMember("FK_Schule_Notfallmediziner", ColumnName = "Notfallmediziner")]
        public virtual Institution Notfallmediziner
        {
            get { return notfallmediziner; }
            set { Set(() => Notfallmediziner, ref notfallmediziner, value); }
        }

        [ColumnMember(100)]
        public virtual string KrankenhausName
        {
            get { return krankenhausName; }
            set { Set(() => KrankenhausName, ref krankenhausName, value); }
        }

        [ColumnMember(50)]
        public virtual string KrankenhausTelefon
        {
            get { return krankenhausTelefon; }
            set { Set(() => KrankenhausTelefon, ref krankenhausTelefon, value); }
        }

        /// <summary>Die Form der Ganztagsschule.</summary>
        [ConvertedColumnMember(typeof(FgtsTypConverter), ColumnName = "FgtsTyp")]
        public virtual FgtsTyp? FgtsTyp
        {
            get { return fgtsTyp; }
            set { Set(() => FgtsTyp, ref fgtsTyp, value); }
        }

        /// <summary>Nach wie vielen Schuljahren die Daten ehemaliger Schüler gelöscht werden (Datenschutz).</summary>
        [ColumnMember(DisplayName = "Löschfrist (Schuljahre)")]
        public virtual int? DSLoeschjahr
        {
            get { return dsLoeschjahr; }
            set { Set(() => DSLoeschjahr, ref dsLoeschjahr, value); }
        }

        [ColumnMember(IsVisible = false)]
        public virtual DateTime? DbCreationDate
        {
            get { return dbCreationDate; }
            set { Set(() => DbCreationDate, ref dbCreationDate, value); }
        }

        [ColumnMember(IsVisible = false)]
        public virtual int? ActivationEmailRetryCount
        {
            get { return activationEmailRetryCount; }
            set { Set(() => ActivationEmailRetryCount, ref activationEmailRetryCount, value); }
        }

        /// <summary>Das Leihentgelt der Lernmittelfreiheit (LLS).</summary>
        [ColumnMember(DisplayName = "LLS Leihentgelt")]
        public virtual decimal? LLSLeihentgelt
        {
            get { return llsLeihentgelt; }
            set { Set(() => LLSLeihentgelt, ref llsLeihentgelt, value); }
        }

        /// <summary>Das folgende Schuljahr, voll geschrieben (z.B. 2025/2026).</summary>
        [PropertyMember]
        public virtual string SchuljahrPlus1
        {
            get { return LaufendesSchuljahrPlus1.HasValue ? string.Format("{0}/{1}", LaufendesSchuljahrPlus1, LaufendesSchuljahrPlus1 + 1) : null; }
        }

        #region Briefkopf und Fußzeile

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

        /// <summary>Das Bild des Briefkopfs der Formulare (null: keins).</summary>
        [PropertyMember]
        public virtual Picture Briefkopf
        {
            get { return BriefkopfBitmap.Blob; }
        }

        /// <summary>Das Bild der Fußzeile der Formulare (null: keins).</summary>
        [PropertyMember]
        public virtual Picture Fusszeile
        {
            get { return FusszeileBitmap.Blob; }
        }

        /// <summary>Liest das Bild des Briefkopfs (Bilddatei) aus dem Stream.</summary>
        public virtual void LoadBriefkopf(Stream stream)
        {
            BriefkopfBitmap.Blob = ReadPicture(stream);
        }

        public virtual void LoadFusszeile(Stream stream)
        {
            FusszeileBitmap.Blob = ReadPicture(stream);
        }

        public virtual void RemoveBriefkopf()
        {
            BriefkopfBitmap.Blob = null;
        }

        public virtual void RemoveFusszeile()
        {
            FusszeileBitmap.Blob = null;
        }

        private static Picture ReadPicture(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return new Picture(memory.ToArray());
            }
        }

        #endregion

        #region Mandant kopieren und löschen

        /// <summary>Alle Datensätze dieses Mandanten (ohne die Schule selbst).</summary>
        private List<BasisItem> GetMandantItems(ItemContextTransaction<BasisItemContext> tx)
        {
            var query = typeof(Schule).GetMethod(nameof(QueryMandantItems), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            return ItemMetadata.GetMetadata(typeof(Anchor).Assembly).ManagedTypes
                .Where(type => typeof(BasisItem).IsAssignableFrom(type) && !type.IsAbstract
                               && type != typeof(Schule) && type != typeof(User) && type != typeof(Global))
                .SelectMany(type => (IEnumerable<BasisItem>)query.MakeGenericMethod(type).Invoke(null, new object[] { tx, Id }))
                .Distinct()
                .ToList();
        }

        private static IEnumerable<BasisItem> QueryMandantItems<T>(ItemContextTransaction<BasisItemContext> tx, int id)
            where T : BasisItem
        {
            return tx.QueryDirect<T>().Where(item => item.Mandant.Id == id).ToList();
        }

        /// <summary>
        /// Kopiert die Schule mit allen Daten des Mandanten in die Datenbank von <paramref name="txDst"/> und liefert die neue Schule.
        /// Die Benutzer kopiert <see cref="User.CopyTo"/>.
        /// </summary>
        public virtual Schule CopyTo(ItemContextTransaction<BasisItemContext> txSrc, ItemContextTransaction<BasisItemContext> txDst, IProgressInfo progressInfo)
        {
            var items = GetMandantItems(txSrc);
            items.Insert(0, this);
            // Teile, die keinem Mandanten zugeordnet sind (z.B. die Adresse der Schule)
            for (int i = 0; i < items.Count; i++)
                foreach (var composition in items[i].ItemType.MemberDescriptions.OfType<CompositionMemberDescription>())
                    if (composition.PropInfo.GetValue(items[i], null) is BasisItem teil && !items.Contains(teil))
                        items.Add(teil);
            var mapping = new Dictionary<ItemBase, ItemBase>();
            foreach (var item in items)
                mapping.Add(item, (ItemBase)txDst.Context.CreateDirect(item.ItemType.Type));

            var schuleDst = (Schule)mapping[this];
            var steps = progressInfo.CreateSteps(2);
            // erst die Werte und Verweise aller Datensätze, dann die Collections (deren Sichten die Verweise lesen)
            foreach (var toMany in new[] { false, true })
            {
                steps.ReportStepBegin(toMany ? "Zuordnungen" : "Datensätze");
                foreach (var item in items)
                {
                    var itemDst = (BasisItem)mapping[item];
                    foreach (var member in item.ItemType.MemberDescriptions.Where(m => m is IToManyMemberDescription == toMany && !(item == this && m.PropName == nameof(Users))))
                        member.CopyItem(item, itemDst, mapping);
                    if (item.Mandant != null)
                        itemDst.Mandant = schuleDst;
                }
            }
            return schuleDst;
        }

        /// <summary>Löscht die Schule mit allen Daten des Mandanten.</summary>
        public virtual void DeleteWithProgress(IProgressInfo progressInfo)
        {
            using (var tx = Context.BeginTransaction())
            {
                var items = GetMandantItems(tx);
                var steps = progressInfo.CreateSteps(items.Count + 1);
                var deleted = new HashSet<ItemBase>();
                foreach (var item in items)
                {
                    steps.ReportStepBegin(item.ToString());
                    item.Deleted += (sender, e) => deleted.Add((ItemBase)sender);
                }
                foreach (var item in items.Where(item => !deleted.Contains(item)).ToList())
                    if (!deleted.Contains(item))
                        item.Delete();
                steps.ReportStepBegin(ToString());
                Delete();
            }
        }

        #endregion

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

        /// <summary>Die Aktivierung (das Laden der Lizenz) steht noch aus.</summary>
        [ColumnMember]
        public virtual bool? IsActivationPending
        {
            get { return isActivationPending; }
            set { Set(() => IsActivationPending, ref isActivationPending, value); }
        }

        /// <summary>
        /// Aktiviert, wenn die Signatur gilt und die Lizenz das laufende Schuljahr umfasst (nicht früher als das
        /// Schuljahr von heute); im Schuljahr danach noch eine Karenzzeit; sonst abgelaufen.
        /// </summary>
        public virtual LizenzStatus LizenzStatus
        {
            get
            {
                if (Signatur == null || !this.IsSignaturValid() || !Schuljahr.HasValue)
                    return LizenzStatus.Expired;
                var heute = Context.BundeslandInfo.GetSchuljahrByDate(DateTime.Today);
                var laufendes = Math.Max(LaufendesSchuljahr ?? heute, heute);
                if (laufendes <= Schuljahr.Value)
                    return LizenzStatus.Activated;
                if (laufendes == Schuljahr.Value + 1)
                    return LizenzStatus.PeriodOfGrace;
                return LizenzStatus.Expired;
            }
        }

        /// <summary>Lizenznehmer und Lizenzstand, zur Anzeige.</summary>
        public virtual string LizenzInfo
        {
            get { return IsDemo == true ? "Demoversion" : string.Format("Lizenziert für {0} bis Schuljahr {1}/{2}", Lizenznehmer, Schuljahr, Schuljahr + 1); }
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
            string text;
            using (var client = WebRequestFactory.CreateWebClient())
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
