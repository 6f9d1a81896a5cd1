/*
 * Movement record that links to one Verwaltungsmitarbeiter and holds an optional Abgangsdatum. The
 * setters go through Set with an expression naming the property. The change events are registered
 * in Events under that same expression, so handlers are keyed per property.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[TableName( "VerwaltungsmitarbeiterBewegung" )]
	public class VerwaltungsmitarbeiterBewegung
		: MitarbeiterBewegung
	{
		#region Fields

		private Verwaltungsmitarbeiter verwaltungsmitarbeiter;
		private DateTime? abgangsdatum;

		#endregion Fields



		#region Protected Constructors

		protected VerwaltungsmitarbeiterBewegung()
		{
			// Every instance forwards changes of Verwaltungsmitarbeiter to OnPersonChanged, so
			// handlers on the base class's person change also hear about them.
			this.VerwaltungsmitarbeiterChanged += ( sender, e ) => this.OnPersonChanged( e );
		}

		#endregion Protected Constructors



		#region Public Properties

		/// <summary>
		/// Person maps onto Verwaltungsmitarbeiter. Setting a different Person subtype throws
		/// InvalidCastException, while null passes through.
		/// </summary>
		public override Person Person
		{
			get
			{
				return this.Verwaltungsmitarbeiter;
			}
			set
			{
				this.Verwaltungsmitarbeiter = (Verwaltungsmitarbeiter)value;
			}
		}

		#endregion Public Properties



		#region Public Relations

		/// <summary>
		/// Uses the same key name as the OneToManyMember on Verwaltungsmitarbeiter, with Fetch set
		/// to true.
		/// </summary>
		[ManyToOneMember( "FK_VerwaltBewegung_Verwalt", Fetch = true )]
		public virtual Verwaltungsmitarbeiter Verwaltungsmitarbeiter
		{
			get
			{
				return this.verwaltungsmitarbeiter;
			}
			set
			{
				this.Set( () => this.Verwaltungsmitarbeiter, ref this.verwaltungsmitarbeiter, value );
			}
		}

		#endregion Public Relations



		#region Public Events

		public virtual event EventHandler VerwaltungsmitarbeiterChanged
		{
			add
			{
				this.Events.AddHandler( () => this.Verwaltungsmitarbeiter, value );
			}
			remove
			{
				this.Events.RemoveHandler( () => this.Verwaltungsmitarbeiter, value );
			}
		}

		public virtual event EventHandler AbgangsdatumChanged
		{
			add
			{
				this.Events.AddHandler( () => this.Abgangsdatum, value );
			}
			remove
			{
				this.Events.RemoveHandler( () => this.Abgangsdatum, value );
			}
		}

		#endregion Public Events



		#region Attributes

		[ColumnMember]
		public virtual DateTime? Abgangsdatum
		{
			get
			{
				return this.abgangsdatum;
			}
			set
			{
				// An empty value means no Abgangsdatum is recorded.
				this.Set( () => this.Abgangsdatum, ref this.abgangsdatum, value );
			}
		}

		#endregion Attributes
	}
}
