/*
 * Defines a base class for entity items that belong to a school as Mandant, along with an
 * attribute that tags members with a Bundesland licence. A new item takes the context's school as
 * its Mandant when the context has a MandantId. Members holding Stammdaten entries offer the
 * entries of their named table as candidates, and nullable Gender members offer m and w. All other
 * members defer to the base class.
 */
using System;
using System.Linq;
using System.Windows;
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using System.Linq.Expressions;


namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// AllowMultiple lets one target carry several licences; each instance exposes its Bundesland
    /// as the custom property value under the fixed name SyreRixInvis.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SyreRixInvisAttribute : Attribute, ICustomMemberPropertyAttribute
	{
		readonly Bundesland lizenz;
		string propName;
		public string PropName 
		{
			get { return propName; }
			set { propName = value; }
		}

		public Bundesland Lizenz
		{
			get { return lizenz; }
		}

		#region ICustomMemberPropertyAttribute Members

		public SyreRixInvisAttribute(Bundesland lizenz)
		{
			this.lizenz = lizenz;
		}

		public string CustomPropertyName
		{
			get { return "SyreRixInvis"; }
		}

		public object CustomPropertyValue
		{
			get {
				return lizenz; 
			}
		}

		#endregion
	}

    [ItemBaseClass]
    public class BasisItem : ItemBase, IRemoteHint
    {
        private readonly SyreRixVisibilityCollection syreRixVisibilities;

        protected BasisItem()
        {
            // Each item owns its own visibility collection, created with a reference back to the
            // item.
            syreRixVisibilities = new SyreRixVisibilityCollection(this);
        }

        [ItemBaseProperty(ManyToOneType = typeof(Schule))]
        public virtual Schule Mandant { get; set; }

        public virtual SyreRixVisibilityCollection SyreRixVisibilities
        {
            get { return syreRixVisibilities; }
        }

        public virtual new BasisItemContext Context
        {
            // The cast throws when the item is attached to a context that is not a
            // BasisItemContext.
            get { return (BasisItemContext)base.Context; }
        }

        private StammdatenEintrag[] GetStammdatenEintraege(string stammdatenTableName)
        {
            // An unknown table name yields an empty array rather than null, so GetCandidates
            // returns an array on this path.
            if (Context.Stammdaten[stammdatenTableName] != null)
            {
                return Context.Stammdaten[stammdatenTableName].Einträge.ToArray();
            }

            return new StammdatenEintrag[] { };
        }

        public override object[] GetCandidates(string name)
        {
            // The table lookup is used only when the member is a Stammdaten entry and the item
            // does not define its own candidates for it.
            if (this.ItemType.MemberDescriptions[name] is StammdatenEintragMemberDescription
                && !this.DefinesCandidates(name))
            {
                var eintraege = (this.ItemType.MemberDescriptions[name] as StammdatenEintragMemberDescription).StammdatenTableName;
                var result = GetStammdatenEintraege(eintraege);
                return result;
            }

            if (this.Type.FindMember(name).Type == typeof(Gender?))
            {
                return new object[] { Gender.m, Gender.w };
            }

            return base.GetCandidates(name);

        }

        public virtual object GetSyreRixVisibilty(string fieldName)
        {
            if (Context.GetSyreRixVisible(this.GetType(), fieldName))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public virtual int GetMaxLength(string name)
        {
            return this.Type.Members[name].MaxLength;
        }

        public virtual object CreateNewPropertyValue(Type type)
        {
            return Context.CreateNewPropertyValue(type);
        }

        public virtual void DeletePropertyValue(object obj)
        {
            // Values that are not items are left untouched.
            if (obj is RenriNex.Entities.ItemBase)
            {
                (obj as RenriNex.Entities.ItemBase).Delete();
            }
        }

        public virtual void EnumRemoteProperties(RemotePropertyCollection remoteProperties)
        {
            // Every member of the dynamic item type is published to the remote side, by name only.
            foreach (var member in this.DynamicItemType.Members)
            {
                remoteProperties.Add(member.Name);
            }
        }

        protected internal override void InitNewCreated(ItemContext context)
        {
            base.InitNewCreated(context);

            // Without a MandantId the Mandant is left as it is; the transient path below follows
            // the same rule.
            if (Context.MandantId != null)
            {
                Mandant = Context.Schule;
            }
        }

        protected internal override void InitNewCreatedTransient(ItemContext context)
        {
            base.InitNewCreatedTransient(context);
            if (Context.MandantId != null)
            {
                Mandant = Context.Schule;
            }
        }

    }


}
