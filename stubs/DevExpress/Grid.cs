// Stand-in for DevExpress.Xpf.Grid, DevExpress.Xpf.Editors(.Settings), DevExpress.Xpf.Printing, DevExpress.XtraPrinting,
// DevExpress.Data(.Filtering) and DevExpress.Utils: not the real library. Plain WPF classes with the properties that
// 005's DXGridControl (code and XAML) sets; the grid is a flat list (no grouping), printing links write its text only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;

namespace DevExpress.Utils
{
	public enum DefaultBoolean { True, False, Default }
}

namespace DevExpress.Data
{
	public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
	public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}

namespace DevExpress.Data.Filtering
{
	public enum FunctionOperatorType { Contains, StartsWith, EndsWith }
	public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual }
	public enum GroupOperatorType { And, Or }

	public abstract class CriteriaOperator
	{
		public static CriteriaOperator And(IEnumerable<CriteriaOperator> operands) => GroupOperator.Combine(GroupOperatorType.And, operands);
		public static CriteriaOperator Or(IEnumerable<CriteriaOperator> operands) => GroupOperator.Combine(GroupOperatorType.Or, operands);
		public static implicit operator CriteriaOperator(DateTime value) => new OperandValue(value);
	}

	public class OperandValue : CriteriaOperator
	{
		public OperandValue(object value) { Value = value; }
		public object Value { get; }
	}

	public class OperandProperty : CriteriaOperator
	{
		public OperandProperty(string propertyName) { PropertyName = propertyName; }
		public string PropertyName { get; }
	}

	public class GroupOperator : CriteriaOperator
	{
		public GroupOperator(GroupOperatorType type, IEnumerable<CriteriaOperator> operands) { OperatorType = type; Operands = operands.ToList(); }
		public GroupOperatorType OperatorType { get; }
		public IList<CriteriaOperator> Operands { get; }

		/// <summary>Null operands are left out; none gives null, one gives that operand.</summary>
		internal static CriteriaOperator Combine(GroupOperatorType type, IEnumerable<CriteriaOperator> operands)
		{
			var list = operands.Where(o => o != null).ToList();
			return list.Count == 0 ? null : list.Count == 1 ? list[0] : new GroupOperator(type, list);
		}
	}

	public class NotOperator : CriteriaOperator
	{
		public NotOperator(CriteriaOperator operand) { Operand = operand; }
		public CriteriaOperator Operand { get; }
	}

	public class FunctionOperator : CriteriaOperator
	{
		public FunctionOperator(FunctionOperatorType type, params CriteriaOperator[] operands) { OperatorType = type; Operands = operands; }
		public FunctionOperatorType OperatorType { get; }
		public IList<CriteriaOperator> Operands { get; }
	}

	public class BinaryOperator : CriteriaOperator
	{
		public BinaryOperator(CriteriaOperator left, CriteriaOperator right, BinaryOperatorType type) { LeftOperand = left; RightOperand = right; OperatorType = type; }
		public BinaryOperator(string propertyName, object value, BinaryOperatorType type) : this(new OperandProperty(propertyName), new OperandValue(value), type) { }
		public CriteriaOperator LeftOperand { get; }
		public CriteriaOperator RightOperand { get; }
		public BinaryOperatorType OperatorType { get; }
	}

	public class BetweenOperator : CriteriaOperator
	{
		public BetweenOperator(string propertyName, object begin, object end)
		{
			TestExpression = new OperandProperty(propertyName);
			BeginExpression = begin as CriteriaOperator ?? new OperandValue(begin);
			EndExpression = end as CriteriaOperator ?? new OperandValue(end);
		}
		public CriteriaOperator TestExpression { get; }
		public CriteriaOperator BeginExpression { get; }
		public CriteriaOperator EndExpression { get; }
	}

	public class InOperator : CriteriaOperator
	{
		public InOperator(string propertyName, IEnumerable values) { LeftOperand = new OperandProperty(propertyName); Operands = values.Cast<object>().Select(v => (CriteriaOperator)new OperandValue(v)).ToList(); }
		public CriteriaOperator LeftOperand { get; }
		public IList<CriteriaOperator> Operands { get; }
	}
}

namespace DevExpress.XtraPrinting
{
	public class PdfExportOptions
	{
		public bool ShowPrintDialogOnOpen { get; set; }
	}

