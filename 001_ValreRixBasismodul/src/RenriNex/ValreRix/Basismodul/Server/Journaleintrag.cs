/*
 * Represents a journal entry stored in table Journaleintrag, with an optional creation time and a
 * title. It is linked many-to-many to Person through the join table PersonJournaleintrag, and this
 * side of the relation is marked inverse.
 */
using System;
using RenriNex.Entities;


namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Journaleintrag, kann rückdatiert werden, eine An- oder Abmeldung an andere Personen ist möglich.
	/// </summary>
	[TableName("Journaleintrag")]
	public class Journaleintrag : BasisItem, IStandardConstructable
	{
		#region Konstruktoren

		/// <summary>
		/// The constructor is protected, so entries are not created with new from outside the
		/// hierarchy.
		/// </summary>
		protected Journaleintrag() { }

		#endregion

		#region Normale Properties

		/// <summary>
		/// Nullable, so an entry can exist without a creation time until one is assigned.
		/// </summary>
		private DateTime? creationTime;

		[ColumnMember]
		public virtual DateTime? CreationTime
		{
			get { return creationTime; }
			set { Set(() => CreationTime, ref creationTime, value); }
		}

		public virtual event EventHandler CreationTimeChanged
		{
			add { Events.AddHandler(() => CreationTime, value); }
			remove { Events.RemoveHandler(() => CreationTime, value); }
		}

		private string titel;

		[ColumnMember(50)]
		public virtual string Titel
		{
			get { return titel; }
			set { Set(() => Titel, ref titel, value); }
		}

		public virtual event EventHandler TitelChanged
		{
			add { Events.AddHandler(() => Titel, value); }
			remove { Events.RemoveHandler(() => Titel, value); }
		}
		#endregion

		#region Many-To-Many-Relation

		/// <summary>
		/// The collection is created eagerly and has no setter, so Personen is never null and links
		/// change only through this instance.
		/// </summary>
		private ItemCollection<Person> personen = new ItemCollection<Person>();

		[ManyToManyMember("FK_PersonJournaleintrag_Journaleintrag", "FK_PersonJournaleintrag_Person", "PersonJournaleintrag", IsInverse = true)]
		public virtual ItemCollection<Person> Personen
		{
			get { return personen; }
		}

		#endregion
	}
}
