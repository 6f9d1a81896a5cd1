/*
 * Represents an organisation stored in table Institution, with two name columns, an address it
 * owns and an optional link to one contact Person. Instances print and sort by Name1. Each Changed
 * event registers handlers under the same property expression that the setter passes to Set.
 */
using JetBrains.Annotations;
using System;
using RenriNex.Entities;


namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Stellt ein Unternehmen dar, "Person" wird damit zum Ansprechpartner
	/// </summary>
	[Serializable]
	[TableName("Institution")]
	public class Institution : BasisItem, IComparable<Institution>, IComparable, IStandardConstructable
	{
		#region Relationennamen

		/// <summary>
		/// These names are referenced by the relation attributes on Adresse and Ansprechpartner, so
		/// renaming them changes the relation those mappings use.
		/// </summary>
		public const string AdresseRelation = "fkAdresse";
		public const string AnsprechpartnerRelation = "fkAnsprechpartner";

		#endregion

		#region Constructors

		/// <summary>
		/// The constructor is protected, so instances come from derived types such as Krankenkasse
		/// or from code inside the hierarchy.
		/// </summary>
		protected Institution() { }

		#endregion

		#region Members

		private string name1;

		[ColumnMember(50)]
		public virtual string Name1
		{
			get { return name1; }
			// Set receives the same property expression that Name1Changed uses as its handler key.
			set { Set(() => Name1, ref name1, value); }
		}

		public virtual event EventHandler Name1Changed
		{
			add { Events.AddHandler(() => Name1, value); }
			remove { Events.RemoveHandler(() => Name1, value); }
		}

		private string name2;

		[ColumnMember(50)]
		public virtual string Name2
		{
			get { return name2; }
			set { Set(() => Name2, ref name2, value); }
		}

		public virtual event EventHandler Name2Changed
		{
			add { Events.AddHandler(() => Name2, value); }
			remove { Events.RemoveHandler(() => Name2, value); }
		}

		#endregion

		#region Relationen

		/// <summary>
		/// The address is created eagerly, so a new Institution never has a null Adresse until the
		/// protected setter replaces it.
		/// </summary>
		private Adresse adresse = new Adresse();

		[CompositionMember(AdresseRelation)]
		public virtual Adresse Adresse
		{
			get { return adresse; }
			[UsedImplicitly]
			protected set { adresse = value; }
		}

		/// <summary>
		/// Unlike adresse, the contact starts as null and stays so until the protected setter
		/// assigns it.
		/// </summary>
		private Person ansprechpartner;

		[ManyToOneMember(AnsprechpartnerRelation)]
		public virtual Person Ansprechpartner
		{
			get { return ansprechpartner; }
			[UsedImplicitly]
			protected set { ansprechpartner = value; }
		}

		#endregion

		#region ToString

		public override string ToString()
		{
			// A null Name1 maps to an empty string, so ToString never returns null.
			if (Name1 != null) return Name1;
			return string.Empty;
		}

		#endregion

		#region IComparable<Institution> Member

		public virtual int CompareTo(object obj)
		{
			// A non-Institution argument becomes null here, which the typed overload ranks as -1.
			return CompareTo(obj as Institution);
		}

		public virtual int CompareTo(Institution other)
		{
			// A null other gives -1, placing this instance before null; otherwise string.Compare
			// orders by Name1 and ranks a null name before any text.
			if (other == null) return -1;
			return string.Compare(Name1, other.Name1);
		}

		#endregion
	}
}
