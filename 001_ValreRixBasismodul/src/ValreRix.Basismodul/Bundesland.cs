namespace RenriNex.ValreRix.Basismodul
{
  public enum Bundesland
  {
    Saarland = Saar, MV = Saar, // the other names: placed so that ToString gives Saar
    Saar = 0,
    RLP,
    ALL,
  }
}
