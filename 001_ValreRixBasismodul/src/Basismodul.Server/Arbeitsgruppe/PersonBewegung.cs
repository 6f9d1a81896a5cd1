/*
 * Models one school year of a person as an abstract item; subclasses supply Person, and validity
 * and its message come from that person. CreateBewegung makes a new item of the same concrete type
 * through Context and sets its year and person. DeepCopy then copies the source's writable simple
 * values and nested item collections, and the InitNewBewegung hook receives the result.
 * CreateFolgendeBewegung does the same for the following year.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [Serializable]
    [TableName("PersonBewegung")]
    public abstract class PersonBewegung:
        BasisItem,
        IStandardConstructable,
        IValidatable

    {
        protected PersonBewegung()
        {
            
        }

        [PropertyMember]
        public abstract Person Person { get; set; }

        public virtual event EventHandler PersonChanged;

        protected virtual void OnPersonChanged(EventArgs e)
        {
            SafeHelper.InvokeSafe(PersonChanged, this);
        }
        
        [ColumnMember]
        public virtual int? Schuljahr
        {
            get { return schuljahr; }
            set { Set( () => Schuljahr, ref schuljahr, value); }
        }
        public virtual event EventHandler SchuljahrChanged
        {
            add { Events.AddHandler(() => Schuljahr, value); }
            remove { Events.RemoveHandler( () => Schuljahr, value); }
        }
        [ExtensionMember("__Extension")]
        public virtual Extension Extension
        {
            get { return extension; }
        }

        
        protected internal virtual PersonBewegung CreateFolgendeBewegung()
        {
            // Requires Schuljahr to be set, since Value throws on null; year n yields a movement
            // for year n + 1.
            return CreateBewegung(Schuljahr.Value + 1);
        }

        public virtual PersonBewegung CreateBewegung(int schuljahr)
        {
            // Returns null when the item type has no concrete Type. Year and person are set before
            // DeepCopy, which skips Schuljahr and copies no Person-typed member, so neither is
            // overwritten.
            if (this.ItemType.Type != null)
            {
                var folgeBewegung = (PersonBewegung)Context.CreateInternal(this.ItemType.Type);
                folgeBewegung.Schuljahr = schuljahr;
                folgeBewegung.Person = this.Person;

                DeepCopy(this, folgeBewegung);

                InitNewBewegung(folgeBewegung);

                return folgeBewegung;
            }
            
            return null;
        }

        private static void DeepCopy(BasisItem itemSource, BasisItem itemDest)
        {
            foreach (var m in itemDest.Type.Members)
            {
                // Felder müssen bei der neu angelegter Bewegung immer neu erstellt werden.
                if (m.Name == "Schuljahr" || m.Name == "NichtVersetzt")
                    continue;

                // Simple values are copied only for writable members of the listed types; members
                // of other types, such as non-nullable numbers, are left alone.
                if(m.IsReadOnly == false)
                if (m.Type == typeof(string) ||
                    m.Type == typeof(int?) ||
                    m.Type == typeof(decimal?) ||
                    m.Type == typeof(bool?) ||
                    m.Type == typeof(DateTime?) ||
                    m.Type == typeof(StammdatenEintrag))
                {
                    itemDest[m.Name] = itemSource[m.Name];
                }


                // Collections are handled whether or not the member is read-only. Each source
                // element gets a new item of the collection's item type in the destination's
                // context; it is added after any items already there and filled recursively. A
                // missing collection on either side skips the member.
                if (typeof (IItemCollection).IsAssignableFrom(m.Type))
                {
                    var collectionDest = itemDest[m.Name] as IItemCollection;

                    if (collectionDest == null)
                        continue;

                    var collectionSource = itemSource[m.Name] as IItemCollection;

                    if (collectionDest == null || collectionSource == null)
                        continue;


                    foreach (BasisItem si in collectionSource)
                    {
                        var di = (BasisItem) collectionDest.Context.Create(collectionDest.Type.Type);
                        collectionDest.Add(di);
                        DeepCopy(si, di);
                    }
                }
            }
        }

        protected virtual void InitNewBewegung(PersonBewegung newBewegung)
        {
        }

        [PropertyMember(IsVisible = false)]
        public virtual bool IsLaufendeBewegung
        {
            // A null Schuljahr never equals the current school year, so the result is false; a
            // null LaufendesSchuljahr throws through Value.
            get { return schuljahr == Context.Schule.LaufendesSchuljahr.Value; }
        }

        public virtual bool IsValid
        {
            get { return Person.IsValid; }
        }

        public virtual string ErrorText
        {
            get { return Person.ErrorText; }
        }

        private int? schuljahr;

        private readonly Extension extension = new Extension();
    }
}
