/*
 * Declares an empty public class with no members in this namespace.
 */
namespace RenriNex.ValreRix.Administration;

public class Anchor
{
}
