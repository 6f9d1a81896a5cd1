// Stand-in for DevExpress.XtraRichEdit (RichEditDocumentServer, formats, mail merge), DevExpress.Office(.Services)
// and DevExpress.XtraRichEdit.Model: not the real library. Documents are kept in the stand-in's own XML form
// (OpenXml, Doc and Rtf all load and save it; PlainText is the visible text); PDF export writes the visible text
// page by page (one page a section), without layout.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DevExpress.Office;
using DevExpress.Office.Services;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.Office
{
	public enum DocumentUnit { Document, Inch, Millimeter, Centimeter, Point }
}

namespace DevExpress.Office.Services
{
	public interface IUriStreamProvider
	{
		Stream GetStream(string uri);
	}

	public interface IUriStreamService
	{
		void RegisterProvider(IUriStreamProvider provider);
	}
}

namespace DevExpress.XtraRichEdit.Model
{
	public enum FloatingObjectTextWrapType { None, Inline, TopAndBottom, Square, Through, Tight }

	public class FloatingObjectProperties
	{
		public FloatingObjectTextWrapType TextWrapType { get; set; } = FloatingObjectTextWrapType.Square;
	}
}

namespace DevExpress.XtraRichEdit
{
	public enum DocumentFormat { Undefined, PlainText, Rtf, OpenXml, Doc }

	public class RichEditUnsupportedFormatException : Exception
	{
		public RichEditUnsupportedFormatException(string message) : base(message) { }
	}

	public class MailMergeRecordFinishedEventArgs : EventArgs
	{
		public MailMergeRecordFinishedEventArgs(Document recordDocument) { RecordDocument = recordDocument; }
		public Document RecordDocument { get; }
	}
	public delegate void MailMergeRecordFinishedEventHandler(object sender, MailMergeRecordFinishedEventArgs e);

	public class HeaderFooterEditingEventArgs : EventArgs { }
	public delegate void HeaderFooterEditingEventHandler(object sender, HeaderFooterEditingEventArgs e);

	public class AuthenticationOptions
	{
		public string UserName { get; set; }
	}

	public class RichEditMailMergeOptions
	{
		/// <summary>The records: each an IDictionary&lt;string, object&gt; (e.g. ExpandoObject) or an object whose properties are read.</summary>
		public object DataSource { get; set; }
		public bool ViewMergedData { get; set; }
	}

	public class RichEditControlOptionsBase
	{
		public AuthenticationOptions Authentication { get; } = new AuthenticationOptions();
		public RichEditMailMergeOptions MailMerge { get; } = new RichEditMailMergeOptions();
	}

	public interface IRichEditDocumentServer : IServiceProvider, IDisposable
	{
		Document Document { get; }
		RichEditControlOptionsBase Options { get; }
		bool Modified { get; set; }
		DocumentUnit Unit { get; set; }
		event MailMergeRecordFinishedEventHandler MailMergeRecordFinished;
		void LoadDocument(Stream stream, DocumentFormat documentFormat);
		void SaveDocument(Stream stream, DocumentFormat documentFormat);
		bool CreateNewDocument(bool raiseDocumentClosing = false);
		MailMergeOptions CreateMailMergeOptions();
		void MailMerge(MailMergeOptions options, Document targetDocument);
	}

	public class RichEditDocumentServer : IRichEditDocumentServer
	{
		private readonly UriStreamService uriStreamService = new UriStreamService();

		public Document Document { get; } = new Document();
		public RichEditControlOptionsBase Options { get; } = new RichEditControlOptionsBase();
		public bool Modified { get => Document.Changed; set => Document.Changed = value; }
		public DocumentUnit Unit { get => Document.Unit; set => Document.Unit = value; }
		public event MailMergeRecordFinishedEventHandler MailMergeRecordFinished;

		public void LoadDocument(Stream stream, DocumentFormat documentFormat) => DocumentStorage.Load(Document, stream, documentFormat);
		public void SaveDocument(Stream stream, DocumentFormat documentFormat) => DocumentStorage.Save(Document, stream, documentFormat);

		public bool CreateNewDocument(bool raiseDocumentClosing = false)
		{
			Document.Clear();
			Document.Changed = false;
			return true;
		}

		public MailMergeOptions CreateMailMergeOptions() => new MailMergeOptions();

		/// <summary>One copy of the document a record of Options.MailMerge.DataSource, its fields merged, appended to the target.</summary>
		public void MailMerge(MailMergeOptions options, Document targetDocument)
		{
			targetDocument.Clear();
			var records = (Options.MailMerge.DataSource as System.Collections.IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();
			foreach (var record in records)
			{
				var recordDocument = DocumentStorage.Copy(Document);
				foreach (var part in DocumentStorage.Parts(recordDocument)) part.Merge(name => Value(record, name), uriStreamService.GetStream);
				MailMergeRecordFinished?.Invoke(this, new MailMergeRecordFinishedEventArgs(recordDocument));
				targetDocument.Append(recordDocument, options.MergeMode);
			}
		}

		private static object Value(object record, string name)
		{
			if (record is IDictionary<string, object> dict) return dict.TryGetValue(name, out var v) ? v : null;
			foreach (var member in name.Split('.')) record = record?.GetType().GetProperty(member)?.GetValue(record);
			return record;
		}

		public void ExportToPdf(Stream stream) => DocumentStorage.WritePdf(Document, stream);

		public object GetService(Type serviceType) => serviceType == typeof(IUriStreamService) ? uriStreamService : null;

		public void Dispose() { }

		private class UriStreamService : IUriStreamService
		{
			private readonly List<IUriStreamProvider> providers = new List<IUriStreamProvider>();
			public void RegisterProvider(IUriStreamProvider provider) => providers.Insert(0, provider);
			public Stream GetStream(string uri) => providers.Select(p => p.GetStream(uri)).FirstOrDefault(s => s != null);
		}
	}

