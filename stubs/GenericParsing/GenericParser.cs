// Stand-in for GenericParsing (delimited-text reader): not the real library; written from the project's calls
// (001 LLS.ReadCsv, 007 ImportFileChooserViewModel, PollViewModel, AnwendertreffenViewModel: GenericParserAdapter,
// SetDataSource, ColumnDelimiter, FirstRowHasHeader, TextQualifier, TrimResults, MaxBufferSize, MaxRows, GetDataTable).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace GenericParsing
{
	/// <summary>Reads delimited text row by row: fields in the text qualifier may hold delimiters, line breaks
	/// and doubled qualifiers; empty lines are skipped.</summary>
	public class GenericParser : IDisposable
	{
		private TextReader reader;
		private List<string> header;
		private List<string> current;
		private int dataRows;

		public GenericParser()
		{
		}

		public GenericParser(TextReader reader)
		{
			SetDataSource(reader);
		}

		public char ColumnDelimiter { get; set; } = ',';

		public bool FirstRowHasHeader { get; set; }

		/// <summary>Quotes fields; null reads no field as quoted.</summary>
		public char? TextQualifier { get; set; } = '"';

		/// <summary>Trims white space around each field.</summary>
		public bool TrimResults { get; set; }

		/// <summary>The longest field read; a longer one is an error.</summary>
		public int MaxBufferSize { get; set; } = 4096;

		/// <summary>The most data rows read; 0 reads all.</summary>
		public int MaxRows { get; set; }

		public void SetDataSource(TextReader reader)
		{
			this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
			header = current = null;
			dataRows = 0;
		}

		/// <summary>Moves to the next data row (reading the header row first, if there is one).</summary>
		public bool Read()
		{
			if (reader == null)
				throw new InvalidOperationException("No data source set.");
			if (FirstRowHasHeader && header == null && dataRows == 0)
				header = ReadRow() ?? new List<string>();
			current = MaxRows > 0 && dataRows >= MaxRows ? null : ReadRow();
			if (current == null)
				return false;
			dataRows++;
			return true;
		}

		/// <summary>A field of the current row; null past its end.</summary>
		public string this[int column] => current != null && column >= 0 && column < current.Count ? current[column] : null;

		/// <summary>A field of the current row by its header name; null for an unknown name.</summary>
		public string this[string column] => header == null ? null : this[header.IndexOf(column)];

		protected int ColumnCount => Math.Max(current?.Count ?? 0, header?.Count ?? 0);

		protected string GetColumnName(int column) => header != null && column < header.Count ? header[column] : null;

		private List<string> ReadRow()
		{
			var fields = new List<string>();
			var field = new StringBuilder();
			bool quoted = false, wasQuoted = false;
			int c;
			if (reader.Peek() < 0)
				return null;
			while ((c = reader.Read()) >= 0)
			{
				char ch = (char)c;
				if (quoted && ch == TextQualifier && reader.Peek() == ch)
					field.Append((char)reader.Read());
				else if (quoted && ch == TextQualifier)
					quoted = false;
				else if (quoted)
					field.Append(ch);
				else if (ch == TextQualifier && !wasQuoted && field.ToString().Trim().Length == 0)
				{
					quoted = wasQuoted = true;
					field.Clear();
				}
				else if (ch == ColumnDelimiter)
				{
					fields.Add(Field(field));
					wasQuoted = false;
				}
				else if (ch == '\r' || ch == '\n')
				{
					if (ch == '\r' && reader.Peek() == '\n')
						reader.Read();
					if (fields.Count > 0 || field.Length > 0 || wasQuoted)
						break;
					if (reader.Peek() < 0)
						return null;
				}
				else
					field.Append(ch);
				if (field.Length > MaxBufferSize)
					throw new InvalidDataException("A field is longer than MaxBufferSize (" + MaxBufferSize + ").");
			}
			if (quoted)
				throw new InvalidDataException("A quoted field is not closed.");
			fields.Add(Field(field));
			return fields;
		}

		private string Field(StringBuilder field)
		{
			var text = field.ToString();
			field.Clear();
			return TrimResults ? text.Trim() : text;
		}

		public void Dispose()
		{
			reader = null;
			header = current = null;
		}
	}

	/// <summary>A <see cref="GenericParser"/> that reads all rows into a <see cref="DataTable"/> of strings.</summary>
	public class GenericParserAdapter : GenericParser
	{
		public GenericParserAdapter()
		{
		}

		public GenericParserAdapter(TextReader reader) : base(reader)
		{
		}

		/// <summary>Columns are named by the header row, else Column1, Column2, …</summary>
		public DataTable GetDataTable()
		{
			var table = new DataTable();
			while (Read())
			{
				AddColumns(table);
				var values = new object[ColumnCount];
				for (int i = 0; i < values.Length; i++)
					values[i] = this[i] ?? (object)DBNull.Value;
				table.Rows.Add(values);
			}
			AddColumns(table);
			return table;
		}

		private void AddColumns(DataTable table)
		{
			for (int i = table.Columns.Count; i < ColumnCount; i++)
				table.Columns.Add(GetColumnName(i));
		}
	}
}