	public class XlsExportOptions
	{
		public bool RawDataMode { get; set; }
		public bool ShowGridLines { get; set; }
	}
}

namespace DevExpress.Xpf.Printing
{
	using DevExpress.Xpf.Grid;

	public enum TargetType { None, Text }

	public static class ExportSettings
	{
		public static readonly DependencyProperty TargetTypeProperty = DependencyProperty.RegisterAttached("TargetType", typeof(TargetType), typeof(ExportSettings), new PropertyMetadata(TargetType.None));
		public static void SetTargetType(DependencyObject element, TargetType value) => element.SetValue(TargetTypeProperty, value);
		public static TargetType GetTargetType(DependencyObject element) => (TargetType)element.GetValue(TargetTypeProperty);
	}

	public interface IPrintableControl { }

	public class XtraPageSettingsBase
	{
		public bool Landscape { get; set; }
		public int LeftMargin { get; set; }
		public int RightMargin { get; set; }
		public int TopMargin { get; set; }
		public int BottomMargin { get; set; }
		public PaperKind PaperKind { get; set; } = PaperKind.A4;
	}

	public class PrintingSystemBase
	{
		public XtraPageSettingsBase PageSettings { get; } = new XtraPageSettingsBase();
	}

	/// <summary>
	/// Printing a WPF control needs DevExpress' layout and rendering: this stand-in has none. It writes the grid's text:
	/// the page header, the column titles, the rows and the page footer; the PDF as lines (cells apart by " | ",
	/// 50 lines an A4 page, header and footer on each), the Excel export (xlsx) a row each into one worksheet.
	/// </summary>
	public class PrintableControlLink : IDisposable
	{
		const int LinesPerPage = 50;
		string header, footer;
		List<GridColumn> columns = new List<GridColumn>();
		List<object[]> rows = new List<object[]>();

		public PrintableControlLink(IPrintableControl control) { Control = control; }
		public IPrintableControl Control { get; }
		public DataTemplate PageHeaderTemplate { get; set; }
		public DataTemplate PageFooterTemplate { get; set; }
		public string DocumentName { get; set; }
		public PrintingSystemBase PrintingSystem { get; } = new PrintingSystemBase();

		public void CreateDocument(bool buildPagesInBackground)
		{
			header = Text(PageHeaderTemplate);
			footer = Text(PageFooterTemplate);
			var grid = (Control as TableView)?.Grid;
			if (grid != null)
			{
				columns = grid.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
				rows = grid.GetRowValues(columns);
			}
		}

		public void ExportToPdf(Stream stream, PdfExportOptions options)
		{
			var lines = rows.Select(row => string.Join(" | ", row.Select(Format))).ToList();
			var pages = new List<string>();
			for (int i = 0; i == 0 || i < lines.Count; i += LinesPerPage)
			{
				var page = new[] { header, string.Join(" | ", columns.Select(c => Format(c.Header))) }.Concat(lines.Skip(i).Take(LinesPerPage)).Concat(new[] { footer });
				pages.Add(string.Join("\n", page.Where(l => l != null)));
			}
			DevExpress.XtraRichEdit.DocumentStorage.WritePdf(pages, stream);
		}

		public void ExportToXls(Stream stream, XlsExportOptions options)
		{
			using (var workbook = new ClosedXML.Excel.XLWorkbook())
			{
				var sheet = workbook.AddWorksheet(string.IsNullOrEmpty(DocumentName) ? "Liste" : DocumentName);
				var line = 1;
				if (header != null) sheet.Cell(line++, 1).Value = header;
				for (int c = 0; c < columns.Count; c++) sheet.Cell(line, c + 1).Value = Format(columns[c].Header);
				foreach (var row in rows)
				{
					line++;
					for (int c = 0; c < row.Length; c++) sheet.Cell(line, c + 1).Value = ExcelValue(row[c]);
				}
				if (footer != null) sheet.Cell(line + 1, 1).Value = footer;
				workbook.SaveAs(stream);
			}
		}

		public void Dispose() { }

		/// <summary>The text of a page header or footer: the EditValue of the TextEdit that the template makes.</summary>
		static string Text(DataTemplate template) => template == null ? null : Format((template.LoadContent() as TextEdit)?.EditValue);

