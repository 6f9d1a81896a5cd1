using System.IO;
using System.Text;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Wandelt Dokumentnamen in gültige Dateipfade um und zurück: Zeichen, die in Dateinamen nicht erlaubt sind
	/// (und '%'), werden als %XX geschrieben; Verzeichnistrenner und das Laufwerk (C:) bleiben.
	/// </summary>
	public static class FilePathConverter
	{
		private const string invalid = "%\"*?<>|:";

		public static string ConvertStringToValidPath(string s)
		{
			var sb = new StringBuilder();
			foreach (var c in s)
			{
				bool laufwerk = c == Path.VolumeSeparatorChar && sb.Length == 1;
				if (invalid.IndexOf(c) >= 0 && !laufwerk || c < ' ')
					sb.AppendFormat("%{0:X2}", (int)c);
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		public static string ConvertValidPathToString(string path)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < path.Length; i++)
			{
				if (path[i] == '%' && i + 2 < path.Length)
				{
					sb.Append((char)System.Convert.ToInt32(path.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
					sb.Append(path[i]);
			}
			return sb.ToString();
		}
	}
}
