namespace RenriNex.ValreRix.Basismodul
{
  public enum Bundesland
  {
    Saarland = Saar, // the other names: placed so that ToString gives Saar (Mono)
    Saar = 0,
    MV = Saar,
    /// <summary>
    /// RLP follows Saar, so it is 1 and ALL is 2; NRW then continues at 3.
    /// </summary>
    RLP,
    ALL,
    NRW = 3,
    Hessen = 4,
  }
}
