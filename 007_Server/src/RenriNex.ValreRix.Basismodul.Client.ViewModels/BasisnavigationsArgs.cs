/*
 * Declares Anchor, an empty class with no members of its own.
 */
namespace RenriNex.ValreRix.Basismodul.ViewModels
{
    public class Anchor
    {
    }
}
