using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul.Properties;

namespace RenriNex.ValreRix.Basismodul
{
}
