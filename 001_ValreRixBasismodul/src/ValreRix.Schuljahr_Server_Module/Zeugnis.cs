using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
}
