using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit.API.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

namespace RenriNex.ValreRix.Basismodul
{
    public partial class DXGridControl : UserControl, IDisposable
    {

        private static object sync;

        static DXGridControl()
        {
            sync = new object();
            DevExpress.Xpf.Grid.DataControlBase.AllowInfiniteGridSize = true;
        }

        private IGridViewModel viewModel;

        private List<GridColumn> addedColumns = new List<GridColumn>();

        public DXGridControl()
        {
            this.InitializeComponent();
            DataContextChanged += Grid_DataContextChanged;
        }

        private void Grid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            viewModel = (IGridViewModel)e.NewValue;
            if (viewModel == null)
                return;
            viewModel.ExpandAllGroupsRequested += (sender2, e2) => grid.ExpandAllGroups();
            viewModel.ClearSelectionRequested += (sender2, e2) => ClearSelection();
            grid.MouseDoubleClick -= grid_MouseDoubleClick;
            grid.MouseDoubleClick += grid_MouseDoubleClick;

            grid.Columns.BeginUpdate();
            foreach (var oldCol in addedColumns)
                grid.Columns.Remove(oldCol);
            var columns = viewModel.ColumnDefinitions.Select(def => CreateColumn(def)).ToList();
            addedColumns = columns;
            foreach (var col in columns)
            {
                grid.Columns.Add(col);
            }
            grid.Columns.EndUpdate();

            UpdateGridLayout();

            foreach (var summary in grid.TotalSummary)
            {
                var column = viewModel.ColumnDefinitions.FirstOrDefault(cd => String.Format("Value.{0}", cd.Path) == summary.FieldName);
                if (column != null)
                {
                    if (column.Type == ListenlayoutColumnType.Currency && summary.SummaryType == SummaryItemType.Sum)
                        summary.DisplayFormat = "{0:c}";
                    else if (column.Type == ListenlayoutColumnType.Decimal && summary.SummaryType == SummaryItemType.Sum)
                        summary.DisplayFormat = "{0:n}";
                    else if (summary.SummaryType == SummaryItemType.Count)
                    {
                        summary.DisplayFormat = "{0:n0}";
                    }
                }

            }

            var template = new FrameworkElementFactory(typeof(TextBlock));
            template.SetValue(TextBlock.PaddingProperty, new Thickness(3));
            template.SetValue(TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Right);
            template.SetValue(TextBlock.TextProperty, new Binding("Value"));
            Nr.CellTemplate = new DataTemplate { VisualTree = template };

            var template2 = new FrameworkElementFactory(typeof(StackPanel));
            template2.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
            var dataRowSlave = new FrameworkElementFactory(typeof(ContentPresenter));
            dataRowSlave.SetValue(ContentPresenter.ContentProperty, new Binding());
            dataRowSlave.SetValue(ContentPresenter.ContentTemplateProperty, new Binding("View.DefaultDataRowTemplate"));
            template2.AppendChild(dataRowSlave);

            var detailRow = new FrameworkElementFactory(typeof(ContentPresenter));
            detailRow.SetValue(ContentPresenter.ContentProperty, new Binding("Row.Detail"));
            detailRow.SetValue(ContentPresenter.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Right);
            template2.AppendChild(detailRow);

            tableView.DataRowTemplate = new DataTemplate { VisualTree = template2 };
            grid.CustomUnboundColumnData -= grid_CustomUnboundColumnData;
            grid.CustomUnboundColumnData += grid_CustomUnboundColumnData;
        }

