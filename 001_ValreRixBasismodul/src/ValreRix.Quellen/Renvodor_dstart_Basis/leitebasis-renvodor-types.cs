/*
 * Enumerations for shell image lists, grid sorting, summaries and navigation. Values are implicit
 * unless given, so largeIcons is 0 and smallIcons is 1, and 3 is skipped before
 * extraExtraLargeIcons (4).
 */
using System;

namespace RenriNex.ValreRix.Basismodul
{
  public enum SysImageListSize
  {
    largeIcons,
    smallIcons,
    extraLargeIcons = 2,
    extraExtraLargeIcons = 4
  }
  /// <summary>
  /// The implicit values make ILS_GLOW 1 and ILS_SHADOW 2, so ILS_NORMAL (0) sets no bit.
  /// </summary>
  [Flags]
  public enum ImageListDrawStateConstants
  {
    ILS_NORMAL,
    ILS_GLOW,
    ILS_SHADOW,
    ILS_SATURATE = 4,
    ILS_ALPHA = 8
  }
  public enum SortDirection
  {
    Ascending,
    Descending
  }
  public enum GridSummaryType
  {
    Sum,
    Min,
    Max,
    Count,
    Average,
    Maximum = Max, Minimum = Min // the grid's names: placed so that ToString gives Max and Min
  }
  /// <summary>
  /// All shares the value 1 with Cell.
  /// </summary>
  public enum GridControlNavigationStyle
  {
    None,
    Cell,
    Row,
    All = Cell,
  }
}