	/// <summary>Reading and writing the stand-in's document form, copies, and the PDF export.</summary>
	internal static class DocumentStorage
	{
		private const string RootName = "DevExpressStandInDocument";

		internal static IEnumerable<SubDocument> Parts(Document doc)
			=> doc.SectionList.SelectMany(s => s.Headers.Values.Concat(s.Footers.Values)).Concat(new[] { doc });

		internal static void Load(Document doc, Stream stream, DocumentFormat format)
		{
			if (format == DocumentFormat.Undefined)
				throw new RichEditUnsupportedFormatException("The DevExpress stand-in reads its own document form and plain text only.");
			doc.Clear();
			if (format == DocumentFormat.PlainText)
				doc.Insert(0, new StreamReader(stream).ReadToEnd().Replace("\r\n", "\n"), null, 0);
			else
			{
				XElement root;
				try { root = XDocument.Load(XmlReader.Create(stream, new XmlReaderSettings { CheckCharacters = false }), LoadOptions.PreserveWhitespace).Root; }
				catch (XmlException e) { throw new RichEditUnsupportedFormatException("Not a document of the DevExpress stand-in: " + e.Message); }
				if (root?.Name != RootName) throw new RichEditUnsupportedFormatException("Not a document of the DevExpress stand-in.");
				doc.DifferentOddAndEvenPages = (bool?)root.Attribute("oddEven") ?? false;
				doc.ProtectionPassword = (string)root.Attribute("protection");
				ReadPart(doc, root.Element("body"));
				doc.SectionList.Clear();
				foreach (var s in root.Elements("section"))
				{
					var section = new Section(doc) { DifferentFirstPage = (bool?)s.Attribute("firstPage") ?? false };
					foreach (var h in s.Elements("header")) ReadPart(section.BeginUpdateHeader(Type(h)), h);
					foreach (var f in s.Elements("footer")) ReadPart(section.BeginUpdateFooter(Type(f)), f);
					doc.SectionList.Add(section);
				}
			}
			doc.Changed = false;
		}

		private static HeaderFooterType Type(XElement e) => (HeaderFooterType)Enum.Parse(typeof(HeaderFooterType), (string)e.Attribute("type"));

		private static void ReadPart(SubDocument doc, XElement e)
		{
			doc.Insert(0, (string)e.Element("text") ?? string.Empty, null, 0);
			foreach (var s in e.Elements("shape"))
			{
				var shape = new Shape(s.Element("textbox") == null ? null : new SubDocument(doc.Root)) { Anchor = doc.CreateRange((int)s.Attribute("at"), 1), Extent = ReadSize(s) };
				shape.Properties.TextWrapType = (FloatingObjectTextWrapType)Enum.Parse(typeof(FloatingObjectTextWrapType), (string)s.Attribute("wrap"));
				if (shape.TextBox != null) ReadPart(shape.TextBox.Document, s.Element("textbox"));
				doc.ShapeList.Add(shape);
			}
			foreach (var i in e.Elements("image"))
				doc.ImageList.Add(new DocumentImage { Anchor = doc.CreateRange((int)i.Attribute("at"), 1), Extent = ReadSize(i), Data = Convert.FromBase64String(i.Value), ScaleX = (float)i.Attribute("scaleX"), ScaleY = (float)i.Attribute("scaleY") });
			foreach (var p in e.Elements("permission"))
				doc.Permissions.Add(new RangePermission(doc.CreateRange((int)p.Attribute("start"), (int)p.Attribute("length"))) { Group = (string)p.Attribute("group"), UserName = (string)p.Attribute("user") });
		}

		private static SizeF ReadSize(XElement e) => new SizeF((float)e.Attribute("width"), (float)e.Attribute("height"));

		internal static void Save(Document doc, Stream stream, DocumentFormat format)
		{
			if (format == DocumentFormat.Undefined)
				throw new RichEditUnsupportedFormatException("The DevExpress stand-in writes its own document form and plain text only.");
			if (format == DocumentFormat.PlainText)
			{
				var bytes = new UTF8Encoding(false).GetBytes(doc.VisibleText());
				stream.Write(bytes, 0, bytes.Length);
				return;
			}
			var root = new XElement(RootName, new XAttribute("oddEven", doc.DifferentOddAndEvenPages), WritePart("body", doc),
				doc.SectionList.Select(s => new XElement("section", new XAttribute("firstPage", s.DifferentFirstPage),
					s.Headers.Select(h => WritePart("header", h.Value, new XAttribute("type", h.Key))),
					s.Footers.Select(f => WritePart("footer", f.Value, new XAttribute("type", f.Key))))));
			if (doc.ProtectionPassword != null) root.Add(new XAttribute("protection", doc.ProtectionPassword));
			using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { CheckCharacters = false, CloseOutput = false, NewLineHandling = NewLineHandling.Entitize }))
				root.Save(writer);
		}

