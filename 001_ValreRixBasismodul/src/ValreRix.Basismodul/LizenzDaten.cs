using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul.Properties;
using RenriNex.Licensing;
using RenriNex.Messaging;

namespace RenriNex.ValreRix.Basismodul
{
  public enum LizenzStatus
  {
    Activated,
    PeriodOfGrace,
    Expired,
  }
}
