using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using RenriNex.Entities;
using RenriNex.ObjectAccess;

namespace RenriNex.ViewModels
{
    /// <summary>
    /// Der Zustand eines Nachschlagefelds: das der Eigenschaft des bearbeiteten Items zugeordnete Item,
    /// die Kandidaten dafür und ein beim Tippen neu angelegtes Item (TempItem).
    /// </summary>
    public class ItemLookupState<T, S> : IDisposable
    {
        private readonly T editItem;
        private readonly string propertyName;
        private readonly IDisposable handler;
        private S tempItem;

        public ItemLookupState(T editItem, Expression<Func<T, S>> expression)
            : this(editItem, expression.GetPropertyName())
        {
        }

        public ItemLookupState(T editItem, string propertyName)
        {
            this.editItem = editItem;
            this.propertyName = propertyName;
            this.handler = editItem.AddPropertyChangedEventHandler(propertyName, (sender, e) => this.AssociatedItemChanged?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler AssociatedItemChanged;

        public event EventHandler IsNewItemCreatedChanged;

        public S AssociatedItem
        {
            get { return this.editItem.GetPropertyValue<S>(this.propertyName); }
            private set { this.editItem.SetPropertyValue(this.propertyName, value); }
        }

        public S TempItem => this.tempItem;

        public bool IsNewItemCreated => this.tempItem != null && object.Equals(this.AssociatedItem, this.tempItem);

        public bool IsZugewiesen => this.AssociatedItem != null && !this.IsNewItemCreated;

        public IEnumerable<S> Candidates => ((ItemBase)(object)this.editItem).Candidates[this.propertyName].Cast<S>();

        public void CreateNewItem()
        {
            this.SetNewItem((S)((ItemBase)(object)this.editItem).Context.CreateNewPropertyValue(typeof(S)));
        }

        public void SetNewItem(S item)
        {
            this.DiscardTempItem();
            this.tempItem = item;
            this.AssociatedItem = item;
            this.IsNewItemCreatedChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetExistingItem(S item)
        {
            this.DiscardTempItem();
            this.AssociatedItem = item;
            this.IsNewItemCreatedChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ClearItem()
        {
            this.SetExistingItem(default(S));
        }

        public void Swap(ItemLookupState<T, S> other)
        {
            S item = this.AssociatedItem, temp = this.tempItem;
            this.tempItem = other.tempItem;
            this.AssociatedItem = other.AssociatedItem;
            other.tempItem = temp;
            other.AssociatedItem = item;
            this.IsNewItemCreatedChanged?.Invoke(this, EventArgs.Empty);
            other.IsNewItemCreatedChanged?.Invoke(other, EventArgs.Empty);
        }

        // nach dem Speichern ist das neu angelegte Item ein bestehendes
        public void NotifySave()
        {
            this.tempItem = default(S);
            this.IsNewItemCreatedChanged?.Invoke(this, EventArgs.Empty);
        }

        private void DiscardTempItem()
        {
            if (this.tempItem != null && !object.Equals(this.AssociatedItem, this.tempItem))
                this.tempItem = default(S);
            else if (this.tempItem is ItemBase item)
            {
                this.tempItem = default(S);
                item.Delete();
            }
        }

        public void Dispose()
        {
            this.handler.Dispose();
        }
    }
}
