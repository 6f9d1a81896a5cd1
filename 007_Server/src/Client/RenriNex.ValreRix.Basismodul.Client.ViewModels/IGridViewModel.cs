/*
 * Links a grid view model to its view. It exposes column definitions, the layout and a selection
 * setter. It raises events that request the layout, best fit, expanding groups or clearing the
 * selection.
 */
using System;
using System.Collections.Generic;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public interface IGridViewModel
    {
        IEnumerable<ListenlayoutColumnDefinition> ColumnDefinitions { get; }
        GridLayout Layout { get; }
        void SetSelectedItems(object[] items);

        event EventHandler<ResultEventArgs<GridLayout>> LayoutRequested;
        event EventHandler BestFitRequested;
        event EventHandler ExpandAllGroupsRequested;
        event EventHandler ClearSelectionRequested;
    }
}
