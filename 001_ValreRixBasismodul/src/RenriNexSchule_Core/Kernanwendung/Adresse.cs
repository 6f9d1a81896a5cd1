/*
 * Address entity that keeps street and house number together in the single Strasse column.
 * StrasseOhneHausnummer and Hausnummer are derived by splitting it with a regex, and both setters
 * write back only through Strasse. Init hooks the Changed events of Strasse, PLZ and Ort so they
 * also raise the events of the derived properties Adresszeile, StrasseOhneHausnummer and
 * Hausnummer. The Assign overloads copy only the street, postcode and place fields. AdresseKernExt
 * judges emptiness from those same four parts.
 */
using System;
using System.Text.RegularExpressions;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[TableName("Adresse")]
	public class Adresse : BasisItem, IAdresseKern
	{
		///<summary>Straße und Hausnummer</summary>
		private string strasse;
		///<summary>Postleitzahl</summary>
		private string plz;
		///<summary>Ort</summary>
		private string ort;
		///<summary>Ortsteil</summary>
		private string ortsteil;
		private string land_Bundesland;
		private string telefonPrivat;
		private string telefonGeschaeftlich;
		private string mobiltelefon;
		private string fax;
		private string email;
		private string internet;
		
		public Adresse() {}

		/// <summary>
		/// Must run before derived-property subscribers rely on change notices, since these
		/// handlers are the only place the plain events of the derived properties fire.
		/// </summary>
		protected override void Init()
		{
			base.Init();

			StrasseChanged += (sender, e) => {
				this.AdresszeileChanged?.Invoke(this, EventArgs.Empty);
				this.StrasseOhneHausnummerChanged?.Invoke(this, EventArgs.Empty);
				this.HausnummerChanged?.Invoke(this, EventArgs.Empty);
			};

			OrtChanged += (sender, e) => {
				this.AdresszeileChanged?.Invoke(this, EventArgs.Empty);
			};

			PLZChanged += (sender, e) => {
				this.AdresszeileChanged?.Invoke(this, EventArgs.Empty);
			};
		}

		[ColumnMember(50, IsVisible = false, DisplayName="Straße")]
		public virtual string Strasse
		{
			get { return strasse; }
			set { this.Set(() => Strasse, ref this.strasse, value); }
		}
		public virtual event EventHandler StrasseChanged
		{
			add { Events.AddHandler(() => Strasse, value); }
			remove { Events.RemoveHandler(() => Strasse, value); }
		}

		/// <summary>
		/// Sets the street part while keeping the current house number unless the new value brings
		/// its own. Example: Strasse "Hauptstr. 12", set "Ringweg", gives "Ringweg 12". Set
		/// "Ringweg 3" instead and it gives "Ringweg 3".
		/// </summary>
		[PropertyMember(DisplayName = "Straße ohne Hausnummer")]
		public virtual string StrasseOhneHausnummer
		{
			get { return SplitStrasse(strasse).Strasse; }
			set
			{
				var (strasse, _, hausnummer) = SplitStrasse(value);
				var completeHouseNo = this.Hausnummer;
				if(!string.IsNullOrEmpty(hausnummer))
				{
					completeHouseNo = hausnummer;
				}

				// Writes only when something differs, so an unchanged value raises no Strasse
				// change and no derived events.
				if(StrasseOhneHausnummer != strasse || this.Hausnummer != completeHouseNo)
				{
					this.Strasse = strasse + (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(completeHouseNo) ? "" : " ") + completeHouseNo;
				}
			}
		}
		public virtual event EventHandler StrasseOhneHausnummerChanged;

		/// <summary>
		/// Replaces only the number and keeps the street part. Example: "Hauptstr. 12" with value
		/// "14" gives "Hauptstr. 14", and an empty value leaves "Hauptstr." without a trailing
		/// space.
		/// </summary>
		[PropertyMember]
		public virtual string Hausnummer
		{
            get { return SplitStrasse(strasse).Hausnummer; }
			set
			{
				if(this.Hausnummer != value)
				{
					var (strasse, _, _) = SplitStrasse(this.Strasse);
					this.Strasse = strasse + (string.IsNullOrEmpty(strasse) || string.IsNullOrEmpty(value) ? "" : " ") + value;
				}
			}
		}
		public virtual event EventHandler HausnummerChanged;

		[ColumnMember(10, IsVisible = false)]
		public virtual string PLZ
		{
			get { return plz; }
			set { this.Set(() => PLZ, ref this.plz, value); }
		}
		public virtual event EventHandler PLZChanged
		{
			add { Events.AddHandler(() => PLZ, value); }
			remove { Events.RemoveHandler(() => PLZ, value); }
		}

		[ColumnMember(50, IsVisible = false)]
		public virtual string Ort
		{
			get { return ort; }
			set { this.Set(() => Ort, ref this.ort, value); }
		}
		public virtual event EventHandler OrtChanged
		{
			add { Events.AddHandler(() => Ort, value); }
			remove { Events.RemoveHandler(() => Ort, value); }
		}

		[ColumnMember(50, IsVisible = false)]
		public virtual string Ortsteil
		{
			get { return ortsteil; }
			set { this.Set(() => Ortsteil, ref this.ortsteil, value); }
		}
		public virtual event EventHandler OrtsteilChanged
		{
			add { Events.AddHandler(() => Ortsteil, value); }
			remove { Events.RemoveHandler(() => Ortsteil, value); }
		}

		[ColumnMember(50, DisplayName="Bundesland/Land")]
		public virtual string Land_Bundesland
		{
			get { return land_Bundesland; }
			set { this.Set(() => Land_Bundesland, ref this.land_Bundesland, value); }
		}
		public virtual event EventHandler Land_BundeslandChanged
		{
			add { Events.AddHandler(() => Land_Bundesland, value); }
			remove { Events.RemoveHandler(() => Land_Bundesland, value); }
		}

		[ColumnMember(100, DisplayName = "Telefon zu Hause")]
		public virtual string TelefonPrivat
		{
			get { return telefonPrivat; }
			set { this.Set(() => TelefonPrivat, ref this.telefonPrivat, value); }
		}
		public virtual event EventHandler TelefonPrivatChanged
		{
			add { Events.AddHandler(() => TelefonPrivat, value); }
			remove { Events.RemoveHandler(() => TelefonPrivat, value); }
		}

		[ColumnMember(100, DisplayName = "Tel. Büro")]
		public virtual string TelefonGeschaeftlich
		{
			get { return telefonGeschaeftlich; }
			set { this.Set(() => TelefonGeschaeftlich, ref this.telefonGeschaeftlich, value); }
		}
		public virtual event EventHandler TelefonGeschaeftlichChanged
		{
			add { Events.AddHandler(() => TelefonGeschaeftlich, value); }
			remove { Events.RemoveHandler(() => TelefonGeschaeftlich, value); }
		}

		[ColumnMember(100, DisplayName = "Telefon mobil")]
		public virtual string Mobiltelefon
		{
			get { return mobiltelefon; }
			set { this.Set(() => Mobiltelefon, ref this.mobiltelefon, value); }
		}
		public virtual event EventHandler MobiltelefonChanged
		{
			add { Events.AddHandler(() => Mobiltelefon, value); }
			remove { Events.RemoveHandler(() => Mobiltelefon, value); }
		}

		[ColumnMember(100)]
		public virtual string Fax
		{
			get { return fax; }
			set { this.Set(() => Fax, ref this.fax, value); }
		}
		public virtual event EventHandler FaxChanged
		{
			add { Events.AddHandler(() => Fax, value); }
			remove { Events.RemoveHandler(() => Fax, value); }
		}

		[ColumnMember(100, DisplayName = "E-Mail")]
		public virtual string EMail
		{
			get { return email; }
			set { this.Set(() => EMail, ref this.email, value); }
		}
		public virtual event EventHandler EMailChanged
		{
			add { Events.AddHandler(() => EMail, value); }
			remove { Events.RemoveHandler(() => EMail, value); }
		}

		[ColumnMember(100)]
		public virtual string Internet
		{
			get { return internet; }
			set { this.Set(() => Internet, ref this.internet, value); }
		}
		public virtual event EventHandler InternetChanged
		{
			add { Events.AddHandler(() => Internet, value); }
			remove { Events.RemoveHandler(() => Internet, value); }
		}

		/// <summary>
		/// Ort is copied only if the master data accepts it, so an unknown place keeps the previous
		/// Ort while the other three fields are overwritten.
		/// </summary>
		protected internal virtual void Assign(Telefonbucheintrag telefonbucheintrag)
		{
			this.Strasse = telefonbucheintrag.Straße;
			this.PLZ = telefonbucheintrag.PLZ;
			if(this.Context.Stammdaten.IsOrtValid(telefonbucheintrag.Ort))
			{
				this.Ort = telefonbucheintrag.Ort;
			}
			this.Ortsteil = telefonbucheintrag.Ortsteil;
		}

		/// <summary>
		/// Copies street, PLZ, Ort and Ortsteil only. Land_Bundesland, phone, fax, e-mail and
		/// internet stay as they were.
		/// </summary>
		public virtual void Assign(Adresse adresse)
		{
			this.Strasse = adresse.Strasse;
			this.PLZ = adresse.PLZ;
			this.Ort = adresse.Ort;
			this.Ortsteil = adresse.Ortsteil;
		}
		
		public virtual event EventHandler AdresszeileChanged;
		/// <summary>
		/// Formats as "Strasse, PLZ Ort". Null parts become empty, so an address with only Ort
		/// "Bonn" reads ", " followed by a space and "Bonn".
		/// </summary>
		[PropertyMember]
		public virtual string Adresszeile
		{
			get { return string.Format("{0}, {1} {2}", this.Strasse, this.PLZ, this.Ort); }
		}

        /// <summary>
        /// The lazy street group stops at the earliest digit (with any whitespace before it), so
        /// everything from the first digit on is the house number. "Hauptstr. 12a" splits into
        /// "Hauptstr.", " " and "12a". A name with no digit leaves the number group empty.
        /// </summary>
        private static readonly Regex regexStrasse = new Regex(@"^(?<strasse>.*?)(?<whitespace>\s+)?(?<hausnummer>\d+.*)?$");
	    private (string Strasse, string WhiteSpace, string Hausnummer) SplitStrasse(string strasse)
	    {
	        // Null or empty input gives three nulls instead of empty strings.
	        if (String.IsNullOrEmpty(strasse))
	        {
	            return (null, null, null);
	        }

	        var straßenMatch = regexStrasse.Match(strasse);
	        return (straßenMatch.Groups["strasse"].Value, straßenMatch.Groups["whitespace"].Value,
	            straßenMatch.Groups["hausnummer"].Value);
	    }
	}

    public static class AdresseKernExt
    {
        /// <summary>
        /// Counts as empty when Ort, Ortsteil, PLZ and Strasse are all null or whitespace, whatever
        /// the contact fields hold.
        /// </summary>
        public static bool GetIsEmpty(this IAdresseKern adresseKern)
        {
            return string.IsNullOrWhiteSpace(adresseKern.Ort)
                && string.IsNullOrWhiteSpace(adresseKern.Ortsteil)
                && string.IsNullOrWhiteSpace(adresseKern.PLZ)
                && string.IsNullOrWhiteSpace(adresseKern.Strasse);
        }
    }
}
