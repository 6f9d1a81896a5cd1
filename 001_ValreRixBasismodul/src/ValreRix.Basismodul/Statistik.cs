/*
 * Ten base values, 0 to 9, followed by aliases that share those numbers. For example, Wiederholer
 * equals Real (3), so the two cannot be told apart after conversion.
 */
namespace RenriNex.ValreRix.Basismodul
{
  public enum SchulischeHerkunftKA12
  {
    Berichtende,
    GHS,
    Behinderte,
    Real,
    Gemeinschaft,
    Gesamt,
    FreieWaldorf,
    Ausland,
    Sonstige,
    Keine,
    Besucher_der_Grundschule = Berichtende,
    Besucher_einer_privaten_Grundschule = FreieWaldorf,
    Auslaendische_Grundschule = Ausland,
    Quer_versetzt = GHS,
    Wiederholer = Real,
    aus_anderem_Bundesland_zugezogen = Gemeinschaft,
    Ohne_Grundschulabschluss = Keine,
    Fehlzeiten_im_allgemeinen = Gesamt,
    ohne_Abschluss_nach_Rueckversetzung = Sonstige,
  }
}