		/// <summary>Raw data: numbers, dates and truth values as such, the rest as text.</summary>
		static ClosedXML.Excel.XLCellValue ExcelValue(object value) =>
			value is DateTime date ? date : value is bool flag ? flag
			: value is int || value is long || value is short || value is decimal || value is double || value is float ? Convert.ToDouble(value) : (ClosedXML.Excel.XLCellValue)Format(value);

		static string Format(object value) => value is DateTime date ? (date.TimeOfDay == TimeSpan.Zero ? date.ToString("d") : date.ToString("g")) : value?.ToString() ?? "";
	}
}

namespace DevExpress.Xpf.Editors
{
	public enum MaskType { None, Numeric, DateTime, RegEx, Simple }

	public class TextEdit : Control
	{
		public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(TextEdit));
		public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
	}
}

namespace DevExpress.Xpf.Editors.Settings
{
	public enum EditSettingsHorizontalAlignment { Default, Left, Right, Center, Stretch }

	public class BaseEditSettings : DependencyObject
	{
		public EditSettingsHorizontalAlignment HorizontalContentAlignment { get; set; }
	}

	public class TextEditSettings : BaseEditSettings
	{
		public TextWrapping TextWrapping { get; set; }
		public VerticalAlignment VerticalContentAlignment { get; set; }
		public string Mask { get; set; }
		public MaskType MaskType { get; set; }
		public bool MaskUseAsDisplayFormat { get; set; }
	}

	public class DateEditSettings : TextEditSettings { }
	public class CheckEditSettings : BaseEditSettings { }
}

namespace DevExpress.Xpf.Grid.Themes
{
	public enum TableViewThemeKeys { DefaultPrintCellStyle, DefaultPrintHeaderStyle }

	/// <summary>A resource key naming a style of DevExpress' theme (the stand-in ships no theme).</summary>
	public class TableViewThemeKeyExtension : ResourceKey
	{
		public TableViewThemeKeys ResourceKey { get; set; }
		public override System.Reflection.Assembly Assembly => typeof(TableViewThemeKeyExtension).Assembly;
		public override object ProvideValue(IServiceProvider serviceProvider) => this;
		public override bool Equals(object obj) => obj is TableViewThemeKeyExtension k && k.ResourceKey == ResourceKey;
		public override int GetHashCode() => ResourceKey.GetHashCode();
	}
}

namespace DevExpress.Xpf.Grid
{
	public enum GridViewNavigationStyle { Row, Cell, None }
	public enum ColumnFilterMode { Value, DisplayText }
	public enum AutoFilterCondition { Default, Like, Equals, Contains }

	public struct GridColumnWidth
	{
		public GridColumnWidth(double value) { Value = value; }
		public double Value { get; }
		public static explicit operator GridColumnWidth(double value) => new GridColumnWidth(value);
	}

	public class GridColumn : FrameworkContentElement
	{
		public string FieldName { get; set; }
		public object Header { get; set; }
		public UnboundColumnType UnboundType { get; set; }
		public BindingBase Binding { get; set; }
		public DataTemplate CellTemplate { get; set; }
		public BaseEditSettings EditSettings { get; set; }
		public AutoFilterCondition AutoFilterCondition { get; set; }
		public ColumnFilterMode ColumnFilterMode { get; set; }
		public DefaultBoolean AllowSorting { get; set; } = DefaultBoolean.Default;
		public Style PrintCellStyle { get; set; }
		public Style PrintColumnHeaderStyle { get; set; }
		public int VisibleIndex { get; set; } = -1;
		public bool Visible { get; set; } = true;
		public bool IsGrouped => false;
		public GridColumnWidth Width { get; set; }
		public double MinWidth { get; set; }
		public double ActualWidth => Math.Max(Width.Value, MinWidth);
	}

	public class GridColumnCollection : ObservableCollection<GridColumn>
	{
		public void BeginUpdate() { }
		public void EndUpdate() { }
	}

	public class GridSummaryItem
	{
		public string FieldName { get; set; }
		public SummaryItemType SummaryType { get; set; }
		public string DisplayFormat { get; set; }
		public string ShowInColumn { get; set; }
	}

	public class GridSummaryItemCollection : ObservableCollection<GridSummaryItem>
	{
		public GridSummaryItem Add(SummaryItemType summaryType, string fieldName)
		{
			var item = new GridSummaryItem { SummaryType = summaryType, FieldName = fieldName };
			Add(item);
			return item;
		}
	}

