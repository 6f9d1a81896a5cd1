// Stand-in for DevExpress' WPF controls (DevExpress.Xpf.Core, .Bars, .Ribbon, .RichEdit, .Office, .SpellChecker),
// DevExpress.XtraRichEdit.Commands and DevExpress.XtraSpellChecker: not the real library. Plain WPF classes with the
// properties that 006's MainWindow (code and XAML) sets, so the XAML compiles; they draw nothing. The RichEditControl
// edits its document through the stand-in's RichEditDocumentServer.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Office;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;
using DevExpress.XtraSpellChecker;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/ribbon", "DevExpress.Xpf.Ribbon")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/richedit", "DevExpress.Xpf.RichEdit")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/office", "DevExpress.Xpf.Office.UI")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid/themekeys", "DevExpress.Xpf.Grid.Themes")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors.Settings")]

namespace DevExpress.XtraSpellChecker
{
	public enum SpellCheckMode { OnDemand, AsYouType }

	public interface ISpellChecker
	{
		SpellCheckMode SpellCheckMode { get; set; }
	}
}

namespace DevExpress.Xpf.SpellChecker
{
	/// <summary>Holds the mode only: the stand-in has no dictionaries and checks nothing.</summary>
	public class SpellChecker : ISpellChecker
	{
		public SpellCheckMode SpellCheckMode { get; set; }
	}
}

namespace DevExpress.XtraRichEdit
{
	public interface IRichEditControl : IRichEditDocumentServer { }
}

namespace DevExpress.XtraRichEdit.Commands
{
	public abstract class RichEditCommand
	{
		protected RichEditCommand(IRichEditControl control) { Control = control; }
		public IRichEditControl Control { get; }
		public abstract void Execute();
	}

	public class PrintCommand : RichEditCommand
	{
		public PrintCommand(IRichEditControl control) : base(control) { }
		/// <summary>A printer is a device: the stand-in prints nothing, and the editor goes on.</summary>
		public override void Execute() { }
	}

	public class PrintPreviewCommand : RichEditCommand
	{
		public PrintPreviewCommand(IRichEditControl control) : base(control) { }
		/// <summary>A printer is a device: the stand-in shows no preview, and the editor goes on.</summary>
		public override void Execute() { }
	}

	/// <summary>Sets the text wrap of the shapes in the selection to top-and-bottom.</summary>
	public class SetFloatingObjectTopAndBottomTextWrapTypeCommand : RichEditCommand
	{
		public SetFloatingObjectTopAndBottomTextWrapTypeCommand(IRichEditControl control) : base(control) { }
		public override void Execute()
		{
			var selection = Control.Document.Selection;
			foreach (var shape in selection.BeginUpdateDocument().Shapes.Get(selection)) shape.Properties.TextWrapType = FloatingObjectTextWrapType.TopAndBottom;
		}
	}
}

namespace DevExpress.Xpf.Core
{
	public class DXDockPanel : DockPanel
	{
		public static new void SetDock(UIElement element, Dock dock) => DockPanel.SetDock(element, dock);
		public static new Dock GetDock(UIElement element) => DockPanel.GetDock(element);
	}

	public static class DXMessageBox
	{
		public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon) => MessageBox.Show(text, caption, button, icon);
		public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon) => MessageBox.Show(owner, text, caption, button, icon);
	}
}

namespace DevExpress.Xpf.Bars
{
	public enum GlyphSize { Default, Small, Large }

	[ContentProperty("Content")]
	public class BarManager : ContentControl
	{
		public Collection<object> Items { get; } = new Collection<object>();
		public GlyphSize ToolbarGlyphSize { get; set; }
	}

	public abstract class BarItem : FrameworkContentElement
	{
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(BarItem));
		public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
		public object Content { get; set; }
	}

	public class BarButtonItem : BarItem { }
	public class BarCheckItem : BarItem { }

	public class BarEditItem : BarItem
	{
		public double EditWidth { get; set; }
	}

	[ContentProperty("ItemLinks")]
	public class BarSubItem : BarItem
	{
		public Collection<object> ItemLinks { get; } = new Collection<object>();
	}

	public class BarItemLink : FrameworkContentElement
	{
		public string BarItemName { get; set; }
	}

	public class BarButtonItemLink : BarItemLink { }
	public class BarCheckItemLink : BarItemLink { }
	public class BarSubItemLink : BarItemLink { }
}

namespace DevExpress.Xpf.Office.UI
{
	public class BarSplitButtonColorEditItem : DevExpress.Xpf.Bars.BarItem { }
	public class BarButtonColorEditItem : DevExpress.Xpf.Bars.BarItem { }
}

namespace DevExpress.Xpf.Ribbon
{
	using DevExpress.Xpf.Bars;

	public enum RibbonStyle { Office2007, Office2010, TabletOffice, OfficeSlim }

	public class DXRibbonWindow : Window { }

	[ContentProperty("ItemLinks")]
	public class ApplicationMenu : FrameworkContentElement
	{
		public Collection<object> ItemLinks { get; } = new Collection<object>();
	}

