/*
 * Entity for administrative staff, stored in the Verwaltungsmitarbeiter table, with its movement
 * records held in a one-to-many collection. When IsAbgangChanged fires, the school's Hausmeister
 * and Sekretariat are cleared if they refer to this person. The movements are exposed as the typed
 * collection, as the base class's PersonBewegung collection, and as the single record for the
 * current school year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[TableName( "Verwaltungsmitarbeiter" )]
	[MemberOrder( "Name", "Vorname", "Geburtsdatum",
		"Adresse_Strasse", "Adresse_PLZ", "Adresse_Ort", "Adresse_Ortsteil" )]
	public class Verwaltungsmitarbeiter
		: Mitarbeiter
	{
		#region Fields

		private readonly ItemCollection<VerwaltungsmitarbeiterBewegung> verwaltungsmitarbeiterBewegungen =
		    new ItemCollection<VerwaltungsmitarbeiterBewegung>();

		#endregion Fields


		#region Protected Constructors

		protected Verwaltungsmitarbeiter()
		{
		}

		#endregion Protected Constructors


		#region Init

		protected override void Init()
		{
			base.Init();

			// The handler is attached in Init, after base.Init, rather than in the constructor.
			this.IsAbgangChanged += this.Verwaltungsmitarbeiter_IsAbgangChanged;
		}

		private void Verwaltungsmitarbeiter_IsAbgangChanged( object sender, EventArgs e )
		{
			// Both checks require a MandantId; without one the school is not touched. The two
			// roles are checked separately, so a person who holds both loses both.
			if ( this.Context.MandantId.HasValue && this.Context.Schule.Hausmeister == this )
				this.Context.Schule.Hausmeister = null;

			if ( this.Context.MandantId.HasValue && this.Context.Schule.Sekretariat == this )
				this.Context.Schule.Sekretariat = null;
		}


		#endregion


		#region Public Properties

		public override ICollection<PersonBewegung> Bewegungen
		{
			get
			{
				// Each get builds a new PersonBewegungCollection around the same typed collection.
				return new PersonBewegungCollection<VerwaltungsmitarbeiterBewegung>( this.VerwaltungsmitarbeiterBewegungen );
			}
		}

		#endregion Public Properties


        #region Public Relations

        /// <summary>
        /// The key name must match the ManyToOneMember on
        /// VerwaltungsmitarbeiterBewegung.Verwaltungsmitarbeiter.
        /// </summary>
        [OneToManyMember( "FK_VerwaltBewegung_Verwalt" )]
		public virtual ItemCollection<VerwaltungsmitarbeiterBewegung> VerwaltungsmitarbeiterBewegungen
		{
			get
			{
				return this.verwaltungsmitarbeiterBewegungen;
			}
		}

		#endregion Public Relations


		#region Public Derived Properties



		[PropertyMember]
		public virtual VerwaltungsmitarbeiterBewegung VerwaltungsmitarbeiterBewegung
		{
			get
			{
				// Returns the first movement whose Schuljahr equals the school's
				// LaufendesSchuljahr, or null if there is none.
				return this.VerwaltungsmitarbeiterBewegungen.FirstOrDefault( bew => bew.Schuljahr == this.Context.Schule.LaufendesSchuljahr );
			}
		}


		#endregion Public Derived Properties
	}
}
