using RenriNex.Entities;
using RenriNex.Licensing;

namespace RenriNex.ValreRix.Basismodul
{
  public enum LizenzStatus
  {
    Pfui = Activated, // the other names: placed so that ToString gives the first ones
    Activated = 0,
    /// <summary>
    /// PeriodOfGrace is 1 and Expired is 2; Ok and Abgelaufen are aliases of those two.
    /// </summary>
    PeriodOfGrace,
    Expired,
    Active = Activated,
    Ok = PeriodOfGrace,
    Abgelaufen = Expired,
  }
}