	[ContentProperty("Items")]
	public class BarButtonGroup : BarItem
	{
		public Collection<object> Items { get; } = new Collection<object>();
	}

	public class BarButtonGroupLink : BarItemLink { }

	[ContentProperty("ItemLinks")]
	public class RibbonPageGroup : FrameworkContentElement
	{
		public string Caption { get; set; }
		public Collection<object> ItemLinks { get; } = new Collection<object>();
	}

	[ContentProperty("Groups")]
	public class RibbonPage : FrameworkContentElement
	{
		public string Caption { get; set; }
		public bool IsVisible { get; set; } = true;
		public Collection<RibbonPageGroup> Groups { get; } = new Collection<RibbonPageGroup>();
	}

	[ContentProperty("Pages")]
	public abstract class RibbonPageCategoryBase : FrameworkContentElement
	{
		public string Caption { get; set; }
		public bool IsVisible { get; set; } = true;
		public Collection<RibbonPage> Pages { get; } = new Collection<RibbonPage>();
	}

	public class RibbonDefaultPageCategory : RibbonPageCategoryBase { }
	public class RibbonPageCategory : RibbonPageCategoryBase { }

	[ContentProperty("Categories")]
	public class RibbonControl : Control
	{
		public Collection<RibbonPageCategoryBase> Categories { get; } = new Collection<RibbonPageCategoryBase>();
		public ApplicationMenu ApplicationMenu { get; set; }
		public Collection<object> ToolbarItemLinks { get; } = new Collection<object>();
		public Collection<object> PageHeaderItemLinks { get; } = new Collection<object>();
		public RibbonStyle RibbonStyle { get; set; }
		public RibbonPage SelectedPage { get; set; }
	}
}

namespace DevExpress.Xpf.RichEdit
{
	using DevExpress.Xpf.Bars;
	using DevExpress.Xpf.Ribbon;

	/// <summary>The XAML's binding source of the editor commands; the stand-in offers none of them.</summary>
	public class RichEditUICommand { }

	public class GalleryStyleItem : BarItem { }
	public class PaperKindBarListItem : BarItem { }
	public class InsertMergeFieldsBarSubItem : BarSubItem { }

	/// <summary>Draws nothing; its document is edited through a RichEditDocumentServer.</summary>
	public class RichEditControl : Control, IRichEditControl
	{
		public static readonly DependencyProperty BarManagerProperty = DependencyProperty.Register("BarManager", typeof(BarManager), typeof(RichEditControl));
		public static readonly DependencyProperty RibbonProperty = DependencyProperty.Register("Ribbon", typeof(RibbonControl), typeof(RichEditControl));
		private readonly RichEditDocumentServer server = new RichEditDocumentServer();

		public BarManager BarManager { get => (BarManager)GetValue(BarManagerProperty); set => SetValue(BarManagerProperty, value); }
		public RibbonControl Ribbon { get => (RibbonControl)GetValue(RibbonProperty); set => SetValue(RibbonProperty, value); }
		public ISpellChecker SpellChecker { get; set; }

		public event EventHandler ActiveRecordChanged;
		public event HeaderFooterEditingEventHandler StartHeaderFooterEditing;
		public event HeaderFooterEditingEventHandler FinishHeaderFooterEditing;
		public event EventHandler SelectionChanged;
		public event MailMergeRecordFinishedEventHandler MailMergeRecordFinished { add => server.MailMergeRecordFinished += value; remove => server.MailMergeRecordFinished -= value; }

		public Document Document => server.Document;
		public RichEditControlOptionsBase Options => server.Options;
		public bool Modified { get => server.Modified; set => server.Modified = value; }
		public DocumentUnit Unit { get => server.Unit; set => server.Unit = value; }
		public bool IsFloatingObjectSelected => Document.Selection.Length == 1 && Document.Selection.BeginUpdateDocument().Shapes.Get(Document.Selection).Any();
		public bool IsSelectionInTable() => false;

		public void LoadDocument(Stream stream, DocumentFormat documentFormat) => server.LoadDocument(stream, documentFormat);
		public void SaveDocument(Stream stream, DocumentFormat documentFormat) => server.SaveDocument(stream, documentFormat);
		public bool CreateNewDocument(bool raiseDocumentClosing = false) => server.CreateNewDocument(raiseDocumentClosing);
		public MailMergeOptions CreateMailMergeOptions() => server.CreateMailMergeOptions();
		public void MailMerge(MailMergeOptions options, Document targetDocument) => server.MailMerge(options, targetDocument);
		public object GetService(Type serviceType) => server.GetService(serviceType);
		public void Dispose() => server.Dispose();
	}
}

// Namespaces that the callers name in a using and take nothing from.
namespace DevExpress.Xpf.Core.Serialization { internal static class NamespaceMarker { } }
namespace DevExpress.Xpf.SpellChecker.UI { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Export { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Fields { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Import.OpenXml { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Layout.Engine { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Utils { internal static class NamespaceMarker { } }
