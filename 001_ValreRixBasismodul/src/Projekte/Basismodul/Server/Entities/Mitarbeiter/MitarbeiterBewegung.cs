/*
 * Abstract persistent entity, mapped to the table MitarbeiterBewegung, that extends PersonBewegung
 * with an end date for a fixed-term contract, two master-data entries, a presence flag for each
 * weekday Monday to Friday, and a collection of absences. Each property setter passes a lambda
 * naming the property and the backing field by ref to the base Set. Each matching Changed event
 * adds or removes its handler on Events under that same property expression, so the expression is
 * the shared key between a property and its event. InitNewCreated sets all five weekday flags to
 * true when a new item is created.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

using RenriNex.Entities;


namespace RenriNex.ValreRix.Basismodul
{
	[TableName("MitarbeiterBewegung")]
	public abstract class MitarbeiterBewegung : PersonBewegung
	{
		/// <summary>
		/// Only InitNewCreated writes these backing fields directly. All other writes go through
		/// the property setters and therefore through Set.
		/// </summary>
		private DateTime? befristet_bis;
		private StammdatenEintrag dienstverhaeltnis;
		private StammdatenEintrag dienstherr;
		private bool? anwesendMo;
		private bool? anwesendDi;
		private bool? anwesendMi;
		private bool? anwesendDo;
		private bool? anwesendFr;
		/// <summary>
		/// The field is readonly and Abwesenheiten has no setter, so callers change the contents of
		/// this one collection instance and never replace it.
		/// </summary>
		private readonly ItemCollection<Abwesenheit> abwesenheiten = new ItemCollection<Abwesenheit>();

		protected MitarbeiterBewegung()
		{
		}

		[ColumnMember]
		public virtual DateTime? Befristet_bis
		{
			get
			{
				return befristet_bis;
			}
			set
			{
				// Set gets the property expression to identify the member and the field by ref so
				// it can store the new value.
				Set(() => this.Befristet_bis, ref this.befristet_bis, value);
			}
		}

		/// <summary>
		/// The event has no delegate field of its own. Handlers are stored in Events under the
		/// Befristet_bis expression, which the setter also passes to Set.
		/// </summary>
		public virtual event EventHandler Befristet_bisChanged
		{
			add
			{
				Events.AddHandler(() => this.Befristet_bis, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.Befristet_bis, value);
			}
		}

		/// <summary>
		/// DisplayName gives the label with its umlaut, while the property name itself is spelled
		/// without one.
		/// </summary>
		[StammdatenEintragMember("Dienstverhältnis", DisplayName = "Dienstverhältnis")]
		public virtual StammdatenEintrag Dienstverhaeltnis
		{
			get
			{
				return dienstverhaeltnis;
			}
			set
			{
				Set(() => this.Dienstverhaeltnis, ref this.dienstverhaeltnis, value);
			}
		}

		public virtual event EventHandler DienstverhaeltnisChanged
		{
			add
			{
				Events.AddHandler(() => this.Dienstverhaeltnis, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.Dienstverhaeltnis, value);
			}
		}

		[StammdatenEintragMember("Dienstherr")]
		public virtual StammdatenEintrag Dienstherr
		{
			get
			{
				return dienstherr;
			}
			set
			{
				Set(() => this.Dienstherr, ref this.dienstherr, value);
			}
		}

		public virtual event EventHandler DienstherrChanged
		{
			add
			{
				Events.AddHandler(() => this.Dienstherr, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.Dienstherr, value);
			}
		}

		/// <summary>
		/// The attribute names the foreign key that links each Abwesenheit row to its
		/// MitarbeiterBewegung.
		/// </summary>
		[OneToManyMember("FK_Abwesenheit_MitarbeiterBewegung")]
		[SyreRixInvis(Bundesland.RLP)]
		public virtual ItemCollection<Abwesenheit> Abwesenheiten
		{
			get { return abwesenheiten; }
		}

		/// <summary>
		/// The display names number the weekday flags from 1 (Mo) to 5 (Fr). The type is bool?, so
		/// a flag can also be unset.
		/// </summary>
		[ColumnMember(DisplayName = "Anwesend 1 - Mo")]
		public virtual bool? AnwesendMo
		{
			get
			{
				return anwesendMo;
			}
			set
			{
				Set(() => this.AnwesendMo, ref this.anwesendMo, value);
			}
		}

		public virtual event EventHandler AnwesendMoChanged
		{
			add
			{
				Events.AddHandler(() => this.AnwesendMo, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.AnwesendMo, value);
			}
		}

		[ColumnMember(DisplayName = "Anwesend 2 - Di")]
		public virtual bool? AnwesendDi
		{
			get
			{
				return anwesendDi;
			}
			set
			{
				Set(() => this.AnwesendDi, ref this.anwesendDi, value);
			}
		}

		public virtual event EventHandler AnwesendDiChanged
		{
			add
			{
				Events.AddHandler(() => this.AnwesendDi, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.AnwesendDi, value);
			}
		}

		[ColumnMember(DisplayName = "Anwesend 3 - Mi")]
		public virtual bool? AnwesendMi
		{
			get
			{
				return anwesendMi;
			}
			set
			{
				Set(() => this.AnwesendMi, ref this.anwesendMi, value);
			}
		}

		public virtual event EventHandler AnwesendMiChanged
		{
			add
			{
				Events.AddHandler(() => this.AnwesendMi, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.AnwesendMi, value);
			}
		}

		[ColumnMember(DisplayName = "Anwesend 4 - Do")]
		public virtual bool? AnwesendDo
		{
			get
			{
				return anwesendDo;
			}
			set
			{
				Set(() => this.AnwesendDo, ref this.anwesendDo, value);
			}
		}

		public virtual event EventHandler AnwesendDoChanged
		{
			add
			{
				Events.AddHandler(() => this.AnwesendDo, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.AnwesendDo, value);
			}
		}

		[ColumnMember(DisplayName = "Anwesend 5 - Fr")]
		public virtual bool? AnwesendFr
		{
			get
			{
				return anwesendFr;
			}
			set
			{
				Set(() => this.AnwesendFr, ref this.anwesendFr, value);
			}
		}

		public virtual event EventHandler AnwesendFrChanged
		{
			add
			{
				Events.AddHandler(() => this.AnwesendFr, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.AnwesendFr, value);
			}
		}

		/// <summary>
		/// The base initialization runs first, then the five flags default to true. They are
		/// written to the fields directly, so Set is not called for these defaults. Items that are
		/// loaded rather than newly created keep their stored values, including null.
		/// </summary>
		protected internal override void InitNewCreated(ItemContext context)
		{
			base.InitNewCreated(context);

			this.anwesendMo = true;
			this.anwesendDi = true;
			this.anwesendMi = true;
			this.anwesendDo = true;
			this.anwesendFr = true;
		}
	}
}
