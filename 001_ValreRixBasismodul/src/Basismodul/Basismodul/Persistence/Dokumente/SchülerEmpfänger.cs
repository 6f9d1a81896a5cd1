using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Ein Schüler als Empfänger eines Formulars; adressiert an einen Erziehungsberechtigten oder, ohne ihn, an die Familie.
	/// </summary>
	public class SchülerEmpfänger : IErzbEmpfänger, IEmpfänger
	{
		public SchülerEmpfänger(SchülerBewegung schülerBewegung, ErzbPerson erziehungsberechtigter = null)
		{
			SchülerBewegung = schülerBewegung;
			Erziehungsberechtigter = erziehungsberechtigter;
		}

		public SchülerBewegung SchülerBewegung { get; }

		public Schüler Schüler => SchülerBewegung.Schüler;

		public ErzbPerson Erziehungsberechtigter { get; }

		public string Adressblock => Erziehungsberechtigter != null
			? PersonEmpfänger.GetAdressblock(Erziehungsberechtigter.Vollname, Erziehungsberechtigter)
			: PersonEmpfänger.GetAdressblock("Familie " + Schüler.Name, Schüler);

		public string Briefanrede => Erziehungsberechtigter != null
			? PersonEmpfänger.GetBriefanrede(Erziehungsberechtigter)
			: "Liebe Eltern,";

		/// <summary>Die Klassenstufe im folgenden Schuljahr.</summary>
		public string KlassenstufePlus1AsString => (SchülerBewegung.Klassenstufe + 1).ToString();

		/// <summary>Ein Anhang (z.B. das Formular als PDF) kommt in das Journal des Schülers.</summary>
		public void AddAnhang(Anhang anhang) => Schüler.Journaleinträge.Add(anhang);

		public IEnumerable<Anhang> Anhänge => Schüler.Anhänge;
	}
}
