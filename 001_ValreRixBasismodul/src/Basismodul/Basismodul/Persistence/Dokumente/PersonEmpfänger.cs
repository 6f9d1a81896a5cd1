using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Eine Person (Lehrer, Verwaltungsmitarbeiter) als Empfänger eines Formulars.
	/// </summary>
	public class PersonEmpfänger : IEmpfänger
	{
		public PersonEmpfänger(PersonBewegung personBewegung)
		{
			PersonBewegung = personBewegung;
		}

		public PersonBewegung PersonBewegung { get; }

		public Person Person => PersonBewegung.Person;

		public string Adressblock => GetAdressblock(Person.Vollname, Person);

		public string Briefanrede => GetBriefanrede(Person);

		/// <summary>Ein Anhang (z.B. das Formular als PDF) kommt in das Journal der Person.</summary>
		public void AddAnhang(Anhang anhang) => Person.Journaleinträge.Add(anhang);

		public IEnumerable<Anhang> Anhänge => Person.Anhänge;

		internal static string GetAdressblock(string name, Person person)
		{
			var adresse = person.Adresse;
			return string.Join("\n", name, adresse?.Strasse, string.Format("{0} {1}", adresse?.PLZ, adresse?.Ort).Trim());
		}

		internal static string GetBriefanrede(Person person)
		{
			if (person?.Geschlecht == Gender.w)
				return string.Format("Sehr geehrte Frau {0},", person.Name);
			if (person?.Geschlecht == Gender.m)
				return string.Format("Sehr geehrter Herr {0},", person.Name);
			return "Sehr geehrte Damen und Herren,";
		}
	}
}
