/*
 * Base class for stored items. Each item has a context, a lazily resolved static ItemType, and a
 * DynamicItemType obtained from the context that also covers dynamic members such as extension
 * fields. Init runs once per instance: it records the context, lets every static and dynamic
 * member description initialise the item, and then calls the overridable Init hook. Access by
 * property name, including the ICustomTypeDescriptor properties used for binding, goes through the
 * dynamic type's property descriptors. Change notifications go to PropertyChanged and to
 * per-property handlers in Events. Composed child items are created, registered and deleted
 * together with their parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace RenriNex.Entities
{
    public class ItemBase : INotifyPropertyChanged, ICustomTypeDescriptor
    {
        private readonly EventHandlerDictionary events = new EventHandlerDictionary();

        private readonly Lazy<ItemType> itemType;

        private readonly CandidateCollection candidates;

        private PropertyDescriptorCollection propertyDescriptors;

        private ItemContext context;

        private bool isInitialized;

        private DisposableObject disposableObject;

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public virtual int Id
        {
            get;
            set;
        }

        public virtual int Version
        {
            get;
            set;
        }

        public virtual ItemContext Context
        {
            get
            {
                return context;
            }
        }

        protected ItemBase()
        {
            // The type is resolved from the runtime type on first use, so each subclass gets its
            // own ItemType.
            itemType = new Lazy<ItemType>(() => ItemType.GetItemType(GetType()));
            candidates = new CandidateCollection(this);
        }

        protected ItemBase(ItemContext context)
            : this()
        {
            // The parameterless constructor leaves the item uninitialised, and members that use
            // context fail until Init is called.
            Init(context);
        }

        /// <summary>
        /// Each composed child is added to DataAccess and initialised recursively, so a whole new
        /// composition tree gets registered. The transient variant below does the same without
        /// DataAccess.
        /// </summary>
        protected internal virtual void InitNewCreated(ItemContext context)
        {
            Init(context);
            foreach (CompositionMemberDescription item in ItemType.MemberDescriptions.OfType<CompositionMemberDescription>())
            {
                ItemBase itemBase = (ItemBase)this[item.PropName];
                context.DataAccess.Add(itemBase);
                itemBase.InitNewCreated(context);
            }
        }

        protected internal virtual void InitNewCreatedTransient(ItemContext context)
        {
            Init(context);
            foreach (CompositionMemberDescription item in ItemType.MemberDescriptions.OfType<CompositionMemberDescription>())
            {
                ((ItemBase)this[item.PropName]).InitNewCreatedTransient(context);
            }
        }

        protected virtual IEnumerable<ItemBase> EnumComposed()
        {
            // Lists each composed child followed by that child's own descendants, depth-first.
            // Union drops duplicate entries.
            return ItemType.MemberDescriptions.OfType<CompositionMemberDescription>().SelectMany((CompositionMemberDescription memberDescription) => new ItemBase[1]
                   {
                       (ItemBase)this[memberDescription.PropName]
                   }.Union(((ItemBase)this[memberDescription.PropName]).EnumComposed()));
        }

        public virtual void Init(ItemContext context)
        {
            if (!isInitialized)
            {
                disposableObject = new DelegateDisposableObject(context, this);
                // The flag is set before the member descriptions run, so any nested Init call made
                // during initialisation returns immediately.
                isInitialized = true;
                this.context = context;
                foreach (MemberDescription item in ItemType.MemberDescriptions)
                {
                    item.InitItem(this);
                }
                // Dynamic descriptions such as ExtensionDynamicMemberDescription attach their
                // Extension objects here.
                foreach (IDynamicMemberDescription dynamicMemberDescription in DynamicItemType.DynamicMemberDescriptions)
                {
                    dynamicMemberDescription.InitItem(this);
                }
                Init();
            }
        }

        public virtual event EventHandler Deleting;

        public virtual event EventHandler Deleted;

        public virtual IItemType Type
        {
            get
            {
                return DynamicItemType;
            }
        }

        /// <summary>
        /// Order of steps: Deleting is raised, the item is removed from DataAccess, each member
        /// description cleans up, and then Deleted is raised.
        /// </summary>
        public virtual void Delete()
        {
            if (Deleting != null)
            {
                Deleting(this, EventArgs.Empty);
            }
            context.DataAccess.Remove(this);
            foreach (MemberDescription item in ItemType.MemberDescriptions)
            {
                item.DeleteItem(this);
            }
            if (Deleted != null)
            {
                Deleted(this, EventArgs.Empty);
            }
        }

        public virtual bool DefinesCandidates(string name)
        {
            // Follows the convention of a public property named after the member with the suffix
            // "Candidates".
            return GetType().GetProperty($"{name}Candidates") != null;
        }

        /// <summary>
        /// If the member's type is an item type and no Candidates property exists, every stored
        /// item of that type is loaded inside a transaction. Otherwise the value of the Candidates
        /// property is used, or an empty array if there is none.
        /// </summary>
        public virtual object[] GetCandidates(string name)
        {
            Type type = Type.FindMember(name).Type;
            if (Context.GetItemType(type) != null && !DefinesCandidates(name))
            {
                List<ItemBase> list = new List<ItemBase>();
                using (ItemContextTransaction itemContextTransaction = context.BeginTransaction())
                {
                    foreach (ItemBase item in itemContextTransaction.DataAccess.CreateQueryable(type))
                    {
                        list.Add(item);
                    }
                }
                return list.ToArray();
            }
            PropertyInfo property = GetType().GetProperty($"{name}Candidates");
            if (property != null)
            {
                return (object[])property.GetValue(this, null);
            }
            return new object[0];
        }

        public virtual CandidateCollection Candidates
        {
            get
            {
                return candidates;
            }
        }

        public virtual ItemReference GetReference()
        {
            return new ItemReference(Id);
        }

        protected virtual EventHandlerDictionary Events
        {
            get
            {
                return events;
            }
        }

        protected virtual void Init()
        {
        }

        /// <summary>
        /// Property listeners are invoked first, then the handler stored in Events under the
        /// property name.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            SafeHelper.InvokeSafe(PropertyChanged, this, e);
            SafeHelper.InvokeSafe((EventHandler)events[e.PropertyName], this);
        }

        protected internal virtual void RaisePropertyChanged(string propName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Notifies only when the value differs by object.Equals. The property name is taken from
        /// the expression.
        /// </summary>
        protected virtual void Set<T>(Expression<Func<T>> expression, ref T field, T value)
        {
            if (!object.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(new PropertyChangedEventArgs(ExpressionHelper.GetPropertyName(expression)));
            }
        }

        /// <summary>
        /// Resolved through DynamicItemType.Members, so this needs an initialised context.
        /// </summary>
        public virtual object this[string name]
        {
            get
            {
                return DynamicItemType.Members[name].PropertyDescriptor.GetValue(this);
            }
            set
            {
                DynamicItemType.Members[name].PropertyDescriptor.SetValue(this, value);
            }
        }

        public virtual object this[Expression<Func<object>> expression]
        {
            get
            {
                return this[ExpressionHelper.GetPropertyName(expression)];
            }
            set
            {
                this[ExpressionHelper.GetPropertyName(expression)] = value;
            }
        }

        /// <summary>
        /// The collection is built on the first call and reused after that. The attributes are
        /// ignored, and members added later do not appear.
        /// </summary>
        public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            if (propertyDescriptors == null)
            {
                propertyDescriptors = new PropertyDescriptorCollection(DynamicItemType.Members.Select((IItemMember member) => member.PropertyDescriptor).ToArray());
            }
            return propertyDescriptors;
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return new AttributeCollection(null);
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return null;
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return null;
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return null;
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return null;
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return null;
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return null;
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return new EventDescriptorCollection(null);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return new EventDescriptorCollection(null);
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        public virtual PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        protected internal virtual ItemType ItemType
        {
            get
            {
                return itemType.Value;
            }
        }

        /// <summary>
        /// Looked up from the context on every access rather than cached.
        /// </summary>
        protected internal virtual DynamicItemType DynamicItemType
        {
            get
            {
                return context.GetItemType(GetType());
            }
        }
    }
}
