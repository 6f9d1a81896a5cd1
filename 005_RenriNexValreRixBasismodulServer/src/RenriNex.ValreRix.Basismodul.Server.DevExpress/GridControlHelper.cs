/*
 * Converts a DevExpress WPF GridControl's layout to and from the GridLayout model, and maps sort
 * and summary enums between the two. SaveToGridLayout records the filter string, group count,
 * visible ungrouped columns in display order, sort items and total summaries, naming each column
 * by its Name rather than its FieldName. RestoreFromGridLayout reverses this between
 * Columns.BeginUpdate and EndUpdate: it hides every column, shows and orders the listed ones, adds
 * unbound columns by header, reapplies sorts and summaries, and rebuilds FilterCriteria from
 * per-column filter values. Layout entries whose column cannot be found by name are skipped, and
 * filters on them become an always-true 1 = 1 condition.
 */
using System.Linq;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core.Serialization;
using RenriNex.ValreRix.Basismodul;

namespace DevExpress.Xpf.Grid {
    public static class GridControlHelper {
        public static GridLayout SaveToGridLayout(this GridControl grid) {
            var gridLayout = new GridLayout();
            gridLayout.FilterString = grid.FilterString;
            gridLayout.IsFilterEnabled = grid.IsFilterEnabled;
            gridLayout.GroupCount = grid.GroupCount;
            // Ordering by VisibleIndex makes the saved column list follow the on-screen order,
            // which Restore turns back into consecutive visible indices; hidden and grouped
            // columns are not saved.
            foreach (var column in grid.Columns.OrderBy((c) => c.VisibleIndex)) {
                if (column.Visible && !column.IsGrouped) {
                    // A bound column is saved by Name, while a column without a FieldName is saved
                    // by its header text only; Restore treats a null ColumnName as such an unbound
                    // column.
                    if(!string.IsNullOrEmpty(column.FieldName))
                        gridLayout.Columns.Add(new GridColumnLayout {ActualWidth = column.ActualWidth, ColumnName = column.Name});
                    else
                        gridLayout.Columns.Add(new GridColumnLayout { ActualWidth = column.ActualWidth, Header = column.Header.ToString() });
                }
            }
            // SortInfo refers to field names, so each one is mapped to its column's Name; First
            // needs a column with that FieldName and throws InvalidOperationException if there is
            // none.
            foreach (var sort in grid.SortInfo.OrderBy(i => i.SortIndex)) {
                gridLayout.SortInfoItems.Add(new GridSortInfoItem {
                    SortOrder = Convert(sort.SortOrder),
                    ColumnName =
                        grid.Columns.First((c) => c.FieldName == sort.FieldName).Name
                });
            }
            // Summaries are mapped from field name to column Name in the same way, and
            // ShowInColumn is saved only when it is set.
            foreach (var total in grid.TotalSummary) {
                var item = new GridTotalSummaryItem {
                    ColumnName = grid.Columns.First((c) => c.FieldName == total.FieldName).Name,
                    SummaryType = Convert(total.SummaryType)
                };
                if (!string.IsNullOrEmpty(total.ShowInColumn)) {
                    item.ShowInColumnName = grid.Columns.First((c) => c.FieldName == total.ShowInColumn).Name;
                }
                gridLayout.TotalSummaryItems.Add(item);
            }
            return gridLayout;
        }
        public static void RestoreFromGridLayout(this GridControl grid, GridLayout gridLayout) {
            // Batches every column change below until the EndUpdate call at the end of the method.
            grid.Columns.BeginUpdate(); 
            // Grouping, sorting and visibility are all reset first, so that only what the layout
            // lists is shown afterwards.
            grid.ClearGrouping();
            grid.ClearSorting();
            foreach (var column in grid.Columns) {
                column.Visible = false;
            }
            // Counts only the columns actually placed, so visible indices stay consecutive, e.g.
            // layout entries A, an unknown name, B give A index 0 and B index 1.
            int visibleIndex = 0;
            foreach (var col in gridLayout.Columns) {
                if (col.ColumnName != null) {
                    var column = grid.Columns.FirstOrDefault((c) => c.Name == col.ColumnName);
                    if (column != null) {
                        column.Width = (GridColumnWidth) col.ActualWidth;
                        column.VisibleIndex = visibleIndex++;
                        column.Visible = true;
                    }
                } else { // custom unbound column
                    var column = new GridColumn {
                        Header =  col.Header, Width = (GridColumnWidth) col.ActualWidth, 
                        MinWidth = 20, VisibleIndex = visibleIndex++
                    };
                    grid.Columns.Add(column);
                }
            }

            // Sort items are added in the order they were saved, which is SortIndex order, so sort
            // priority is kept; names with no matching column are skipped.
            foreach (var sortInfoItem in gridLayout.SortInfoItems) {
                var column = grid.Columns.FirstOrDefault(((c) => c.Name == sortInfoItem.ColumnName));
                if (column != null) {
                    grid.SortInfo.Add(new GridSortInfo(column.FieldName,
                        Convert(sortInfoItem.SortOrder)));
                }
            }
            // A summary is restored only if its column exists, and ShowInColumn is set only if
            // that column is found too.
            foreach (var totalSummaryItem in gridLayout.TotalSummaryItems) {
                var column = grid.Columns.FirstOrDefault((c) => c.Name == totalSummaryItem.ColumnName);
                if (column != null) {
                    var summaryItem = grid.TotalSummary.Add(Convert(totalSummaryItem.SummaryType), column.FieldName);
                    var summaryColumn = grid.Columns.FirstOrDefault((c) => c.Name == totalSummaryItem.ShowInColumnName);
                    if (summaryColumn != null) {
                        summaryItem.ShowInColumn = summaryColumn.FieldName;
                    }
                }
            }
            // The final filter ANDs two groups: one condition per column with a single
            // FilterValue, chosen by FilterOperation, and one per column with a FilterValues list.
            grid.FilterCriteria = CriteriaOperator.And(
                gridLayout.Columns.Where((c) => c.FilterValue != null).Select<GridColumnLayout, CriteriaOperator>((c) => {
                    var gridColumn = grid.Columns.FirstOrDefault((col) => col.Name == c.ColumnName);
                    // 1 = 1 is always true, so an unknown column adds no restriction to the AND.
                    if (gridColumn == null) return new BinaryOperator(new OperandValue(1), new OperandValue(1), BinaryOperatorType.Equal);
                    switch (c.FilterOperation) {
                        case "contains":
                            return new FunctionOperator(FunctionOperatorType.Contains, new OperandProperty(gridColumn.FieldName), new OperandValue(c.FilterValue));
                        case "notcontains":
                            return new NotOperator(new FunctionOperator(FunctionOperatorType.Contains,
                                new OperandProperty(gridColumn.FieldName), new OperandValue(c.FilterValue)));
                        case "startswith":
                            return new FunctionOperator(FunctionOperatorType.StartsWith, new OperandProperty(gridColumn.FieldName), new OperandValue(c.FilterValue));
                        case "endswith":
                            return new FunctionOperator(FunctionOperatorType.EndsWith, new OperandProperty(gridColumn.FieldName), new OperandValue(c.FilterValue));
                        case "=":
                            return new BinaryOperator(gridColumn.FieldName, c.FilterValue, BinaryOperatorType.Equal);
                        case "<>":
                            return new BinaryOperator(gridColumn.FieldName, c.FilterValue, BinaryOperatorType.NotEqual);
                        case "<":
                            return new BinaryOperator(gridColumn.FieldName, c.FilterValue, BinaryOperatorType.Less);
                        case ">":
                            return new BinaryOperator(gridColumn.FieldName, c.FilterValue, BinaryOperatorType.Greater);
                        case "<=":
                            return new BinaryOperator(gridColumn.FieldName, c.FilterValue, BinaryOperatorType.LessOrEqual);
                        case ">=":
                            return new BinaryOperator(gridColumn.FieldName, c.FilterValue, BinaryOperatorType.GreaterOrEqual);
                        case "between":
                            // Between expects FilterValue to be a two-element object array; any
                            // other type makes both bounds null.
                            return new BetweenOperator(gridColumn.FieldName, (c.FilterValue as object[])?[0], (c.FilterValue as object[])?[1]);
                    }
                    // An unrecognised operation string also falls back to 1 = 1, so that filter
                    // has no effect.
                    return new BinaryOperator(new OperandValue(1), new OperandValue(1), BinaryOperatorType.Equal);
                }).Concat(
                gridLayout.Columns.Where((c) => c.FilterValues != null).Select<GridColumnLayout, CriteriaOperator>((c) => {
                    var gridColumn = grid.Columns.FirstOrDefault((col) => col.Name == c.ColumnName);
                    if (gridColumn == null) return new BinaryOperator(new OperandValue(1), new OperandValue(1), BinaryOperatorType.Equal);
                    // Each date value becomes a closed time span and the spans are ORed: a long Y
                    // covers the year from 1 January of Y to one second before the next year; a
                    // string "Y/M" covers month M; a string "Y/M/D" covers that single day up to
                    // 23:59:59.
                    if (c.DataType == "date") {
                        return CriteriaOperator.Or((from val in (object[])c.FilterValues
                             select (object) val
                            into val
                            select val is long
                                ? new BetweenOperator(gridColumn.FieldName,
                                    (CriteriaOperator) new System.DateTime((int) (long) val, 1, 1),
                                    new System.DateTime((int) (long) val, 1, 1).AddYears(1).AddSeconds(-1))
                                : (val as string).Split("/".ToCharArray()).Length == 2
                                    ? new BetweenOperator(gridColumn.FieldName,
                                        (CriteriaOperator) new System.DateTime(int.Parse((val as string).Split("/".ToCharArray())[0]),
                                            int.Parse((val as string).Split("/".ToCharArray())[1]),
                                            1),
                                        new System.DateTime(int.Parse((val as string).Split("/".ToCharArray())[0]),
                                            int.Parse((val as string).Split("/".ToCharArray())[1]),
                                            1).AddMonths(1).AddSeconds(-1))
                                    : new BetweenOperator(gridColumn.FieldName,
                                        (CriteriaOperator) new System.DateTime(
                                            int.Parse((val as string).Split("/".ToCharArray())[0]),
                                            int.Parse((val as string).Split("/".ToCharArray())[1]),
                                            int.Parse((val as string).Split("/".ToCharArray())[2])),
                                        new System.DateTime(
                                            int.Parse((val as string).Split("/".ToCharArray())[0]),
                                            int.Parse((val as string).Split("/".ToCharArray())[1]),
                                            int.Parse((val as string).Split("/".ToCharArray())[2])).AddDays(1).AddSeconds(-1))));
                    }
                    // Non-date values become an IN list over the raw values, and FilterType
                    // "exclude" wraps it in NOT so that those values are removed instead of kept.
                    var op = new InOperator(gridColumn.FieldName, (object[])c.FilterValues);
                    return c.FilterType == "exclude" ? (CriteriaOperator) new NotOperator(op) : op;
                })));
            // The group count is applied after the columns are restored and before EndUpdate
            // releases the batch.
            grid.GroupCount = gridLayout.GroupCount;
            grid.Columns.EndUpdate();
        }
        /// <summary>
        /// Maps a ListSortDirection to the layout's SortDirection; any value other than Descending
        /// gives Ascending.
        /// </summary>
        public static SortDirection Convert(this System.ComponentModel.ListSortDirection sortDirection) {
            switch (sortDirection) {
                case System.ComponentModel.ListSortDirection.Ascending:
                    return SortDirection.Ascending;
                case System.ComponentModel.ListSortDirection.Descending:
                    return SortDirection.Descending;
                default:
                    return SortDirection.Ascending;
            }
        }
        /// <summary>
        /// Inverse of the mapping above, again with Ascending as the fallback for anything that is
        /// not Descending.
        /// </summary>
        public static System.ComponentModel.ListSortDirection Convert(this SortDirection sortDirection) {
            switch (sortDirection) {
                case SortDirection.Ascending:
                    return System.ComponentModel.ListSortDirection.Ascending;
                case SortDirection.Descending:
                    return System.ComponentModel.ListSortDirection.Descending;
                default:
                    return System.ComponentModel.ListSortDirection.Ascending;
            }
        }
        /// <summary>
        /// Maps a grid summary type to the layout's type, turning Max and Min into Maximum and
        /// Minimum; any type not listed becomes Count.
        /// </summary>
        public static GridSummaryType Convert(this SummaryItemType summaryItemType) {
            switch (summaryItemType) {
                case SummaryItemType.Average:
                    return GridSummaryType.Average;
                case SummaryItemType.Count:
                    return GridSummaryType.Count;
                case SummaryItemType.Max:
                    return GridSummaryType.Maximum;
                case SummaryItemType.Min:
                    return GridSummaryType.Minimum;
                case SummaryItemType.Sum:
                    return GridSummaryType.Sum;
                default:
                    return GridSummaryType.Count;
            }
        }
        /// <summary>
        /// Inverse mapping used by Restore, with Count as the fallback for any unmatched value.
        /// </summary>
        public static SummaryItemType Convert(this GridSummaryType summaryType) {
            switch (summaryType) {
                case GridSummaryType.Average:
                    return SummaryItemType.Average;
                case GridSummaryType.Count:
                    return SummaryItemType.Count;
                case GridSummaryType.Maximum:
                    return SummaryItemType.Max;
                case GridSummaryType.Minimum:
                    return SummaryItemType.Min;
                case GridSummaryType.Sum:
                    return SummaryItemType.Sum;
                default:
                    return SummaryItemType.Count;
            }
        }
    }
}
