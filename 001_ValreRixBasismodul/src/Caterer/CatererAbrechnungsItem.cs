/*
 * Pairs a Zeitraum with a set of meal issues and totals their counts for that period when Anzahl
 * is read.
 */
using System;
using System.Collections.Generic;


namespace RenriNex.ValreRix.Basismodul
{
	public class CatererAbrechnungsItem
	{
		private readonly Zeitraum zeitraum;
		private readonly IEnumerable<Mahlzeitenausgabe> ausgaben;


		public CatererAbrechnungsItem(Zeitraum zeitraum, IEnumerable<Mahlzeitenausgabe> ausgaben)
		{
			this.zeitraum = zeitraum;
			this.ausgaben = ausgaben;
		}


		public Zeitraum Zeitraum
		{
			get { return this.zeitraum; }
		}


		/// <summary>
		/// Recomputed on every read, and issues that report null for the period are skipped. It
		/// throws when none reports a value, so zero means the reported counts add up to zero.
		/// Example: 3, null and 5 give 8; all null throws.
		/// </summary>
		public int Anzahl
		{
			get
			{
				int anzahl = 0;
				var gefunden = false;
				foreach (var mahlzeitenausgabe in this.ausgaben)
				{
					var mahlzeitenAnzahl = mahlzeitenausgabe.GetAnzahl(this.zeitraum);
					if (mahlzeitenAnzahl.HasValue)
					{
						anzahl += mahlzeitenAnzahl.Value;
						gefunden = true;
					}
				}

				if (gefunden != true)
				{
					throw new ArgumentNullException("keine Anzahl in den Ausgaben!");
				}
				return anzahl;
			}
		}


		public override string ToString()
		{
			return $"Ausgegebene Mahlzeiten im Zeitraum {this.zeitraum}";
		}
	}
}
