/*
 * Holds the state that a data grid view binds to. It picks one of three fixed list layout
 * definitions by the layout's Definition name and builds its columns from it. It keeps display
 * flags in the property Store and derives a page-width marker from the layout's paper settings.
 * The view does the grid work when the model raises events: returning its layout, best-fit,
 * expanding groups and clearing the selection. The view reports its selection back through
 * SetSelectedItems. SaveToGridLayout copies the view's current layout into the Listenlayout, and
 * IsDirty and Export rely on it. EnumRemoteFetchPaths lists the properties and per-column value
 * paths to fetch remotely.
 */
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    public class GridControlModel : ViewViewModel, IGridViewModel, IPrintViewSource, ISelectedGridRowsProvider, IRemoteFetchHint
    {
        /// <summary>
        /// The definitions that GetDefinition chooses from, in order; the first entry also serves
        /// as the fallback.
        /// </summary>
        private static readonly IEnumerable<IListenlayoutDefinition> definitions = new IListenlayoutDefinition[]
        {
            new SchülerBewegungListenlayoutDefinition(),
            new LehrerListenlayoutDefinition(),
            new LehrerBewegungListenlayoutDefinition()
        };

        private readonly BasisItemContext context;
        private readonly Listenlayout layout;
        private readonly ListenlayoutColumnDefinition[] columnDefinitionsPrimary;
        private readonly ListenlayoutColumnDefinition[] columnDefinitions;
        private readonly IListenlayoutDefinition definition;
        /// <summary>
        /// Written only by SetSelectedItems and null until the first call; SelectedItems turns that
        /// null into an empty array.
        /// </summary>
        private IEnumerable<GridRowViewModel> selectedItems;

        public static IListenlayoutDefinition GetDefinition(Listenlayout layout)
        {
            // Matches the definition Name exactly against layout.Definition. A name that matches
            // none, including null, falls through to the first entry, so a layout always gets a
            // definition.
            IListenlayoutDefinition result = definitions.FirstOrDefault(def => def.Name == layout.Definition);
            if (result == null)
            {
                result = definitions.First();
            }
            return result;
        }

        public GridControlModel(ViewModel owner, BasisItemContext context, Listenlayout layout) : base(owner)
        {
            this.context = context;
            this.layout = layout;
            definition = GetDefinition(layout);
            // The primary columns are made into an array first so that Union puts them ahead of
            // the rest columns. Union also drops any rest column that equals a primary one.
            columnDefinitionsPrimary = definition.CreatePrimaryColumns().ToArray();
            IEnumerable<ListenlayoutColumnDefinition> restColumns = definition.CreateRestColumns(context);
            columnDefinitions = columnDefinitionsPrimary.Union(restColumns).ToArray();
            // This subscription keeps PageMargin and PageMarginText in step with later changes to
            // the paper settings, and it makes the layout hold a reference to this model.
            layout.PageSettingsChanged += layout_MarginsChanged;
            // Computes the margin once now, because the handler runs only when settings change
            // later.
            UpdatePageMargin();
            ShowFilterPanel = false;
            NavigationStyle = GridControlNavigationStyle.Row;
            ShowPageMargin = false;
            ColumnChooserVisibility = Visibility.Collapsed;
        }

        public event EventHandler<ResultEventArgs<GridLayout>> LayoutRequested;
        public event EventHandler BestFitRequested;
        public event EventHandler ExpandAllGroupsRequested;
        public event EventHandler ClearSelectionRequested;

        public IListenlayoutDefinition Definition
        {
            get
            {
                return definition;
            }
        }

        public IEnumerable<ListenlayoutColumnDefinition> ColumnDefinitions
        {
            get
            {
                return columnDefinitions;
            }
        }

        public GridLayout Layout
        {
            get
            {
                return layout.GridLayout;
            }
        }

        public string Name
        {
            get { return Store.Get(() => Name); }
            set { Store.Set(() => Name, value); }
        }

        public string PrintTitel
        {
            get { return Store.Get(() => PrintTitel); }
            set { Store.Set(() => PrintTitel, value); }
        }

        public Thickness PageMargin
        {
            get { return Store.Get(() => PageMargin); }
            set { Store.Set(() => PageMargin, value); }
        }

        public string PageMarginText
        {
            get { return Store.Get(() => PageMarginText); }
            set { Store.Set(() => PageMarginText, value); }
        }

        public IEnumerable<GridRowViewModel> ItemsSource
        {
            get { return Store.Get(() => ItemsSource); }
            set { Store.Set(() => ItemsSource, value); }
        }

        public bool ShowLoadingPanel
        {
            get { return Store.Get(() => ShowLoadingPanel); }
            set { Store.Set(() => ShowLoadingPanel, value); }
        }

        public bool AllowEditing
        {
            get { return Store.Get(() => AllowEditing); }
            set { Store.Set(() => AllowEditing, value); }
        }

        public bool ShowAutoFilterRow
        {
            get { return Store.Get(() => ShowAutoFilterRow); }
            set { Store.Set(() => ShowAutoFilterRow, value); }
        }

        public bool ShowFilterPanel
        {
            get { return Store.Get(() => ShowFilterPanel); }
            set { Store.Set(() => ShowFilterPanel, value); }
        }

        public bool ShowGroupPanel
        {
            get { return Store.Get(() => ShowGroupPanel); }
            set { Store.Set(() => ShowGroupPanel, value); }
        }

        public GridControlNavigationStyle NavigationStyle
        {
            get { return Store.Get(() => NavigationStyle); }
            set { Store.Set(() => NavigationStyle, value); }
        }

        public bool ShowTotalSummary
        {
            get { return Store.Get(() => ShowTotalSummary); }
            set { Store.Set(() => ShowTotalSummary, value); }
        }

        public bool ShowVerticalLines
        {
            get { return Store.Get(() => ShowVerticalLines); }
            set { Store.Set(() => ShowVerticalLines, value); }
        }

        public bool ShowIndicator
        {
            get { return Store.Get(() => ShowIndicator); }
            set { Store.Set(() => ShowIndicator, value); }
        }

        /// <summary>
        /// This property has no stored value of its own. It reads and writes PageMarginVisibility,
        /// so a Hidden value reads as false, and setting false gives Collapsed, not Hidden.
        /// </summary>
        public bool ShowPageMargin
        {
            get
            {
                return PageMarginVisibility == Visibility.Visible;
            }
            set
            {
                PageMarginVisibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This property is marked for remote fetch by the attribute. The other display flags are
        /// listed by name in EnumRemoteFetchPaths.
        /// </summary>
        [Remote(Fetch = true)]
        public Visibility PageMarginVisibility
        {
            get { return Store.Get(() => PageMarginVisibility); }
            set { Store.Set(() => PageMarginVisibility, value); }
        }

        public Visibility ColumnChooserVisibility
        {
            get { return Store.Get(() => ColumnChooserVisibility); }
            set { Store.Set(() => ColumnChooserVisibility, value); }
        }

        public void SetSelectedItems(object[] items)
        {
            // Copies the items into an array, so later changes to the caller's array do not change
            // the selection. Cast throws InvalidCastException if any item is not a
            // GridRowViewModel.
            selectedItems = items.Cast<GridRowViewModel>().ToArray();
        }

        private void layout_MarginsChanged(object sender, EventArgs e)
        {
            UpdatePageMargin();
        }

        private void UpdatePageMargin()
        {
            // Printable width in the paper's units divided by 25.4 below, so millimetres. In
            // landscape the paper height is the horizontal extent. Example: 210 wide with 20 left
            // and 20 right margins gives 170.
            double widthMm = (layout.Landscape ? layout.PaperSize.HeightM : layout.PaperSize.WidthM) - layout.MarginLeftM - layout.MarginRightM;
            // Converts millimetres to WPF units at 96 per inch and sets only the left component.
            // For example, 170 / 25.4 * 96 ≈ 642.5.
            PageMargin = new Thickness(widthMm / 25.4 * 96d, 0d, 0d, 0d);
            PageMarginText = layout.PaperSizeName;
        }

        internal void ExpandAllGroups()
        {
            // The view does the expansion; the model only raises the request.
            SafeHelper.InvokeSafe(ExpandAllGroupsRequested, this);
        }

        internal void BestFit()
        {
            SafeHelper.InvokeSafe(BestFitRequested, this);
        }

        public IEnumerable<GridRowViewModel> SelectedItems
        {
            get
            {
                if (selectedItems == null)
                {
                    return new GridRowViewModel[0];
                }
                return selectedItems;
            }
        }

        internal void ClearSelection()
        {
            SafeHelper.InvokeSafe(ClearSelectionRequested, this);
        }

        /// <summary>
        /// The view sets args.Result when it handles LayoutRequested. If there is no handler or the
        /// result stays null, the stored GridLayout is kept and returned unchanged.
        /// </summary>
        internal GridLayout SaveToGridLayout()
        {
            ResultEventArgs<GridLayout> args = new ResultEventArgs<GridLayout>();
            SafeHelper.InvokeSafe(LayoutRequested, this, args);
            if (!ReferenceEquals(args.Result, null))
            {
                layout.GridLayout = args.Result;
            }
            return layout.GridLayout;
        }

        internal bool IsDirty(GridLayout storedLayout)
        {
            // Calls SaveToGridLayout, so checking for changes also overwrites the layout's
            // GridLayout with the view's current one.
            return !GridLayout.Equals(SaveToGridLayout(), storedLayout);
        }

        internal byte[] Export()
        {
            // Pulls the view's current layout into the Listenlayout first, so the export shows the
            // columns as they are now arranged.
            SaveToGridLayout();
            return GridAbstractionLayer.Instance.Export(this, layout.Landscape, layout.Margins, layout.PaperSizeName);
        }

        public byte[] CreatePdf()
        {
            // Unlike Export, this does not call SaveToGridLayout first. The subtitle is today's
            // date in the current culture's long date pattern ("D"), centred under the bold
            // 16-point title.
            return GridAbstractionLayer.Instance.CreatePdf(this, Name,
                new StyledText(PrintTitel) { FontSize = 16d, FontWeight = FontWeights.Bold },
                new StyledText(string.Format("{0:D}", DateTime.Now)) { HorizontalContentAlignment = HorizontalAlignment.Center },
                layout.Landscape, layout.Margins, layout.PaperSizeName);
        }

        public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
        {
            // Each column adds a path such as "ItemsSource?[].Value.Name" for a column Path of
            // "Name". Union with the fixed property names removes duplicates before they are
            // added.
            remoteFetchPaths.AddRange(columnDefinitions
                .Select(cd => string.Format("ItemsSource?[].Value.{0}", cd.Path))
                .Union(new string[]
                {
                    "ShowGroupPanel", "ShowAutoFilterRow", "ColumnChooserVisibility", "AllowEditing", "ShowLoadingPanel",
                    "ShowFilterPanel", "NavigationStyle", "ShowVerticalLines", "ShowIndicator", "ShowTotalSummary", "ItemsSource?[]"
                })
                .ToArray());
        }
    }
}
