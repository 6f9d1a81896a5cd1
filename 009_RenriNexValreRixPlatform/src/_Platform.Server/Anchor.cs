/*
 * Declares an empty public class with no fields, members or behavior.
 */
namespace RenriNex.ValreRix.Platform
{
  public class Anchor
  {
  }
}
