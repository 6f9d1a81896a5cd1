/*
 * Holds one invoice row that records the payer's address, the child's name and class, one line
 * item and the invoice number. The attributes map it to the Rechnung table. Each stored value
 * lives in a private field, is read back unchanged and is written through the base class's Set
 * with a lambda naming the property. Each stored value also has a Changed event whose handlers go
 * into Events under that same lambda. The calculated members read only these fields: amounts are
 * Anzahl times a unit price chosen by IsInÜbernahmeZeitraum, and salutations and display names are
 * built from the payer and child fields.
 */
using System;
using System.Linq.Expressions;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Rechnung
    /// </summary>
    [TableName("Rechnung")]
    public class Rechnung : BasisItem, IStandardConstructable
    {
        #region Felder

        /// <summary>
        /// Targets of the two many-to-one relations; the name and class members below read their
        /// own fields and never go through schüler.
        /// </summary>
        Schüler schüler;
        Abrechnungszeitraum abrechnungszeitraum;

        /// <summary>
        /// Payer data, stored on the invoice itself; a null gender selects the family salutation in
        /// Briefanrede and an empty Anrede.
        /// </summary>
        Gender? zahlGeschlecht;
        string zahlName;
        string zahlVorname;
        string zahlStraße;
        string zahlPLZ;
        string zahlOrt;

        /// <summary>
        /// Child name parts, joined surname first by KindName.
        /// </summary>
        string schülerName;
        string schülerVorname;

        /// <summary>
        /// Class level and parallel letter, concatenated with no separator by KlasseBezeichnung.
        /// </summary>
        Klassenstufe klasseStufe;
        string klasseParallelkennung;

        /// <summary>
        /// Line item: anzahl multiplies either grundpreis or eigenanteilGrundpreis, and a null
        /// anzahl makes Gesamtbetrag, Eigenanteil and Fremdanteil all null.
        /// </summary>
        string vertragsgegenstand;
        int? anzahl;
        decimal? grundpreis;
        decimal? eigenanteilGrundpreis;

        /// <summary>
        /// Invoice number kept both as text and as an integer; RechnungNrProvider picks invoices by
        /// the prefix of the text and ranks them by the integer, so the two are read together.
        /// </summary>
        string rechnungNr;
        DateTime? rechnungsdatum;
        int? rechnungNrInt;

        /// <summary>
        /// Takeover period: only übernahmeVon decides IsInÜbernahmeZeitraum, while ÜbernahmeVonBis
        /// needs both dates to show a range.
        /// </summary>
        DateTime? übernahmeVon;
        DateTime? übernahmeBis;

        #endregion

        #region Beziehungen

        /// <summary>
        /// Schüler
        /// </summary>
        [ManyToOneMember("FK_RECHNUNG_SCHUELER", ColumnName = "Schueler")]
        public virtual Schüler Schüler
        {
            get
            {
                return schüler;
            }
            set
            {
                // The lambda names the property for the base class and is the same key that
                // SchülerChanged uses, so the setter and the event refer to one entry.
                Set(() => Schüler, ref schüler, value);
            }
        }
        /// <summary>
        /// SchülerChanged
        /// </summary>
        public virtual event EventHandler SchülerChanged
        {
            add
            {
                // Handlers are kept in the base Events store keyed by the property expression, not
                // in a delegate field on this class; every Changed event below follows the same
                // pattern.
                Events.AddHandler(() => Schüler, value);
            }
            remove
            {
                Events.RemoveHandler(() => Schüler, value);
            }
        }

        /// <summary>
        /// Abrechnungszeitraum
        /// </summary>
        [ManyToOneMember("FK_RECHNUNG_ABRECHZEIT")]
        public virtual Abrechnungszeitraum Abrechnungszeitraum
        {
            get
            {
                return abrechnungszeitraum;
            }
            set
            {
                // Unlike Schüler, this relation's attribute gives no ColumnName, only the foreign
                // key name.
                Set(() => Abrechnungszeitraum, ref abrechnungszeitraum, value);
            }
        }
        /// <summary>
        /// AbrechnungszeitraumChanged
        /// </summary>
        public virtual event EventHandler AbrechnungszeitraumChanged
        {
            add
            {
                Events.AddHandler(() => Abrechnungszeitraum, value);
            }
            remove
            {
                Events.RemoveHandler(() => Abrechnungszeitraum, value);
            }
        }

        #endregion

        #region Zahlungspflichtiger

        /// <summary>
        /// ZahlGeschlecht
        /// </summary>
        [ConvertedColumnMember(typeof(GenderConverter))]
        public virtual Gender? ZahlGeschlecht
        {
            get
            {
                return zahlGeschlecht;
            }
            set
            {
                // The attribute routes the stored value through GenderConverter, so the column
                // holds the converter's representation rather than the enum as is.
                Set(() => ZahlGeschlecht, ref zahlGeschlecht, value);
            }
        }
        /// <summary>
        /// ZahlGeschlechtChanged
        /// </summary>
        public virtual event EventHandler GeschlechtChanged
        {
            add
            {
                // The event is named GeschlechtChanged but registers its handlers under the
                // ZahlGeschlecht key, so it is tied to the payer's gender.
                Events.AddHandler(() => ZahlGeschlecht, value);
            }
            remove
            {
                Events.RemoveHandler(() => ZahlGeschlecht, value);
            }
        }

        /// <summary>
        /// ZahlName
        /// </summary>
        [ColumnMember(50)]
        public virtual string ZahlName
        {
            get
            {
                return zahlName;
            }
            set
            {
                // ZahlName feeds both ZahlungspflichtigerName and ZahlungspflichtigerVornameName.
                Set(() => ZahlName, ref zahlName, value);
            }
        }
        /// <summary>
        /// ZahlNameChanged
        /// </summary>
        public virtual event EventHandler ZahlNameChanged
        {
            add
            {
                Events.AddHandler(() => ZahlName, value);
            }
            remove
            {
                Events.RemoveHandler(() => ZahlName, value);
            }
        }
        /// <summary>
        /// ZahlVorname
        /// </summary>
        [ColumnMember(50)]
        public virtual string ZahlVorname
        {
            get
            {
                return zahlVorname;
            }
            set
            {
                Set(() => ZahlVorname, ref zahlVorname, value);
            }
        }
        /// <summary>
        /// ZahlVornameChanged
        /// </summary>
        public virtual event EventHandler ZahlVornameChanged
        {
            add
            {
                Events.AddHandler(() => ZahlVorname, value);
            }
            remove
            {
                Events.RemoveHandler(() => ZahlVorname, value);
            }
        }
        /// <summary>
        /// ZahlStraße
        /// </summary>
        [ColumnMember(50, ColumnName = "ZahlStrasse")]
        public virtual string ZahlStraße
        {
            get
            {
                return zahlStraße;
            }
            set
            {
                // The column is named ZahlStrasse, spelling ß as ss, while the property keeps ß.
                Set(() => ZahlStraße, ref zahlStraße, value);
            }
        }
        /// <summary>
        /// ZahlStraßeChanged
        /// </summary>
        public virtual event EventHandler ZahlStraßeChanged
        {
            add
            {
                Events.AddHandler(() => ZahlStraße, value);
            }
            remove
            {
                Events.RemoveHandler(() => ZahlStraße, value);
            }
        }
        /// <summary>
        /// ZahlPLZ
        /// </summary>
        [ColumnMember(10)]
        public virtual string ZahlPLZ
        {
            get
            {
                return zahlPLZ;
            }
            set
            {
                // The postal code is kept as a string, so leading zeros and any non-digit
                // characters survive unchanged.
                Set(() => ZahlPLZ, ref zahlPLZ, value);
            }
        }
        /// <summary>
        /// ZahlPLZChanged
        /// </summary>
        public virtual event EventHandler ZahlPLZChanged
        {
            add
            {
                Events.AddHandler(() => ZahlPLZ, value);
            }
            remove
            {
                Events.RemoveHandler(() => ZahlPLZ, value);
            }
        }
        /// <summary>
        /// ZahlOrt
        /// </summary>
        [ColumnMember(50)]
        public virtual string ZahlOrt
        {
            get
            {
                return zahlOrt;
            }
            set
            {
                Set(() => ZahlOrt, ref zahlOrt, value);
            }
        }
        /// <summary>
        /// ZahlOrtChanged
        /// </summary>
        public virtual event EventHandler ZahlOrtChanged
        {
            add
            {
                Events.AddHandler(() => ZahlOrt, value);
            }
            remove
            {
                Events.RemoveHandler(() => ZahlOrt, value);
            }
        }
        #endregion

        #region Kind

        /// <summary>
        /// SchülerName
        /// </summary>
        [ColumnMember(50, ColumnName = "SchuelerName")]
        public virtual string SchülerName
        {
            get
            {
                return schülerName;
            }
            set
            {
                // The column name spells ü as ue, as SchuelerName, while the property keeps the
                // umlaut.
                Set(() => SchülerName, ref schülerName, value);
            }
        }
        /// <summary>
        /// SchülerNameChanged
        /// </summary>
        public virtual event EventHandler SchülerNameChanged
        {
            add
            {
                Events.AddHandler(() => SchülerName, value);
            }
            remove
            {
                Events.RemoveHandler(() => SchülerName, value);
            }
        }

        /// <summary>
        /// SchülerVorname
        /// </summary>
        [ColumnMember(50, ColumnName = "SchuelerVorname")]
        public virtual string SchülerVorname
        {
            get
            {
                return schülerVorname;
            }
            set
            {
                Set(() => SchülerVorname, ref schülerVorname, value);
            }
        }
        /// <summary>
        /// SchülerVornameChanged
        /// </summary>
        public virtual event EventHandler SchülerVornameChanged
        {
            add
            {
                Events.AddHandler(() => SchülerVorname, value);
            }
            remove
            {
                Events.RemoveHandler(() => SchülerVorname, value);
            }
        }
        #endregion

        #region Klasse

        /// <summary>
        /// KlasseStufe
        /// </summary>
        [ConvertedColumnMember(typeof(KlassenstufeConverter))]
        public virtual Klassenstufe KlasseStufe
        {
            get
            {
                return klasseStufe;
            }
            set
            {
                // The class level is stored through KlassenstufeConverter, as the gender is
                // through GenderConverter.
                Set(() => KlasseStufe, ref klasseStufe, value);
            }
        }
        /// <summary>
        /// KlasseStufeChanged
        /// </summary>
        public virtual event EventHandler KlasseStufeChanged
        {
            add
            {
                Events.AddHandler(() => KlasseStufe, value);
            }
            remove
            {
                Events.RemoveHandler(() => KlasseStufe, value);
            }
        }
        /// <summary>
        /// KlasseParallelkennung
        /// </summary>
        [ColumnMember(5)]
        public virtual string KlasseParallelkennung
        {
            get
            {
                return klasseParallelkennung;
            }
            set
            {
                // KlasseParallelkennung is the suffix in KlasseBezeichnung; a null value adds
                // nothing there.
                Set(() => KlasseParallelkennung, ref klasseParallelkennung, value);
            }
        }
        /// <summary>
        /// KlasseParallelkennungChanged
        /// </summary>
        public virtual event EventHandler KlasseParallelkennungChanged
        {
            add
            {
                Events.AddHandler(() => KlasseParallelkennung, value);
            }
            remove
            {
                Events.RemoveHandler(() => KlasseParallelkennung, value);
            }
        }

        /// <summary>
        /// KlasseBezeichnung
        /// </summary>
        [PropertyMember]
        public virtual string KlasseBezeichnung
        {
            get
            {
                // Interpolation writes the level's string form directly followed by the parallel
                // letter; a level shown as 7 with letter b gives 7b, and a null letter gives just
                // 7.
                return $"{klasseStufe}{klasseParallelkennung}";
            }
        }
        #endregion

        #region Rechnungszeile

        /// <summary>
        /// Vertragsgegenstand
        /// </summary>
        [ColumnMember(50)]
        public virtual string Vertragsgegenstand
        {
            get
            {
                return vertragsgegenstand;
            }
            set
            {
                Set(() => Vertragsgegenstand, ref vertragsgegenstand, value);
            }
        }
        /// <summary>
        /// VertragsgegenstandChanged
        /// </summary>
        public virtual event EventHandler VertragsgegenstandChanged
        {
            add
            {
                Events.AddHandler(() => Vertragsgegenstand, value);
            }
            remove
            {
                Events.RemoveHandler(() => Vertragsgegenstand, value);
            }
        }

        /// <summary>
        /// Anzahl
        /// </summary>
        [ColumnMember]
        public virtual int? Anzahl
        {
            get
            {
                return anzahl;
            }
            set
            {
                // Nullable on purpose: a null Anzahl short-circuits all three calculated amounts
                // to null.
                Set(() => Anzahl, ref anzahl, value);
            }
        }
        /// <summary>
        /// AnzahlChanged
        /// </summary>
        public virtual event EventHandler AnzahlChanged
        {
            add
            {
                Events.AddHandler(() => Anzahl, value);
            }
            remove
            {
                Events.RemoveHandler(() => Anzahl, value);
            }
        }

        /// <summary>
        /// Grundpreis
        /// </summary>
        [ColumnMember]
        public virtual decimal? Grundpreis
        {
            get
            {
                return grundpreis;
            }
            set
            {
                // The full unit price; it drives Gesamtbetrag always and Eigenanteil outside a
                // takeover period.
                Set(() => Grundpreis, ref grundpreis, value);
            }
        }
        /// <summary>
        /// GrundpreisChanged
        /// </summary>
        public virtual event EventHandler GrundpreisChanged
        {
            add
            {
                Events.AddHandler(() => Grundpreis, value);
            }
            remove
            {
                Events.RemoveHandler(() => Grundpreis, value);
            }
        }

        /// <summary>
        /// EigenanteilGrundpreis
        /// </summary>
        [ColumnMember]
        public virtual decimal? EigenanteilGrundpreis
        {
            get
            {
                return eigenanteilGrundpreis;
            }
            set
            {
                // The payer's share per unit, used by Eigenanteil only while IsInÜbernahmeZeitraum
                // is true.
                Set(() => EigenanteilGrundpreis, ref eigenanteilGrundpreis, value);
            }
        }
        /// <summary>
        /// EigenanteilGrundpreisChanged
        /// </summary>
        public virtual event EventHandler EigenanteilGrundpreisChanged
        {
            add
            {
                Events.AddHandler(() => EigenanteilGrundpreis, value);
            }
            remove
            {
                Events.RemoveHandler(() => EigenanteilGrundpreis, value);
            }
        }
        #endregion

        #region Rechnung

        /// <summary>
        /// RechnungNr
        /// </summary>
        [ColumnMember(20)]
        public virtual string RechnungNr
        {
            get
            {
                return rechnungNr;
            }
            set
            {
                // The text number is also what ToString returns, so a null number gives a null
                // string.
                Set(() => RechnungNr, ref rechnungNr, value);
            }
        }
        /// <summary>
        /// RechnungNrChanged
        /// </summary>
        public virtual event EventHandler RechnungNrChanged
        {
            add
            {
                Events.AddHandler(() => RechnungNr, value);
            }
            remove
            {
                Events.RemoveHandler(() => RechnungNr, value);
            }
        }
        /// <summary>
        /// Rechnungsdatum
        /// </summary>
        [ColumnMember]
        public virtual DateTime? Rechnungsdatum
        {
            get
            {
                return rechnungsdatum;
            }
            set
            {
                // No calculated member here reads Rechnungsdatum; it is stored data only.
                Set(() => Rechnungsdatum, ref rechnungsdatum, value);
            }
        }
        /// <summary>
        /// RechnungsdatumChanged
        /// </summary>
        public virtual event EventHandler RechnungsdatumChanged
        {
            add
            {
                Events.AddHandler(() => Rechnungsdatum, value);
            }
            remove
            {
                Events.RemoveHandler(() => Rechnungsdatum, value);
            }
        }

        /// <summary>
        /// RechnungNrInt
        /// </summary>
        [ColumnMember]
        public virtual int? RechnungNrInt
        {
            get
            {
                return rechnungNrInt;
            }
            set
            {
                // RechnungNrProvider sorts by this integer to find the last number of a year
                // prefix.
                Set(() => RechnungNrInt, ref rechnungNrInt, value);
            }
        }
        /// <summary>
        /// RechnungNrIntChanged
        /// </summary>
        public virtual event EventHandler RechnungNrIntChanged
        {
            add
            {
                Events.AddHandler(() => RechnungNrInt, value);
            }
            remove
            {
                Events.RemoveHandler(() => RechnungNrInt, value);
            }
        }

        /// <summary>
        /// ÜbernahmeVon
        /// </summary>
        [ColumnMember(ColumnName = "UebernahmeVon")]
        public virtual DateTime? ÜbernahmeVon
        {
            get
            {
                return übernahmeVon;
            }
            set
            {
                // Setting this date alone is enough to switch Eigenanteil to the reduced unit
                // price.
                Set(() => ÜbernahmeVon, ref übernahmeVon, value);
            }
        }
        /// <summary>
        /// ÜbernahmeVonChanged
        /// </summary>
        public virtual event EventHandler ÜbernahmeVonChanged
        {
            add
            {
                Events.AddHandler(() => ÜbernahmeVon, value);
            }
            remove
            {
                Events.RemoveHandler(() => ÜbernahmeVon, value);
            }
        }

        /// <summary>
        /// ÜbernahmenBis
        /// </summary>
        [ColumnMember(ColumnName = "UebernahmeBis")]
        public virtual DateTime? ÜbernahmeBis
        {
            get
            {
                return übernahmeBis;
            }
            set
            {
                Set(() => ÜbernahmeBis, ref übernahmeBis, value);
            }
        }
        /// <summary>
        /// ÜbernahmeBisChanged
        /// </summary>
        public virtual event EventHandler ÜbernahmeBisChanged
        {
            add
            {
                Events.AddHandler(() => ÜbernahmeBis, value);
            }
            remove
            {
                Events.RemoveHandler(() => ÜbernahmeBis, value);
            }
        }

        /// <summary>
        /// ÜbernahmeVonBis
        /// </summary>
        [PropertyMember]
        public virtual string ÜbernahmeVonBis
        {
            get
            {
                // The range is shown only when both ends are set; a start without an end still
                // counts as a takeover in IsInÜbernahmeZeitraum but displays as Keine here.
                if (übernahmeVon.HasValue && übernahmeBis.HasValue)
                {
                    // ToShortDateString formats with the current culture, so the text depends on
                    // the server's culture settings.
                    return $"{übernahmeVon.Value.ToShortDateString()} - {übernahmeBis.Value.ToShortDateString()}";
                }

                return "Keine";
            }
        }
        #endregion

        #region Calculated

        /// <summary>
        /// ZahlungspflichtigerName
        /// </summary>
        [PropertyMember]
        public virtual string ZahlungspflichtigerName
        {
            get
            {
                // Returns null when either part is missing, so callers never see a half-built
                // "Surname, " value.
                if(zahlName == null || zahlVorname == null)
                {
                    return null;
                }

                return $"{zahlName}, {zahlVorname}";
            }
        }

        /// <summary>
        /// ZahlungspflichtigVornameName
        /// </summary>
        [PropertyMember]
        public virtual string ZahlungspflichtigerVornameName
        {
            get
            {
                // Unlike ZahlungspflichtigerName there is no null check, so a missing part becomes
                // empty text, giving for example ", Surname" when the first name is null.
                return $"{zahlVorname}, {zahlName}";
            }
        }

        /// <summary>
        /// KindName
        /// </summary>
        [PropertyMember]
        public virtual string KindName
        {
            get
            {
                // No null check either: missing parts become empty text around the comma.
                return $"{schülerName}, {schülerVorname}";
            }
        }

        /// <summary>
        /// Gesamtbetrag
        /// </summary>
        [PropertyMember]
        public virtual decimal? Gesamtbetrag
        {
            get
            {
                // A null count means no amount can be formed, so null is returned rather than
                // zero.
                if (anzahl == null)
                {
                    return null;
                }

                decimal anzahl_ = anzahl.Value;
                // Lifted multiplication: a null grundpreis also yields null; with 3 units at 4.50
                // the result is 13.50.
                return anzahl_ * grundpreis;
            }
        }
        /// <summary>
        /// Eigenanteil
        /// </summary>
        [PropertyMember]
        public virtual decimal? Eigenanteil
        {
            get
            {
                if (anzahl == null)
                {
                    return null;
                }

                decimal anzahl_ = anzahl.Value;
                // Inside a takeover period the reduced unit price applies: 3 units with
                // eigenanteilGrundpreis 1.00 give 3.00; outside it the full price applies, so
                // Eigenanteil equals Gesamtbetrag. A null chosen price yields null.
                return anzahl_ * (this.IsInÜbernahmeZeitraum ? eigenanteilGrundpreis : grundpreis);
            }
        }
        /// <summary>
        /// Fremdanteil
        /// </summary>
        [PropertyMember]
        public virtual decimal? Fremdanteil
        {
            get
            {
                if (anzahl == null)
                {
                    return null;
                }

                // Both amounts are taken from the properties above, so the same null rules and
                // unit-price choice apply here.
                decimal? gesamt = this.Gesamtbetrag;
                decimal? eigen = this.Eigenanteil;

                if(gesamt == null || eigen == null)
                {
                    return null;
                }

                // With the figures above, 13.50 - 3.00 = 10.50; outside a takeover period both
                // amounts are equal and this is 0.
                return gesamt.Value - eigen.Value;
            }
        }

        /// <summary>
        /// Briefanrede
        /// </summary>
        [PropertyMember]
        public virtual string Briefanrede
        {
            get
            {
                // A null gender falls back to addressing the whole family.
                if (zahlGeschlecht == null)
                {
                    return "Sehr geehrte Familie";
                }
                else if(zahlGeschlecht == Gender.Male)
                {
                    return "Sehr geehrter Herr";
                }
                else // Female
                {
                    // Every non-null value other than Male lands in this branch, not just Female.
                    return "Sehr geehrte Frau";
                }
            }
        }
        /// <summary>
        /// Anrede
        /// </summary>
        [PropertyMember]
        public virtual string Anrede
        {
            get
            {
                if (zahlGeschlecht == null)
                {
                    // An empty string, not null, so the value can be placed before a name without
                    // a null check.
                    return "";
                }
                else if (zahlGeschlecht == Gender.Male)
                {
                    return "Herr";
                }
                else // Female
                {
                    return "Frau";
                }
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Konvertiert die Instanz zu einer Zeichenfolge, die den Wert der aktuellen Instanz darstellt.
        /// </summary>
        /// <returns>
        /// Eine Zeichenfolge, die den Wert des aktuellen Objekts darstellt.
        /// </returns>
        public override string ToString() => RechnungNr;

        /// <summary>
        /// IsInÜbernahmeZeitraum
        /// </summary>
        public virtual bool IsInÜbernahmeZeitraum
        {
            get
            {
                // Only the start date is checked; ÜbernahmeBis and the invoice date do not affect
                // the result.
                return übernahmeVon != null;
            }
        }
        #endregion
    }
}