        public void Dispose()
        {
            var frame = new DispatcherFrame(true);
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => frame.Continue = false), DispatcherPriority.ApplicationIdle, null);
            Dispatcher.PushFrame(frame);
        }

        private void UpdateGridLayout()
        {
            if (viewModel.Layout != null)
            {
                GridControlHelper.RestoreFromGridLayout(grid, viewModel.Layout);
            }
        }

        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            grid.UpdateTotalSummary();
        }

        public event EventHandler DoubleClick;

        public void ClearSelection()
        {
            grid.UnselectAll();
        }

        public byte[] CreatePdf(string name, StyledText header, StyledText footer, bool landscape, Margins margins, string paperSizeName)
        {
            lock (sync)
            {
                using (MemoryStream ms = new MemoryStream())
                using (PrintableControlLink link = new PrintableControlLink((TableView)grid.View))
                {
                    if (header != null)
                    {
                        link.PageHeaderTemplate = CreateDataTemplate(header);
                    }
                    if (footer != null)
                    {
                        link.PageFooterTemplate = CreateDataTemplate(footer);
                    }
                    link.DocumentName = name;
                    link.CreateDocument(false);

                    link.PrintingSystem.PageSettings.Landscape = landscape;
                    link.PrintingSystem.PageSettings.LeftMargin = margins.Left;
                    link.PrintingSystem.PageSettings.RightMargin = margins.Right;
                    link.PrintingSystem.PageSettings.TopMargin = margins.Top;
                    link.PrintingSystem.PageSettings.BottomMargin = margins.Bottom;
                    link.PrintingSystem.PageSettings.PaperKind = paperSizeName == "A3" ? PaperKind.A3 : PaperKind.A4; ;

                    link.ExportToPdf(ms, new PdfExportOptions { ShowPrintDialogOnOpen = false });
                    return ms.ToArray();
                }
            }
        }


        public byte[] Export(bool landscape, Margins margins, string paperSizeName)
        {
            using (MemoryStream ms = new MemoryStream())
            using (PrintableControlLink link = new PrintableControlLink(tableView))
            {
                link.CreateDocument(false);
                link.PrintingSystem.PageSettings.Landscape = true;

                link.PrintingSystem.PageSettings.Landscape = landscape;
                link.PrintingSystem.PageSettings.LeftMargin = margins.Left;
                link.PrintingSystem.PageSettings.RightMargin = margins.Right;
                link.PrintingSystem.PageSettings.TopMargin = margins.Top;
                link.PrintingSystem.PageSettings.BottomMargin = margins.Bottom;
                link.PrintingSystem.PageSettings.PaperKind = paperSizeName == "A3" ? PaperKind.A3 : PaperKind.A4; ;
                link.ExportToXls(ms, new XlsExportOptions { RawDataMode = true, ShowGridLines = true });
                return ms.ToArray();

            }
        }

        private DataTemplate CreateDataTemplate(StyledText styledText)
        {
            var template = new FrameworkElementFactory(typeof(DevExpress.Xpf.Editors.TextEdit));
            template.SetValue(TextEdit.EditValueProperty, styledText.Text);
            if (styledText.FontSize > 0)
            {
                template.SetValue(Control.FontSizeProperty, styledText.FontSize);
            }
            template.SetValue(Control.FontWeightProperty, styledText.FontWeight);
            template.SetValue(Control.HorizontalContentAlignmentProperty, styledText.HorizontalContentAlignment);
            template.SetValue(FrameworkElement.WidthProperty, new Binding("UsablePageWidth") { Mode = BindingMode.OneWay });
            template.SetValue(ExportSettings.TargetTypeProperty, TargetType.Text);
            return new DataTemplate { VisualTree = template };
        }

        private GridColumn CreateColumn(ListenlayoutColumnDefinition definition)
        {
            var column = new GridColumn
            {
                Header = definition.Header,
                VisibleIndex = Int32.MaxValue,
                AllowSorting = DefaultBoolean.True,
                Name = definition.Path.Replace('.', '_'),
                MinWidth = 20,
                ColumnFilterMode = DevExpress.Xpf.Grid.ColumnFilterMode.Value,
            };
            if (definition.Type == ListenlayoutColumnType.Bool)
            {
                column.Binding = new Binding($"RowData.Row.Value.{definition.Path}") { RelativeSource = new RelativeSource(RelativeSourceMode.Self), Converter = new BoolConverter() };
            }
            else
            {
                column.Binding = new Binding($"RowData.Row.Value.{definition.Path}") { RelativeSource = new RelativeSource(RelativeSourceMode.Self) };
            }

            if (definition.Type == ListenlayoutColumnType.DateTime)
            {
                var editSettings = new DevExpress.Xpf.Editors.Settings.DateEditSettings() { TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top };
                column.EditSettings = editSettings;
                column.AutoFilterCondition = AutoFilterCondition.Contains;
                column.PrintCellStyle = (Style)FindResource("ArialPrintCellStyle");
                column.PrintColumnHeaderStyle = (Style)FindResource("ArialPrintColumnHeaderStyle");
            }
            else if (definition.Type == ListenlayoutColumnType.Bool)
            {
                column.EditSettings = new CheckEditSettings();
            }
            else
            {
                var editSettings = new TextEditSettings { TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top };
                if (definition.Type == ListenlayoutColumnType.Decimal)
                {
                    editSettings.HorizontalContentAlignment = EditSettingsHorizontalAlignment.Right;
                }
                if (definition.Type == ListenlayoutColumnType.Currency)
                {
                    editSettings.Mask = "c";
                    editSettings.MaskType = MaskType.Numeric;
                    editSettings.MaskUseAsDisplayFormat = true;
                }
                column.EditSettings = editSettings;
                column.PrintCellStyle = (Style)FindResource("ArialPrintCellStyle");
                column.PrintColumnHeaderStyle = (Style)FindResource("ArialPrintColumnHeaderStyle");
            }
            return column;
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.IsGetData)
            {
                var rowHandle = grid.GetRowHandleByListIndex(e.ListSourceRowIndex);
                if (!grid.IsGroupRowHandle(rowHandle))
                {
                    var groupHandle = grid.GetParentRowHandle(rowHandle);
                    if (groupHandle != Int32.MinValue)
                    {
                        var minIndexInGroup = GetMinVisibleIndex(groupHandle);
                        e.Value = rowHandle - minIndexInGroup + 1;
                    }
                    else
                    {
                        e.Value = grid.GetRowVisibleIndexByHandle(rowHandle) + 1;
                    }
                }
            }

        }

        private int GetMinVisibleIndex(int groupHandle)
        {
            int result = int.MaxValue;
            for (int i = 0; i < grid.GetChildRowCount(groupHandle); i++)
            {
                int handle = grid.GetChildRowHandle(groupHandle, i);
                if (handle < result)
                    result = handle;
            }
            return result;

        }

        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DoubleClick?.Invoke(this, EventArgs.Empty);
        }

        internal List<int> GetDataRowHandles()
        {
            List<int> result = new List<int>();
            for (int i = 0; i < grid.VisibleRowCount; i++)
            {
                var rowHandle = grid.GetRowHandleByVisibleIndex(i);
                if (grid.IsGroupRowHandle(rowHandle) && !grid.IsGroupRowExpanded(rowHandle))
                {
                    result.AddRange(GetDataRowHandlesInGroup(rowHandle));
                }
                else
                {
                    if (!grid.IsGroupRowHandle(rowHandle))
                        result.Add(rowHandle);
                }
            }
            return result;
        }

        private List<int> GetDataRowHandlesInGroup(int groupRowHandle)
        {
            List<int> result = new List<int>();
            for (int i = 0; i < grid.GetChildRowCount(groupRowHandle); i++)
            {
                var rowHandle = grid.GetChildRowHandle(groupRowHandle, i);
                if (grid.IsGroupRowHandle(rowHandle))
                {
                    result.AddRange(GetDataRowHandlesInGroup(rowHandle));
                }
                else
                {
                    result.Add(rowHandle);
                }
            }
            return result;
        }
    }

    public class IsNullConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return true;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new IsNullConverter();
        }
    }

    public class NavigationStyleConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (GridControlNavigationStyle)value == GridControlNavigationStyle.Row ? DevExpress.Xpf.Grid.GridViewNavigationStyle.Row : (GridControlNavigationStyle)value == GridControlNavigationStyle.Cell ? DevExpress.Xpf.Grid.GridViewNavigationStyle.Cell : DevExpress.Xpf.Grid.GridViewNavigationStyle.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new NavigationStyleConverter();
        }
    }

#if DX_TEMPLATE_REGION_005 // a copy of the form editor's DxTemplateRegion (Model/DxTemplateDocument.cs), which is built
    public class DxTemplateRegion
    {
        public DxTemplateRegion(DocumentRange beginRange, string name, DocumentRange endRange)
        {
            this.BeginRange = beginRange;
            SubDocument doc = beginRange.BeginUpdateDocument();
            this.EndRange = endRange;
            this.Name = name;
            this.Range = doc.CreateRange(beginRange.Start, endRange.End.ToInt() - beginRange.Start.ToInt());
            int dx = endRange.Start.ToInt() - beginRange.End.ToInt();
            this.InnerRange = doc.CreateRange(beginRange.End, dx >= 0 ? dx : 0);
            beginRange.EndUpdateDocument(doc);
        }

        public DocumentRange Range { get; private set; }
        public DocumentRange BeginRange { get; private set; }
        public DocumentRange InnerRange { get; set; }
        public DocumentRange EndRange { get; private set; }
        public string Name { get; private set; }
    }
#endif
}