	public class GridSortInfo
	{
		public GridSortInfo(string fieldName, ListSortDirection sortOrder) { FieldName = fieldName; SortOrder = sortOrder; }
		public string FieldName { get; }
		public ListSortDirection SortOrder { get; }
		public int SortIndex { get; internal set; }
	}

	public class GridSortInfoCollection : ObservableCollection<GridSortInfo>
	{
		protected override void InsertItem(int index, GridSortInfo item)
		{
			base.InsertItem(index, item);
			for (int i = 0; i < Count; i++) this[i].SortIndex = i;
		}
	}

	public class GridColumnDataEventArgs : EventArgs
	{
		public bool IsGetData { get; set; }
		public int ListSourceRowIndex { get; set; }
		public object Value { get; set; }
	}
	public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);

	public abstract class DataViewBase : Control { }

	public class TableView : DataViewBase, IPrintableControl
	{
		public DataTemplate DataRowTemplate { get; set; }
		/// <summary>The grid whose View this is (the printing link reads its rows).</summary>
		internal GridControl Grid { get; set; }
	}

	public abstract class DataControlBase : Control
	{
		public static bool AllowInfiniteGridSize { get; set; }
	}

	/// <summary>A flat grid: row handle = list index, no group rows (GroupCount is kept, not applied).</summary>
	[ContentProperty("Columns")]
	public class GridControl : DataControlBase
	{
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(GridControl));
		public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public GridColumnCollection Columns { get; } = new GridColumnCollection();
		public GridSummaryItemCollection TotalSummary { get; } = new GridSummaryItemCollection();
		public GridSortInfoCollection SortInfo { get; } = new GridSortInfoCollection();
		DataViewBase view;
		public DataViewBase View { get => view; set { view = value; if (value is TableView table) table.Grid = this; } }
		public string FilterString { get; set; }
		public CriteriaOperator FilterCriteria { get; set; }
		public bool IsFilterEnabled { get; set; } = true;
		public int GroupCount { get; set; }
		public event GridColumnDataEventHandler CustomUnboundColumnData;

		public int VisibleRowCount => (ItemsSource as IEnumerable)?.Cast<object>().Count() ?? 0;
		public int GetRowHandleByListIndex(int listIndex) => listIndex;
		public int GetRowHandleByVisibleIndex(int visibleIndex) => visibleIndex;
		public int GetRowVisibleIndexByHandle(int rowHandle) => rowHandle;
		public bool IsGroupRowHandle(int rowHandle) => rowHandle < 0;
		public bool IsGroupRowExpanded(int rowHandle) => true;
		public int GetParentRowHandle(int rowHandle) => int.MinValue;
		public int GetChildRowCount(int rowHandle) => 0;
		public int GetChildRowHandle(int rowHandle, int childIndex) => int.MinValue;
		public void ExpandAllGroups() { }
		public void ClearGrouping() => GroupCount = 0;
		public void ClearSorting() => SortInfo.Clear();
		public void UnselectAll() { }
		public void UpdateTotalSummary() { }

		/// <summary>
		/// The cells of the columns, a row each item: bound columns through their binding on the item (a path from the cell's
		/// RowData.Row is taken from the item), unbound ones through CustomUnboundColumnData.
		/// </summary>
		internal List<object[]> GetRowValues(IList<GridColumn> columns)
		{
			var items = (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
			return items.Select((item, index) => columns.Select(column =>
			{
				if (column.UnboundType != UnboundColumnType.Bound)
				{
					var e = new GridColumnDataEventArgs { IsGetData = true, ListSourceRowIndex = index };
					CustomUnboundColumnData?.Invoke(this, e);
					return e.Value;
				}
				var binding = column.Binding as Binding;
				var path = binding?.Path?.Path ?? column.FieldName;
				return path == null ? null : CellValue.Of(item, path.StartsWith("RowData.Row.") ? path.Substring("RowData.Row.".Length) : path, binding?.Converter);
			}).ToArray()).ToList();
		}

		/// <summary>Evaluates a binding path on an item with WPF's binding engine (custom type descriptors and converters included).</summary>
		class CellValue : DependencyObject
		{
			static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(CellValue));

			public static object Of(object item, string path, IValueConverter converter)
			{
				var cell = new CellValue();
				BindingOperations.SetBinding(cell, ValueProperty, new Binding(path) { Source = item, Converter = converter, Mode = BindingMode.OneTime });
				return cell.GetValue(ValueProperty);
			}
		}
	}
}
