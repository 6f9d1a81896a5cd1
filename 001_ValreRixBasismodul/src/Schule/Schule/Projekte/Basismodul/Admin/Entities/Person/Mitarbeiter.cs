/*
 * Persistent entity for the table Mitarbeiter that extends Person with Personalnummer and
 * Bezeichnung. MemberOrder fixes the order of the listed inherited members, from name through the
 * address fields. Each setter stores its value through Set, and each Changed event adds or removes
 * handlers on Events under the same property expression as its property.
 */
using System;
using System.Linq.Expressions;
using RenriNex.Entities;
using RenriNex.Remoting.Server;


namespace RenriNex.ValreRix.Basismodul
{
	[TableName("Mitarbeiter")]
	[MemberOrder(
		"Name",
		"Vorname",
		"Geburtsdatum",
		"Adresse_Strasse",
		"Adresse_PLZ",
		"Adresse_Ort",
		"Adresse_Ortsteil")]
	public class Mitarbeiter : Person
	{
		private string personalnummer;
		private string bezeichnung;

		protected Mitarbeiter()
		{
		}

		[ColumnMember(30)]
		public virtual string Personalnummer
		{
			get
			{
				return personalnummer;
			}
			set
			{
				Set(() => this.Personalnummer, ref this.personalnummer, value);
			}
		}

		public virtual event EventHandler PersonalnummerChanged
		{
			add
			{
				Events.AddHandler(() => this.Personalnummer, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.Personalnummer, value);
			}
		}

		[ColumnMember(50)]
		public virtual string Bezeichnung
		{
			get
			{
				return bezeichnung;
			}
			set
			{
				Set(() => this.Bezeichnung, ref this.bezeichnung, value);
			}
		}

		public virtual event EventHandler BezeichnungChanged
		{
			add
			{
				Events.AddHandler(() => this.Bezeichnung, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.Bezeichnung, value);
			}
		}
	}
}
