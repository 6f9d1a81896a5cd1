/*
 * Describes a field for evaluations. Equality and hash code depend only on Expression, while sort
 * order uses DisplayName. For example, two fields with the same Expression but different
 * DisplayNames are equal yet sort apart.
 */
using System;

namespace RenriNex.ValreRix.Basismodul
{
	public class Feld : IComparable<Feld>
	{
		public Feld()
		{
		}

		public Feld( string displayname, string expression, Type type = null )
		{
			this.DisplayName = displayname;
			this.Expression = expression;
			// Only the short type name is kept, so a System.Int32 type gives "Int32"; no type
			// gives null.
			this.Type = type != null ? type.Name : null;
		}

		public override bool Equals( object obj )
		{
			if ( !( obj is Feld ) )
				return false;
			return Expression == ( obj as Feld ).Expression;
		}
		public override int GetHashCode()
		{
			return Expression.GetHashCode();
		}

		public string DisplayName { get; set; }
		public string Expression { get; set; }

		public string Type { get; set; }


		public int CompareTo( Feld other )
		{
			// Returns -1 for null, so this field sorts before a null one.
			if ( other == null )
				return -1;

			return this.DisplayName.CompareTo( other.DisplayName );
		}
	}
}
