// Stand-in for DevExpress.XtraRichEdit.API.Native (the rich-edit document API): not the real library.
// A document is plain text; a field is stored inline as \u0013 code \u0014 result \u0015 (as Word's binary format does),
// shapes and images sit on an anchor character \uFFFC. Ranges follow insertions and deletions. No layout, no formatting.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Office;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.XtraRichEdit.API.Native
{
	public enum HeaderFooterType { First, Odd, Even, Primary = Odd }
	public enum InsertOptions { KeepSourceFormatting, MatchDestinationFormatting, KeepTextOnly }
	public enum MergeMode { NewParagraph, NewSection, JoinTables }
	public enum ShapeRelativeHorizontalPosition { Page, Character, Column, Margin }
	public enum ShapeRelativeVerticalPosition { Page, Line, Paragraph, Margin }

	public class MailMergeOptions
	{
		public MergeMode MergeMode { get; set; }
	}

	public class DocumentPosition
	{
		internal readonly SubDocument Doc;
		internal readonly int Pos;
		internal DocumentPosition(SubDocument doc, int pos) { Doc = doc; Pos = pos; }
		public int ToInt() => Pos;
		public SubDocument BeginUpdateDocument() => Doc;
		public void EndUpdateDocument(SubDocument document) { }
	}

	/// <summary>A range of a sub-document; it follows the insertions and deletions made in that sub-document.</summary>
	public class DocumentRange
	{
		internal readonly SubDocument Doc;
		internal int S, E;
		internal DocumentRange(SubDocument doc, int start, int end) { Doc = doc; S = start; E = end; doc.Track(this); }
		public DocumentPosition Start => new DocumentPosition(Doc, S);
		public DocumentPosition End => new DocumentPosition(Doc, E);
		public int Length => E - S;
		public SubDocument BeginUpdateDocument() => Doc;
		public void EndUpdateDocument(SubDocument document) { }

		internal void Inserted(int p, int n)
		{
			bool empty = S == E;
			if (S >= p) S += n;
			if (E > p || (E == p && empty)) E += n;
		}

		internal void Deleted(int p, int n)
		{
			S = S >= p + n ? S - n : Math.Min(S, p);
			E = E >= p + n ? E - n : Math.Min(E, p);
		}
	}

	public class Field
	{
		internal Field(DocumentRange range, DocumentRange code, DocumentRange result) { Range = range; CodeRange = code; ResultRange = result; }
		public DocumentRange Range { get; }
		public DocumentRange CodeRange { get; }
		public DocumentRange ResultRange { get; }

		/// <summary>Shows a MERGEFIELD as «name» (no data bound here); other fields keep their result.</summary>
		public void Update()
		{
			var doc = Range.Doc;
			var name = SubDocument.MergeFieldName(doc.GetText(CodeRange));
			if (name == null) return;
			var at = ResultRange.S;
			doc.Remove(at, ResultRange.Length);
			doc.Insert(at, "«" + name + "»", null, 0);
		}
	}

	public class FieldCollection : IEnumerable<Field>
	{
		private readonly SubDocument doc;
		internal FieldCollection(SubDocument doc) { this.doc = doc; }
		public Field Create(DocumentPosition start, string code)
		{
			doc.Insert(start.Pos, SubDocument.FieldBegin + code + SubDocument.FieldSeparator + SubDocument.FieldEnd, null, 0);
			return doc.ScanFields().First(f => f.Range.S == start.Pos);
		}

		public IEnumerator<Field> GetEnumerator() => doc.ScanFields().GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class RangePermission
	{
		public RangePermission(DocumentRange range) { Range = range; }
		public DocumentRange Range { get; }
		public string Group { get; set; }
		public string UserName { get; set; }
	}

	public class RangePermissionCollection : List<RangePermission>
	{
	}

	public class ShapeLine
	{
		public Color Color { get; set; } = Color.Black;
		public float Thickness { get; set; } = 1;
	}

	public class TextBox
	{
		internal TextBox(SubDocument document) { Document = document; }
		public SubDocument Document { get; }
		public float MarginTop { get; set; }
		public float MarginLeft { get; set; }
		public float MarginRight { get; set; }
		public float MarginBottom { get; set; }
	}

	/// <summary>Something anchored on a \uFFFC character with a size (held in 1/300 inch, shown in the document's unit).</summary>
	public abstract class AnchoredObject
	{
		internal DocumentRange Anchor;
		internal SizeF Extent;
		public DocumentRange Range => Anchor;
		public SizeF Size
		{
			get { var f = Anchor.Doc.Root.UnitFactor; return new SizeF(Extent.Width / f, Extent.Height / f); }
			set { var f = Anchor.Doc.Root.UnitFactor; Extent = new SizeF(value.Width * f, value.Height * f); }
		}
	}

	public class Shape : AnchoredObject
	{
		internal Shape(SubDocument textBoxDocument) { TextBox = textBoxDocument == null ? null : new TextBox(textBoxDocument); }
		public TextBox TextBox { get; }
		public ShapeLine Line { get; } = new ShapeLine();
		public ShapeRelativeHorizontalPosition RelativeHorizontalPosition { get; set; }
		public ShapeRelativeVerticalPosition RelativeVerticalPosition { get; set; }
		internal FloatingObjectProperties Properties { get; } = new FloatingObjectProperties();
	}

	public class DocumentImage : AnchoredObject
	{
		internal byte[] Data;
		public float ScaleX { get; set; } = 1;
		public float ScaleY { get; set; } = 1;
	}

	public class ShapeCollection
	{
		private readonly SubDocument doc;
		internal ShapeCollection(SubDocument doc) { this.doc = doc; }
		public IEnumerable<Shape> Get(DocumentRange range) => doc.ShapeList.Where(s => s.Anchor.S >= range.S && s.Anchor.E <= range.E).ToList();

		public Shape InsertTextBox(DocumentPosition pos)
		{
			doc.Insert(pos.Pos, SubDocument.AnchorChar.ToString(), null, 0);
			var shape = new Shape(new SubDocument(doc.Root)) { Anchor = doc.CreateRange(pos.Pos, 1), Extent = new SizeF(300, 300) };
			doc.ShapeList.Add(shape);
			return shape;
		}
	}

	public class DocumentImageCollection
	{
		private readonly SubDocument doc;
		internal DocumentImageCollection(SubDocument doc) { this.doc = doc; }
		public IEnumerable<DocumentImage> Get(DocumentRange range) => doc.ImageList.Where(s => s.Anchor.S >= range.S && s.Anchor.E <= range.E).ToList();
	}

	public class SubDocument
	{
		internal const char FieldBegin = '\u0013', FieldSeparator = '\u0014', FieldEnd = '\u0015', AnchorChar = '\uFFFC';
		internal readonly StringBuilder Text = new StringBuilder();
		internal readonly List<Shape> ShapeList = new List<Shape>();
		internal readonly List<DocumentImage> ImageList = new List<DocumentImage>();
		internal List<RangePermission> Permissions = new List<RangePermission>();
		private readonly List<WeakReference<DocumentRange>> tracked = new List<WeakReference<DocumentRange>>();
		internal readonly Document Root;

		internal SubDocument(Document root) { Root = root ?? (Document)this; }

		public DocumentRange Range => new DocumentRange(this, 0, Text.Length);
		public FieldCollection Fields => new FieldCollection(this);
		public ShapeCollection Shapes => new ShapeCollection(this);
		public DocumentImageCollection Images => new DocumentImageCollection(this);

		public void BeginUpdate() { }
		public void EndUpdate() { }

		public DocumentPosition CreatePosition(int start) => new DocumentPosition(this, Math.Max(0, Math.Min(start, Text.Length)));
		public DocumentRange CreateRange(DocumentPosition start, int length) => CreateRange(start.Pos, length);
		internal DocumentRange CreateRange(int start, int length) => new DocumentRange(this, start, Math.Min(Text.Length, start + length));

		public string GetText(DocumentRange range) => Text.ToString(range.S, range.Length);

		public void Delete(DocumentRange range) => Remove(range.S, range.Length);

		public DocumentRange InsertText(DocumentPosition pos, string text)
		{
			text = text.Replace("\r\n", "\n");
			Insert(pos.Pos, text, null, 0);
			return CreateRange(pos.Pos, text.Length);
		}

		public DocumentRange InsertDocumentContent(DocumentPosition pos, DocumentRange source, InsertOptions options = InsertOptions.KeepSourceFormatting)
		{
			Insert(pos.Pos, source.Doc.GetText(source), source.Doc, source.S);
			return CreateRange(pos.Pos, source.Length);
		}

		public DocumentRange InsertDocumentContent(DocumentPosition pos, string fileName, DocumentFormat format)
		{
			var source = new Document();
			using (var stream = File.OpenRead(fileName)) DocumentStorage.Load(source, stream, format);
			return InsertDocumentContent(pos, source.Range);
		}

		public DocumentRange[] FindAll(Regex regex)
			=> regex.Matches(Text.ToString()).Cast<Match>().Select(m => CreateRange(m.Index, m.Length)).ToArray();

		public RangePermissionCollection BeginUpdateRangePermissions()
		{
			var result = new RangePermissionCollection();
			result.AddRange(Permissions);
			return result;
		}

		public void EndUpdateRangePermissions(RangePermissionCollection permissions) => Permissions = permissions.ToList();

		internal void Track(DocumentRange range) => tracked.Add(new WeakReference<DocumentRange>(range));

		private IEnumerable<DocumentRange> LiveRanges()
		{
			tracked.RemoveAll(w => !w.TryGetTarget(out _));
			return tracked.Select(w => { w.TryGetTarget(out var r); return r; }).Where(r => r != null).ToList();
		}

		/// <summary>Inserts text; shapes and images on its anchor characters are copied from source (starting at sourceStart).</summary>
		internal void Insert(int at, string text, SubDocument source, int sourceStart)
		{
			if (text.Length == 0) return;
			foreach (var r in LiveRanges()) r.Inserted(at, text.Length);
			Text.Insert(at, text);
			Root.Changed = true;
			if (source == null) return;
			foreach (var s in source.ShapeList.Where(s => s.Anchor.S >= sourceStart && s.Anchor.E <= sourceStart + text.Length).ToList())
			{
				var copy = new Shape(s.TextBox == null ? null : new SubDocument(Root)) { Anchor = CreateRange(at + s.Anchor.S - sourceStart, 1), Extent = s.Extent, RelativeHorizontalPosition = s.RelativeHorizontalPosition, RelativeVerticalPosition = s.RelativeVerticalPosition };
				copy.Properties.TextWrapType = s.Properties.TextWrapType;
				copy.TextBox?.Document.Insert(0, s.TextBox.Document.Text.ToString(), s.TextBox.Document, 0);
				ShapeList.Add(copy);
			}
			foreach (var i in source.ImageList.Where(i => i.Anchor.S >= sourceStart && i.Anchor.E <= sourceStart + text.Length).ToList())
				ImageList.Add(new DocumentImage { Anchor = CreateRange(at + i.Anchor.S - sourceStart, 1), Extent = i.Extent, Data = i.Data, ScaleX = i.ScaleX, ScaleY = i.ScaleY });
		}

		internal void Remove(int at, int length)
		{
			if (length <= 0) return;
			Text.Remove(at, length);
			foreach (var r in LiveRanges()) r.Deleted(at, length);
			ShapeList.RemoveAll(s => s.Anchor.Length == 0);
			ImageList.RemoveAll(i => i.Anchor.Length == 0);
			Root.Changed = true;
		}

		internal void Clear()
		{
			Remove(0, Text.Length);
			Permissions.Clear();
		}

		/// <summary>The fields in text order (a field nested in another's code comes after it).</summary>
		internal List<Field> ScanFields()
		{
			var result = new List<(int start, Field field)>();
			var open = new Stack<(int start, int sep)>();
			for (int i = 0; i < Text.Length; i++)
			{
				var c = Text[i];
				if (c == FieldBegin) open.Push((i, -1));
				else if (c == FieldSeparator && open.Count > 0) { var o = open.Pop(); open.Push((o.start, o.sep < 0 ? i : o.sep)); }
				else if (c == FieldEnd && open.Count > 0)
				{
					var (s, sep) = open.Pop();
					var codeEnd = sep < 0 ? i : sep;
					result.Add((s, new Field(CreateRange(s, i + 1 - s), CreateRange(s + 1, codeEnd - s - 1), CreateRange(sep < 0 ? i : sep + 1, sep < 0 ? 0 : i - sep - 1))));
				}
			}
			return result.OrderBy(f => f.start).Select(f => f.field).ToList();
		}

		/// <summary>"MERGEFIELD Name \* MERGEFORMAT" -> Name; null for other fields.</summary>
		internal static string MergeFieldName(string code)
		{
			var m = Regex.Match(code, @"^\s*MERGEFIELD\s+(?:""([^""]*)""|(\S+))");
			return m.Success ? (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value) : null;
		}

		/// <summary>The text a reader sees: field codes hidden, field results and plain text shown, anchors left out.</summary>
		internal string VisibleText()
		{
			var sb = new StringBuilder();
			var inCode = new Stack<bool>();
			foreach (var c in Text.ToString())
			{
				if (c == FieldBegin) inCode.Push(true);
				else if (c == FieldSeparator && inCode.Count > 0) { inCode.Pop(); inCode.Push(false); }
				else if (c == FieldEnd && inCode.Count > 0) inCode.Pop();
				else if (c != AnchorChar && !inCode.Contains(true)) sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>Mail merge of one record: every MERGEFIELD becomes its value, an INCLUDEPICTURE the picture the uri service gives.</summary>
		internal void Merge(Func<string, object> value, Func<string, Stream> picture)
		{
			int limit = int.MaxValue;
			while (true)
			{
				var field = ScanFields().Where(f => f.Range.S < limit).LastOrDefault();
				if (field == null) break;
				limit = field.Range.S;
				var code = GetText(field.CodeRange);
				var name = MergeFieldName(code);
				var uri = Regex.Match(code, @"^\s*INCLUDEPICTURE\s+""([^""]*)""");
				if (name != null)
				{
					Remove(field.Range.S, field.Range.Length);
					Insert(limit, Convert.ToString(value(name)) ?? string.Empty, null, 0);
				}
				else if (uri.Success)
				{
					var stream = picture(uri.Groups[1].Value);
					Remove(field.Range.S, field.Range.Length);
					if (stream == null) continue;
					Insert(limit, AnchorChar.ToString(), null, 0);
					ImageList.Add(DocumentStorage.CreateImage(CreateRange(limit, 1), stream));
				}
			}
			foreach (var shape in ShapeList) shape.TextBox?.Document.Merge(value, picture);
		}
	}

	public class Section
	{
		internal readonly Dictionary<HeaderFooterType, SubDocument> Headers = new Dictionary<HeaderFooterType, SubDocument>();
		internal readonly Dictionary<HeaderFooterType, SubDocument> Footers = new Dictionary<HeaderFooterType, SubDocument>();
		private readonly Document root;
		internal Section(Document root) { this.root = root; }

		public bool DifferentFirstPage { get; set; }
		public bool HasHeader(HeaderFooterType type) => Headers.ContainsKey(type);
		public bool HasFooter(HeaderFooterType type) => Footers.ContainsKey(type);
		public SubDocument BeginUpdateHeader(HeaderFooterType type = HeaderFooterType.Primary) => Get(Headers, type);
		public SubDocument BeginUpdateFooter(HeaderFooterType type = HeaderFooterType.Primary) => Get(Footers, type);
		public void EndUpdateHeader(SubDocument document) { }
		public void EndUpdateFooter(SubDocument document) { }

		private SubDocument Get(Dictionary<HeaderFooterType, SubDocument> parts, HeaderFooterType type)
		{
			if (!parts.TryGetValue(type, out var doc)) parts[type] = doc = new SubDocument(root);
			return doc;
		}
	}

	/// <summary>The main document: its body text (sections separated by \f), the sections' headers and footers, protection.</summary>
	public class Document : SubDocument
	{
		internal readonly List<Section> SectionList = new List<Section>();
		internal bool Changed;
		internal DocumentUnit Unit = DocumentUnit.Document;
		internal string ProtectionPassword;
		private DocumentRange selection;

		public Document() : base(null) { SectionList.Add(new Section(this)); }

		internal float UnitFactor => Unit == DocumentUnit.Inch ? 300f : Unit == DocumentUnit.Millimeter ? 300f / 25.4f
			: Unit == DocumentUnit.Centimeter ? 300f / 2.54f : Unit == DocumentUnit.Point ? 300f / 72f : 1f;

		public IList<Section> Sections => SectionList.AsReadOnly();
		public bool DifferentOddAndEvenPages { get; set; }
		public bool IsDocumentProtected => ProtectionPassword != null;

		public DocumentRange Selection { get => selection ?? (selection = CreateRange(0, 0)); set => selection = value; }
		public DocumentPosition CaretPosition => Selection.End;

		public void Protect(string password) => ProtectionPassword = password ?? string.Empty;
		public void Unprotect() => ProtectionPassword = null;

		public void LoadDocument(string fileName, DocumentFormat format)
		{
			using (var stream = File.OpenRead(fileName)) DocumentStorage.Load(this, stream, format);
		}

		internal new void Clear()
		{
			base.Clear();
			SectionList.Clear();
			SectionList.Add(new Section(this));
			DifferentOddAndEvenPages = false;
			ProtectionPassword = null;
			selection = null;
		}

		/// <summary>Appends another document's body and sections (mail merge result of one record).</summary>
		internal void Append(Document other, MergeMode mode)
		{
			var first = Text.Length == 0 && SectionList.Count == 1 && SectionList[0].Headers.Count + SectionList[0].Footers.Count == 0;
			var separator = first ? "" : mode == MergeMode.NewSection ? "\f" : "\n";
			Insert(Text.Length, separator + other.Text, other, -separator.Length);
			if (first) SectionList.Clear();
			if (first || mode == MergeMode.NewSection)
				foreach (var section in other.SectionList) SectionList.Add(DocumentStorage.CopySection(section, this));
		}
	}
}
