using System;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Die Bewegung eines Schülers in einem Schuljahr: seine Klasse (oder, ohne Klasse, seine Klassenstufe),
	/// die Versetzung und die Angaben zur Lernmittelfreiheit (LLS) dieses Schuljahres.
	/// </summary>
	[Serializable]
	[TableName("SchuelerBewegung")]
	public class SchülerBewegung : PersonBewegung
	{
		private Schüler schüler;
		private Klasse klasse;
		private Klassenstufe klassenstufeWennKlasseNull;
		private StammdatenEintrag nichtVersetzt;
		private StammdatenEintrag teilnReligion;

		protected SchülerBewegung()
		{
			this.SchülerChanged += delegate(object sender, EventArgs e) { this.OnPersonChanged(e); };
		}

		public override Person Person
		{
			get { return this.Schüler; }
			set { this.Schüler = (Schüler)value; }
		}

		[ManyToOneMember("FK_SchuelerBewegung_Schueler", ColumnName = "Schueler", Fetch = true)]
		public virtual Schüler Schüler
		{
			get { return schüler; }
			set { Set(() => Schüler, ref schüler, value); }
		}

		public virtual event EventHandler SchülerChanged
		{
			add { Events.AddHandler(() => Schüler, value); }
			remove { Events.RemoveHandler(() => Schüler, value); }
		}

		[ManyToOneMember("FK_SchuelerBewegung_Klasse", ColumnName = "Klasse")]
		public virtual Klasse Klasse
		{
			get { return klasse; }
			set
			{
				var changed = klasse != value;
				Set(() => Klasse, ref klasse, value);
				if (changed && Context != null)
					Context.OnSchülerKlasseOrKlassenstufeChanged(EventArgs.Empty);
			}
		}

		public virtual event EventHandler KlasseChanged
		{
			add { Events.AddHandler(() => Klasse, value); }
			remove { Events.RemoveHandler(() => Klasse, value); }
		}

		/// <summary>Die Klassenstufe eines Schülers ohne Klasse (ohne Wert: Bewerber).</summary>
		[ConvertedColumnMember(typeof(KlassenstufeConverter), ColumnName = "KlassenstufeWennKlasseNull", IsVisible = false)]
		public virtual Klassenstufe KlassenstufeWennKlasseNull
		{
			get { return klassenstufeWennKlasseNull; }
			set { Set(() => KlassenstufeWennKlasseNull, ref klassenstufeWennKlasseNull, value); }
		}

		/// <summary>Die Stufe der Klasse, ohne Klasse die eigene Klassenstufe; setzen ist nur ohne Klasse möglich.</summary>
		[PropertyMember]
		public virtual Klassenstufe Klassenstufe
		{
			get { return Klasse != null ? Klasse.Stufe : KlassenstufeWennKlasseNull; }
			set
			{
				if (Klasse != null)
					throw new InvalidOperationException("Die Klassenstufe eines Schülers in einer Klasse ist die Stufe der Klasse.");
				KlassenstufeWennKlasseNull = value;
				if (Context != null)
					Context.OnSchülerKlasseOrKlassenstufeChanged(EventArgs.Empty);
			}
		}

		public virtual event EventHandler KlassenstufeChanged
		{
			add { Events.AddHandler(() => KlassenstufeWennKlasseNull, value); Events.AddHandler(() => Klasse, value); }
			remove { Events.RemoveHandler(() => KlassenstufeWennKlasseNull, value); Events.RemoveHandler(() => Klasse, value); }
		}

		/// <summary>Die Art der Nichtversetzung ins Schuljahr dieser Bewegung (null: versetzt).</summary>
		[StammdatenEintragMember("Erfolg", DisplayName = "Nicht versetzt")]
		public virtual StammdatenEintrag NichtVersetzt
		{
			get { return nichtVersetzt; }
			set { Set(() => NichtVersetzt, ref nichtVersetzt, value); }
		}

		[StammdatenEintragMember("Religionsunterricht", DisplayName = "Teilnahme am Religionsunterricht")]
		public virtual StammdatenEintrag TeilnReligion
		{
			get { return teilnReligion; }
			set { Set(() => TeilnReligion, ref teilnReligion, value); }
		}

		/// <summary>Nicht versetzt ins Schuljahr dieser Bewegung.</summary>
		public virtual bool IsNichtVersetzt
		{
			get { return NichtVersetzt != null; }
		}

		/// <summary>Der Schüler ist in diesem Schuljahr neu an die Schule gekommen (keine frühere Bewegung).</summary>
		public virtual bool IsNeuzugang
		{
			get { return Schüler != null && Schüler.SchülerBewegungen.All(bew => bew.Schuljahr >= Schuljahr); }
		}

		private bool? fgts, isImportiert;
		private StammdatenEintrag familiensprache, pflichtfremdsprache, freiwilligeFremdsprache, schulischeHerkunftKA05;

		/// <summary>Nimmt an der freiwilligen Ganztagsschule teil.</summary>
		[ColumnMember(DisplayName = "FGTS")]
		public virtual bool? FGTS
		{
			get { return fgts; }
			set { Set(() => FGTS, ref fgts, value); }
		}

		/// <summary>Die Bewegung wurde beim Schülerimport angelegt.</summary>
		[ColumnMember(IsVisible = false)]
		public virtual bool? IsImportiert
		{
			get { return isImportiert; }
			set { Set(() => IsImportiert, ref isImportiert, value); }
		}

		[StammdatenEintragMember("Familiensprache")]
		public virtual StammdatenEintrag Familiensprache
		{
			get { return familiensprache; }
			set { Set(() => Familiensprache, ref familiensprache, value); }
		}

		[StammdatenEintragMember("Fremdsprache")]
		public virtual StammdatenEintrag Pflichtfremdsprache
		{
			get { return pflichtfremdsprache; }
			set { Set(() => Pflichtfremdsprache, ref pflichtfremdsprache, value); }
		}

		[StammdatenEintragMember("Fremdsprache", DisplayName = "Freiwillige Fremdsprache")]
		public virtual StammdatenEintrag FreiwilligeFremdsprache
		{
			get { return freiwilligeFremdsprache; }
			set { Set(() => FreiwilligeFremdsprache, ref freiwilligeFremdsprache, value); }
		}

		/// <summary>Die schulische Herkunft (Statistik, Klassenstufe 1 bis 4).</summary>
		[StammdatenEintragMember("SchulischeHerkunftKA05", DisplayName = "Schulische Herkunft")]
		public virtual StammdatenEintrag SchulischeHerkunftKA05
		{
			get { return schulischeHerkunftKA05; }
			set { Set(() => SchulischeHerkunftKA05, ref schulischeHerkunftKA05, value); }
		}

		public virtual event EventHandler SchulischeHerkunftChanged;

		/// <summary>Meldet, dass sich die schulische Herkunft des Schülers geändert hat.</summary>
		public virtual void RaiseSchulischeHerkunftChanged()
		{
			SafeHelper.InvokeSafe(SchulischeHerkunftChanged, this);
		}

		#region Lernmittelfreiheit (LLS)

		private bool? llsTeilnahme, llsIntegration, llsBezahlt, llsFörderberechtigt, llsLöschverbot, llsSchulwechsel;
		private string llsBemerkung, llsBemerkung2, llsKassenzeichen, llsBemerkungSchuljahr;
		private DateTime? llsBezahldatum;

		[ColumnMember(DisplayName = "LLS Teilnahme")]
		public virtual bool? LLS_Teilnahme
		{
			get { return llsTeilnahme; }
			set { Set(() => LLS_Teilnahme, ref llsTeilnahme, value); }
		}

		[ColumnMember(DisplayName = "LLS Integration")]
		public virtual bool? LLSIntegration
		{
			get { return llsIntegration; }
			set { Set(() => LLSIntegration, ref llsIntegration, value); }
		}

		[ColumnMember(DisplayName = "LLS bezahlt")]
		public virtual bool? LLSBezahlt
		{
			get { return llsBezahlt; }
			set { Set(() => LLSBezahlt, ref llsBezahlt, value); }
		}

		[ColumnMember(ColumnName = "LLSFoerderberechtigt", DisplayName = "LLS förderberechtigt")]
		public virtual bool? LLSFörderberechtigt
		{
			get { return llsFörderberechtigt; }
			set { Set(() => LLSFörderberechtigt, ref llsFörderberechtigt, value); }
		}

		[ColumnMember(ColumnName = "LLSLoeschverbot", DisplayName = "LLS Löschverbot")]
		public virtual bool? LLSLöschverbot
		{
			get { return llsLöschverbot; }
			set { Set(() => LLSLöschverbot, ref llsLöschverbot, value); }
		}

		[ColumnMember(DisplayName = "LLS Schulwechsel")]
		public virtual bool? LLSSchulwechsel
		{
			get { return llsSchulwechsel; }
			set { Set(() => LLSSchulwechsel, ref llsSchulwechsel, value); }
		}

		[ColumnMember(500, DisplayName = "LLS Bemerkung")]
		public virtual string LLSBemerkung
		{
			get { return llsBemerkung; }
			set { Set(() => LLSBemerkung, ref llsBemerkung, value); }
		}

		[ColumnMember(500, DisplayName = "LLS Bemerkung 2")]
		public virtual string LLSBemerkung2
		{
			get { return llsBemerkung2; }
			set { Set(() => LLSBemerkung2, ref llsBemerkung2, value); }
		}

		[ColumnMember(50, DisplayName = "LLS Kassenzeichen")]
		public virtual string LLSKassenzeichen
		{
			get { return llsKassenzeichen; }
			set { Set(() => LLSKassenzeichen, ref llsKassenzeichen, value); }
		}

		[ColumnMember(500, DisplayName = "LLS Bemerkung Schuljahr")]
		public virtual string LLSBemerkungSchuljahr
		{
			get { return llsBemerkungSchuljahr; }
			set { Set(() => LLSBemerkungSchuljahr, ref llsBemerkungSchuljahr, value); }
		}

		[ColumnMember(DisplayName = "LLS Bezahldatum")]
		public virtual DateTime? LLSBezahldatum
		{
			get { return llsBezahldatum; }
			set { Set(() => LLSBezahldatum, ref llsBezahldatum, value); }
		}

		/// <summary>Die Bewegung des Schülers im folgenden Schuljahr (Quelle der LLS-Angaben "Follow").</summary>
		public virtual SchülerBewegung FolgendeBewegung
		{
			get { return Schüler?.SchülerBewegungen.FirstOrDefault(bew => bew.Schuljahr == Schuljahr + 1); }
		}

		public virtual bool? LLS_TeilnahmeFollow => FolgendeBewegung?.LLS_Teilnahme;
		public virtual bool? LLSIntegrationFollow => FolgendeBewegung?.LLSIntegration;
		public virtual bool? LLSBezahltFollow => FolgendeBewegung?.LLSBezahlt;
		public virtual bool? LLSFörderberechtigtFollow => FolgendeBewegung?.LLSFörderberechtigt;
		public virtual bool? LLSLöschverbotFollow => FolgendeBewegung?.LLSLöschverbot;
		public virtual bool? LLSSchulwechselFollow => FolgendeBewegung?.LLSSchulwechsel;
		public virtual string LLSKassenzeichenFollow => FolgendeBewegung?.LLSKassenzeichen;
		public virtual string LLSBemerkungSchuljahrFollow => FolgendeBewegung?.LLSBemerkungSchuljahr;
		public virtual DateTime? LLSBezahldatumFollow => FolgendeBewegung?.LLSBezahldatum;

		private int? schulischeHerkunftKA12;
		private bool? sprachförderung;
		private bool? isFreiwilligZurückgetreten;

		/// <summary>Die schulische Herkunft der Nichtversetzten (Statistik, Klassenbogen KA12).</summary>
		[ColumnMember(ColumnName = "SchulischeHerkunftKA12", DisplayName = "Schulische Herkunft (Nichtversetzte)", IsVisible = false)]
		public virtual int? SchulischeHerkunftKA12Wert
		{
			get { return schulischeHerkunftKA12; }
			set { Set(() => SchulischeHerkunftKA12Wert, ref schulischeHerkunftKA12, value); }
		}

		public virtual SchulischeHerkunftKA12 SchulischeHerkunftKA12
		{
			get { return (SchulischeHerkunftKA12)(schulischeHerkunftKA12 ?? 0); }
			set { SchulischeHerkunftKA12Wert = (int)value; }
		}

		[ColumnMember(ColumnName = "Sprachfoerderung", DisplayName = "Sprachförderung")]
		public virtual bool? Sprachförderung
		{
			get { return sprachförderung; }
			set { Set(() => Sprachförderung, ref sprachförderung, value); }
		}

		[ColumnMember(ColumnName = "IsFreiwilligZurueckgetreten", DisplayName = "Freiwillig zurückgetreten")]
		public virtual bool? FreiwilligZurückgetreten
		{
			get { return isFreiwilligZurückgetreten; }
			set { Set(() => FreiwilligZurückgetreten, ref isFreiwilligZurückgetreten, value); }
		}

		public virtual bool IsFreiwilligZurückgetreten => isFreiwilligZurückgetreten == true;

		/// <summary>Die Fremdsprachen des Schülers in diesem Schuljahr.</summary>
		[OneToManyMember("FK_Fremdsprache_SchuelerBewegung")]
		public virtual ItemCollection<Fremdsprache> Fremdsprachen
		{
			get { return fremdsprachen; }
		}
		private readonly ItemCollection<Fremdsprache> fremdsprachen = new ItemCollection<Fremdsprache>();

		/// <summary>Die Klasseneinteilung der Klassenstufe in diesem Schuljahr.</summary>
		public virtual Klasseneinteilung Klasseneinteilung => Context.GetKlasseneinteilung(Klassenstufe, Schuljahr.Value);

		#endregion
	}
}
