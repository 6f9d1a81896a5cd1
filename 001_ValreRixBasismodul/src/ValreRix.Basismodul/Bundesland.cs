namespace RenriNex.ValreRix.Basismodul
{
  public enum Bundesland
  {
    Saar,
    RLP,
    ALL,
    Saarland = Saar,
    MV = Saar,
    NRW = 3,
    Hessen = 4,
  }
}
