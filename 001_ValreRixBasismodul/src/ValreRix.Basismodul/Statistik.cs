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
  }
}
