using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Die Empfänger eines Formulars für Schüler: braucht das Formular eine Anschrift (Adressblock, Briefanrede),
	/// geht es an jeden Erziehungsberechtigten mit eigener Anschrift, sonst einmal je Schüler.
	/// </summary>
	public class ErzbEmpfängerCollection : IEnumerable<SchülerEmpfänger>
	{
		private readonly IEnumerable<SchülerBewegung> schülerBewegungen;
		private readonly bool mitAnschrift;

		public ErzbEmpfängerCollection(IEnumerable<SchülerBewegung> schülerBewegungen, IEnumerable<string> fields)
		{
			this.schülerBewegungen = schülerBewegungen;
			this.mitAnschrift = fields.Any(field => field == "Empfänger.Adressblock" || field == "Empfänger.Briefanrede");
		}

		public IEnumerator<SchülerEmpfänger> GetEnumerator()
		{
			foreach (var bewegung in schülerBewegungen)
			{
				var schüler = bewegung.Schüler;
				var erziehungsberechtigte = new[]
					{
						schüler.IsMutterErziehungsberechtigt == true ? schüler.Mutter : null,
						schüler.IsVaterErziehungsberechtigt == true ? schüler.Vater : null,
						schüler.IsSonstigeErziehungsberechtigt == true ? schüler.Sonstige : null
					}
					.Where(erzb => erzb != null)
					.GroupBy(erzb => string.Format("{0}|{1}|{2}", erzb.Adresse?.Strasse, erzb.Adresse?.PLZ, erzb.Adresse?.Ort))
					.Select(gruppe => gruppe.First())
					.ToList();
				if (!mitAnschrift || erziehungsberechtigte.Count == 0)
					yield return new SchülerEmpfänger(bewegung);
				else
					foreach (var erzb in erziehungsberechtigte)
						yield return new SchülerEmpfänger(bewegung, erzb);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
