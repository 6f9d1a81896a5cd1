/*
 * Persistent entity for the table NotfallProtokolleintrag that holds a nullable creation time and
 * an action text. Like the other entities, each setter goes through Set, and each Changed event
 * registers its handlers on Events under the same property expression. The constructor is
 * protected, so instances are not created with new from outside the class hierarchy.
 */
using System;
using System.Linq.Expressions;
using RenriNex.Entities;


namespace RenriNex.ValreRix.Basismodul
{
	[TableName("NotfallProtokolleintrag")]
	public class NotfallProtokolleintrag : BasisItem, IStandardConstructable
	{
		private DateTime? creationTime;
		private string aktion;

		protected NotfallProtokolleintrag()
		{
		}

		[ColumnMember]
		public virtual DateTime? CreationTime
		{
			get
			{
				return creationTime;
			}
			set
			{
				Set(() => this.CreationTime, ref this.creationTime, value);
			}
		}

		public virtual event EventHandler CreationTimeChanged
		{
			add
			{
				Events.AddHandler(() => this.CreationTime, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.CreationTime, value);
			}
		}

		[ColumnMember(100)]
		public virtual string Aktion
		{
			get
			{
				return aktion;
			}
			set
			{
				Set(() => this.Aktion, ref this.aktion, value);
			}
		}

		public virtual event EventHandler AktionChanged
		{
			add
			{
				Events.AddHandler(() => this.Aktion, value);
			}
			remove
			{
				Events.RemoveHandler(() => this.Aktion, value);
			}
		}
	}
}
