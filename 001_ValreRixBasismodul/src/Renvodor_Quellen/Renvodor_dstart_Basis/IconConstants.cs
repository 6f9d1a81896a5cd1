/*
 * Two-value icon size choice, where Small is 0 and Large is 1.
 */
using Microsoft.Win32.SafeHandles;

namespace RenriNex.ValreRix.Basismodul
{
  public enum IconSize
  {
    Small,
    Large
  }
}
