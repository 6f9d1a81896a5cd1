/*
 * Holds a named group of fields plus RestFelder. The constructor with a params array sets
 * RestFelder to an empty array.
 */
namespace RenriNex.ValreRix.Basismodul
{
	public class Feldgruppe
	{
		#region Constructor

		public Feldgruppe()
		{
		}

		public Feldgruppe( string name, params Feld[] felder )
			: this( name, felder, new Feld[] { } )
		{

		}

		public Feldgruppe( string name, Feld[] felder, params Feld[] restFelder )
		{
			this.Name = name;
			this.Felder = felder;
			this.RestFelder = restFelder;
		}

		#endregion


		public string Name { get; set; } //Gruppenname

		public Feld[] Felder { get; set; }

		public Feld[] RestFelder { get; set; } //noch zu wählende Felder
	}
}
