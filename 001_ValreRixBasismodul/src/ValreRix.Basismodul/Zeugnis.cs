/*
 * Flag values combined by bitwise OR; the Normal value is 0, so it means no flag is set.
 */
using System;

namespace RenriNex.ValreRix.Basismodul
{
  [Flags]
  public enum ShellIconStateConstants
  {
    ShellIconStateNormal,
    ShellIconStateLinkOverlay = 0x8000,
    ShellIconStateSelected = 0x10000,
    ShellIconStateOpen = 0x2,
    ShellIconAddOverlays = 0x20,
  }
}
