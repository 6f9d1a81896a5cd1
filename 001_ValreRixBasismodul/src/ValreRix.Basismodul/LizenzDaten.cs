using RenriNex.Entities;
using RenriNex.Licensing;

namespace RenriNex.ValreRix.Basismodul
{
  public enum LizenzStatus
  {
    Activated,
    PeriodOfGrace,
    Expired,
    Pfui = Activated,
    Active = Activated,
    Ok = PeriodOfGrace,
    Abgelaufen = Expired,
  }
}
