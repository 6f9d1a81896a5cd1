/*
 * Turns a formular definition and a set of recipient objects into a FormularDataSource. It
 * produces one header per field expression, display names keyed by expression, and one row of
 * display strings per recipient. Each value is read through PathHelper on a scope created per
 * recipient and then formatted by field type. Pictures are not inlined: a cell holds a GUID
 * string, and the image bytes go into DictImagesBytes under the same key, collected through
 * dictImagesGuid during one call.
 */
using RenriNex.Entities;
using RenriNex.ObjectAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace RenriNex.ValreRix.Basismodul
{
	public class FormularDataSourceFactory
	{
		private const double PrintDpi = 300;

		private readonly BasisItemContext context;
		private readonly IFormularDefinition definition;
		private readonly IEnumerable<Feld> felder;
		/// <summary>
		/// Maps each picture met during one CreateDataSource call to its key. It is cleared at the
		/// start of every call, so an instance builds one data source at a time.
		/// </summary>
		private readonly Dictionary<Picture, Guid> dictImagesGuid = new Dictionary<Picture, Guid>();
		/// <summary>
		/// Because of ThreadStatic, each thread lazily creates its own empty picture.
		/// </summary>
		[ThreadStatic]
		private static Picture emptyBitmap;

		public FormularDataSourceFactory(IFormularDefinition definition, BasisItemContext context)
		{
			this.definition = definition;
			this.context = context;
			// Collects the regular and rest fields of every group plus the hidden fields, with
			// Union dropping duplicates. The result is materialized once for headers and display
			// names.
			felder = definition.CreateFeldgruppen(context).SelectMany(g => g.Felder.Union(g.RestFelder)).Union(definition.CreateHiddenFelder()).ToArray();
		}

		public FormularDataSource CreateDataSource(object[] empfängers)
		{
			dictImagesGuid.Clear();

			FormularDataSource source = new FormularDataSource();
			foreach (Feld feld in felder)
			{
				// Several fields may share an expression. The first display name wins, and later
				// ones are skipped instead of failing on a duplicate key.
				if (!source.DisplayNames.ContainsKey(feld.Expression))
					source.DisplayNames.Add(feld.Expression, feld.DisplayName);
			}
			source.Headers = felder.Select(feld => feld.Expression).ToArray();
			source.Cells = empfängers.Select(e => CreateDictionary(e)).ToArray();
			// Runs after all rows are built, so every picture referenced by any cell, including
			// the empty placeholder, gets its bytes attached.
			foreach (Picture pic in dictImagesGuid.Keys)
			{
				source.DictImagesBytes.Add(dictImagesGuid[pic].ToString(), pic.Bytes);
			}

			return source;
		}

		private string[] CreateDictionary(object empfänger)
		{
			IFormularScope scope = definition.CreateScope(empfänger, context);

			string[] result = definition.CreateFeldgruppen(context).SelectMany(g => g.Felder.Union(g.RestFelder)).Union(definition.CreateHiddenFelder()).Select(
				feld =>
				{
					String type = feld.Type ?? PathHelper.GetPathType(scope, feld.Expression).Name;

					// A BoolAsX field reads the boolean at its expression minus the "AsX" suffix,
					// e.g. "IstAktivAsX" reads "IstAktiv". It prints "x" only for true; false and
					// null give a single space. BoolAsNotX does the same for false.
					if (type == "BoolAsX")
						return (Boolean?)PathHelper.GetPathValue(scope, feld.Expression.Substring(0, feld.Expression.Length - "AsX".Length)) == true ? "x" : " ";

					if (type == "BoolAsNotX")
						return (Boolean?)PathHelper.GetPathValue(scope, feld.Expression.Substring(0, feld.Expression.Length - "AsNotX".Length)) == false ? "x" : " ";

					Object val = PathHelper.GetPathValue(scope, feld.Expression);

					// Booleans become "ja" or "nein".
					if (val is Boolean?)
					{
						bool? boolNullVal = (Boolean?)val;
						if (boolNullVal.HasValue == true)
							val = boolNullVal.Value == true ? "ja" : "nein";
						else
							val = String.Empty;
					}

					// Dates use the current culture's short date format.
					if (val is DateTime?)
					{
						DateTime? date = (DateTime?)val;
						if (date.HasValue == true)
							val = date.Value.ToShortDateString();
					}

					if (val is Picture pic)
					{
						// The same picture instance always maps to the same key, so an image
						// shared by many recipients is stored once.
						if (type == typeof(Picture).Name)
						{
							if (!dictImagesGuid.ContainsKey(pic))
							{
								dictImagesGuid.Add(pic, Guid.NewGuid());
							}
							return dictImagesGuid[pic].ToString();
						}
					}

					// A missing picture in a picture field points at the shared transparent
					// placeholder, so every picture cell resolves to image bytes.
					if(val == null && type == typeof(Picture).Name)
					{ 
						if(!dictImagesGuid.ContainsKey(FormularDataSourceFactory.EmptyBitmap))
							dictImagesGuid.Add(FormularDataSourceFactory.EmptyBitmap, Guid.NewGuid());
						return dictImagesGuid[FormularDataSourceFactory.EmptyBitmap].ToString();
					}

					return val.ToStringSafe() ?? String.Empty;
				}).ToArray();

			return result;
		}

		public static Picture EmptyBitmap
		{

			get
			{
				if (emptyBitmap == null)
				{
					int width = 1;
					int height = 1;
					int dpi = 96;
					PixelFormat pixelFormat = PixelFormats.Bgra32;

					// For one Bgra32 pixel (32 bits), (1 * 32 + 7) / 8 = 4 bytes per row. The
					// buffer stays all zeros, so the pixel is fully transparent.
					int rawStride = (width * pixelFormat.BitsPerPixel + 7) / 8;
					byte[] rawImage = new byte[rawStride * height];

					emptyBitmap = new Picture(BitmapSource.Create(width, height, dpi, dpi, pixelFormat, null, rawImage, rawStride));
				}
				return emptyBitmap;
			}
		}
	}
}