		private static XElement WritePart(string name, SubDocument doc, params object[] content)
			=> new XElement(name, content, new XElement("text", doc.Text.ToString()),
				doc.ShapeList.Select(s => new XElement("shape", new XAttribute("at", s.Anchor.S), WriteSize(s), new XAttribute("wrap", s.Properties.TextWrapType),
					s.TextBox == null ? null : WritePart("textbox", s.TextBox.Document))),
				doc.ImageList.Select(i => new XElement("image", new XAttribute("at", i.Anchor.S), WriteSize(i), new XAttribute("scaleX", i.ScaleX), new XAttribute("scaleY", i.ScaleY), Convert.ToBase64String(i.Data))),
				doc.Permissions.Select(p => new XElement("permission", new XAttribute("start", p.Range.S), new XAttribute("length", p.Range.Length),
					new XAttribute("group", p.Group ?? ""), new XAttribute("user", p.UserName ?? ""))));

		private static object[] WriteSize(AnchoredObject o) => new object[] { new XAttribute("width", o.Extent.Width), new XAttribute("height", o.Extent.Height) };

		internal static Document Copy(Document doc)
		{
			var copy = new Document { Unit = doc.Unit };
			using (var stream = new MemoryStream())
			{
				Save(doc, stream, DocumentFormat.OpenXml);
				stream.Position = 0;
				Load(copy, stream, DocumentFormat.OpenXml);
			}
			return copy;
		}

		internal static Section CopySection(Section section, Document target)
		{
			var copy = new Section(target) { DifferentFirstPage = section.DifferentFirstPage };
			foreach (var h in section.Headers) copy.BeginUpdateHeader(h.Key).Insert(0, h.Value.Text.ToString(), h.Value, 0);
			foreach (var f in section.Footers) copy.BeginUpdateFooter(f.Key).Insert(0, f.Value.Text.ToString(), f.Value, 0);
			return copy;
		}

		/// <summary>A picture from the uri service; its size (1/300 inch) from the image's pixels and resolution.</summary>
		internal static DocumentImage CreateImage(DocumentRange anchor, Stream stream)
		{
			var data = new MemoryStream();
			stream.CopyTo(data);
			data.Position = 0;
			using (var image = Image.FromStream(data))
				return new DocumentImage { Anchor = anchor, Data = data.ToArray(), Extent = new SizeF(image.Width / image.HorizontalResolution * 300, image.Height / image.VerticalResolution * 300) };
		}

		/// <summary>A4 pages, one a section (the body is split at \f): header, body and footer text as lines in Helvetica.</summary>
		internal static void WritePdf(Document doc, Stream output)
		{
			var pages = doc.VisibleText().Split('\f');
			WritePdf(pages.Select((page, i) =>
			{
				var section = doc.SectionList[Math.Min(i, doc.SectionList.Count - 1)];
				var kind = section.DifferentFirstPage ? HeaderFooterType.First : HeaderFooterType.Primary;
				return (section.HasHeader(kind) ? section.Headers[kind].VisibleText() + "\n" : "") + page
					+ (section.HasFooter(kind) ? "\n" + section.Footers[kind].VisibleText() : "");
			}).ToList(), output);
		}

		/// <summary>A4 pages, one a text: its lines in Helvetica.</summary>
		internal static void WritePdf(IList<string> pages, Stream output)
		{
			var latin1 = Encoding.GetEncoding(28591);
			var offsets = new List<long>();
			var pdf = new MemoryStream();
			void Write(string s) { var b = latin1.GetBytes(s); pdf.Write(b, 0, b.Length); }
			void Obj(string body) { offsets.Add(pdf.Position); Write($"{offsets.Count} 0 obj\n{body}\nendobj\n"); }
			Write("%PDF-1.4\n");
			Obj("<< /Type /Catalog /Pages 2 0 R >>");
			Obj($"<< /Type /Pages /Count {pages.Count} /Kids [{string.Join(" ", pages.Select((p, i) => $"{4 + 2 * i} 0 R"))}] >>");
			Obj("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
			for (int i = 0; i < pages.Count; i++)
			{
				var lines = pages[i].Replace("\r", "").Split('\n').Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*");
				var content = "BT /F1 11 Tf 14 TL 56 790 Td\n" + string.Join("\n", lines) + "\nET";
				Obj($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
				Obj($"<< /Length {latin1.GetByteCount(content)} >>\nstream\n{content}\nendstream");
			}
			var xref = pdf.Position;
			Write($"xref\n0 {offsets.Count + 1}\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n")));
			Write($"trailer\n<< /Size {offsets.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
			pdf.WriteTo(output);
		}
	}
}
