/*
 * Models the groups pupils can be placed in for a school year: a concrete class, or the pupils
 * without a class in one stage and year. KlassenstufePartition holds that stage-and-year pair, and
 * KlassePartition wraps either a class or such a pair; each constructor fills only one of the two
 * fields. FromKlassen builds the list of choices, ToArgsString turns one choice into text,
 * FromArgsString finds it again in the list, and Assign writes it onto a SchülerBewegung.
 */
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	public class KlassenstufePartition
	{
		private readonly Klassenstufe klassenstufe;
		private readonly int schuljahr;

		private readonly Schule schule;

		public KlassenstufePartition(Klassenstufe klassenstufe, int schuljahr, Schule schule = null)
		{
			this.klassenstufe = klassenstufe;
			this.schuljahr = schuljahr;
			this.schule = schule;
		}

		public Klassenstufe Klassenstufe => this.klassenstufe;
		
		public int Schuljahr => this.schuljahr;

		[Remote]
		public string Bezeichnung => $"{this.klassenstufe}{(this.schuljahr == this.schule?.LaufendesSchuljahr ? string.Empty : $" ({this.schuljahr}/{this.schuljahr+1})")}";

		public override string ToString()
		{
			return Bezeichnung;
		}
	}
	
	public class KlassePartition
	{
		private readonly Klasse klasse;
		
		private readonly KlassenstufePartition klassenstufePartitionWennKlasseNull;

		public KlassePartition(Klasse klasse)
		{
			this.klasse = klasse;
		}
		
		public KlassePartition(Klassenstufe klassenstufe, int schuljahr, Schule schule)
		{
			this.klassenstufePartitionWennKlasseNull = new KlassenstufePartition(klassenstufe, schuljahr, schule);
		}

		public Klasse Klasse => this.klasse;

		public KlassenstufePartition KlassenstufePartitionWennKlasseNull => this.klassenstufePartitionWennKlasseNull;

		/// <summary>
		/// Reads the stage from the class when there is one, otherwise from the classless pair. A
		/// partition built with a null class has neither, so this throws.
		/// </summary>
		public Klassenstufe Klassenstufe => this.klasse == null ? this.klassenstufePartitionWennKlasseNull.Klassenstufe : this.klasse.Stufe;
		
		public string ToArgsString()
		{
			// The format is "id_stufe_jahr". A classless partition leaves the first part empty,
			// and FromArgsString uses that to tell the two kinds apart.
			return $"{(this.klasse != null ? this.klasse.Id.ToString() : string.Empty)}_{this.Klassenstufe}_{(this.klasse != null ? this.klasse.Schuljahr : this.klassenstufePartitionWennKlasseNull.Schuljahr)}";
		}

		public override string ToString()
		{
			if (this.klasse != null)
			{
				return $"Klasse {this.klasse.Bezeichnung}";
			}

			return $"Klassenlose in Stufe {this.klassenstufePartitionWennKlasseNull.Bezeichnung}";
		}

		/// <summary>
		/// Equality and the hash both rest on ToString, so Union in FromKlassen drops any
		/// partitions that have the same display text.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is KlassePartition other && other.ToString() == ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}
		
		public static IEnumerable<KlassePartition> FromKlassen(IEnumerable<Klasse> klassen, IEnumerable<int> schuljahre, Schule schule)
		{
			// Yields one partition per class, plus one classless partition for every stage in
			// Klassenstufe.All in each given year.
			return klassen.Select(k => new KlassePartition(k)).Union(schuljahre.SelectMany(sj => Basismodul.Klassenstufe.All.Select(ks => new KlassePartition(ks, sj, schule))));
		}
		
		public static KlassePartition FromArgsString(IEnumerable<KlassePartition> kps, string s)
		{
			if (s != null)
			{
				var parts = s.Split("_".ToCharArray());
				// A non-empty first part is a class id, and int.Parse throws if it is not numeric.
				// The result is null when no class in kps has that id.
				if (parts[0].Length > 0)
				{
					var klasseId = int.Parse(parts[0]);
					return kps.FirstOrDefault(kp => kp.Klasse != null && kp.Klasse.Id == klasseId);
				}

				var klassenstufeWennKlasseNull = new Klassenstufe(parts[1]);
				var schuljahrWennKlasseNull = int.Parse(parts[2]);
				return kps.FirstOrDefault(kp => kp.Klasse == null && kp.klassenstufePartitionWennKlasseNull.Schuljahr == schuljahrWennKlasseNull && kp.klassenstufePartitionWennKlasseNull.Klassenstufe == klassenstufeWennKlasseNull);
			}

			return null;
		}
		
		public void Assign(SchülerBewegung bewegung)
		{
			// The partition's year must equal the movement's year, otherwise an ArgumentException
			// is thrown. A classless partition sets Klasse to null and keeps only the stage.
			if (this.klasse != null && this.klasse.Schuljahr != bewegung.Schuljahr)
				throw new ArgumentException(nameof(bewegung));

			if (this.klasse == null && this.klassenstufePartitionWennKlasseNull.Schuljahr != bewegung.Schuljahr)
				throw new ArgumentException(nameof(bewegung));
			
			bewegung.Klasse = this.klasse;
			if (this.klasse == null)
			{
				bewegung.KlassenstufeWennKlasseNull = this.klassenstufePartitionWennKlasseNull.Klassenstufe;
			}
			else
			{
				bewegung.KlassenstufeWennKlasseNull = this.klasse.Stufe;
			}
		}
	}
}
