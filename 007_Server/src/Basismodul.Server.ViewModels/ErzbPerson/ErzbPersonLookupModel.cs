/*
 * Edits the ErzbPerson that a Schüler holds in the property chosen by an expression. With read
 * access it shows bound labels, and otherwise it shows editable lookup boxes and a gender combo.
 * Whenever that property changes on the Schüler, UpdateErzbPersonDetail rebuilds the gender combo,
 * photo and detail view models for the current person and raises change notifications for them and
 * for every forwarded property name. Through ICustomTypeDescriptor the model offers its own
 * properties plus ErzbPerson and ErzbPersonViewModel property names, the same names it also lists
 * as remote properties. The subscription kept in handlerInstance lives until OnDisposing.
 */
namespace RenriNex.ValreRix.Basismodul
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using RenriNex.Bind;
    using RenriNex.Entities;
    using RenriNex.ValreRix.Platform;
    using RenriNex.ObjectAccess;
    using RenriNex.Remoting.Server;
    using RenriNex.ViewModels;

    public class ErzbPersonLookupModel
        : ViewModel, INotifyPropertyChanged, ISaveAware, ICustomTypeDescriptor
    {
        private readonly Schüler schüler;
        /// <summary>
        /// Selects which ErzbPerson property of the Schüler is edited; its property name also
        /// prefixes the label binding paths, so for x =&gt; x.Mutter the name label binds to
        /// "Mutter.Name".
        /// </summary>
        private readonly Expression<Func<Schüler, ErzbPerson>> expression;
        /// <summary>
        /// These four names are read once here and passed unchanged to every
        /// ErzbPersonDetailViewModel that UpdateErzbPersonDetail creates.
        /// </summary>
        private readonly string propertyNameIsErziehungsberechtigt;
        private readonly string propertyNameHatAufenthaltsbestimmungsrecht;
        private readonly string propertyNameIsAnschreiben;
        private readonly string propertyNameIsZahlungspflichtig;
        private readonly ItemLookupModel<Schüler, ErzbPerson> itemLookup;
        private readonly bool isGeschlechtHidden;
        private readonly ICommand commandEintragEntfernen;
        private readonly Visibility visibilityEintragEntfernen;
        private readonly IDisposable handlerInstance;
        private readonly ViewModelAccess access;
        private readonly LabelModel labelName;
        private readonly LabelModel labelVorname;
        private readonly LabelModel labelGeschlecht;
        /// <summary>
        /// Names served through ErzbPersonLookupPropertyDescriptor; the same list drives the
        /// descriptor collection, EnumRemoteProperties and the per-name change notifications.
        /// </summary>
        private readonly IEnumerable<string> propertyNames;
        private readonly PropertyDescriptorCollection propertyDescriptors;
        /// <summary>
        /// These three are replaced on each UpdateErzbPersonDetail call; geschlecht and detail are
        /// null while no person is assigned.
        /// </summary>
        private EnumComboBoxModel geschlecht;
        private IViewModel foto;
        private ErzbPersonDetailViewModel detail;

        public ErzbPersonLookupModel(
            ViewModel owner,
            Schüler schüler,
            Expression<Func<Schüler, ErzbPerson>> expression,
            Expression<Func<Schüler, object>> expressionIsErziehungsberechtigt,
            Expression<Func<Schüler, object>> expressionIsAnschreiben,
            Expression<Func<Schüler, object>> expressionHatAufenthaltsbestimmungsrecht,
            Expression<Func<Schüler, object>> expressionIsZahlungspflichtig,
            bool isGeschlechtHidden = false)
            : base(owner)
        {
            this.schüler = schüler;
            this.expression = expression;
            this.propertyNameIsErziehungsberechtigt = expressionIsErziehungsberechtigt.GetPropertyName();
            this.propertyNameHatAufenthaltsbestimmungsrecht = expressionHatAufenthaltsbestimmungsrecht.GetPropertyName();
            this.propertyNameIsAnschreiben = expressionIsAnschreiben.GetPropertyName();
            this.propertyNameIsZahlungspflichtig = expressionIsZahlungspflichtig.GetPropertyName();
            this.isGeschlechtHidden = isGeschlechtHidden;
            // Access is read only once, so Name, Vorname, Geschlecht and
            // VisibilityEintragEntfernen keep choosing by the value resolved at construction.
            this.access = this.Resolve<ViewModelProperties>().Access;
            this.labelName = new LabelModel(this);
            // The path goes through the Schüler (property name plus ".Name"), not through a fixed
            // person instance.
            this.labelName.BindValue().ToSource(schüler, expression.GetPropertyName() + ".Name");
            this.labelVorname = new LabelModel(this);
            this.labelVorname.BindValue().ToSource(schüler, expression.GetPropertyName() + ".Vorname");
            this.labelGeschlecht = new LabelModel(this);
            this.labelGeschlecht.BindValue().ToSource(schüler, expression.GetPropertyName() + ".Geschlecht");
            // The lookup matches persons by Name and Vorname; LookupBoxes is later indexed with
            // these same expressions.
            this.itemLookup = new ItemLookupModel<Schüler, ErzbPerson>(
                this,
                schüler,
                expression,
                x => x.Name,
                x => x.Vorname);
            this.commandEintragEntfernen = new RelayCommand(
                param =>
                    {
                        // The reference check over all Schüler and the possible deletion run
                        // inside one ReadCommitted transaction.
                        using (var transaction = schüler.Context.BeginTransaction(IsolationLevel.ReadCommitted))
                        {
                            var erzbPerson = schüler.GetPropertyValue(expression);

                            // Every Schüler is loaded and the current one excluded; deletion is
                            // offered only when the person is assigned and no other Schüler uses
                            // it as Mutter, Vater or Sonstige, otherwise the reference is just
                            // cleared.
                            if (this.itemLookup.IsZugewiesen && transaction.Query<Schüler>().ToList().Except(new[] { schüler }).All(s => s.Mutter != erzbPerson && s.Vater != erzbPerson && s.Sonstige != erzbPerson))
                            {
                                if (this.Resolve<IDialogService>().ShowMessageBox(
                                    "Soll die sorgeberechtigte Person wirklich gelöscht werden?",
                                    "Frage",
                                    System.Windows.MessageBoxButton.YesNo,
                                    System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                                {
                                    // The person is deleted first and then detached; answering No
                                    // leaves both the person and the reference unchanged.
                                    erzbPerson.Delete();
                                    schüler.SetPropertyValue(expression, null);
                                }
                            }
                            else
                            {
                                // A shared or unassigned person is only detached from this
                                // Schüler, never deleted.
                                schüler.SetPropertyValue(expression, null);
                            }
                        }
                    });

            // Visible unless the resolved mode is NoLinks; the getter additionally collapses it
            // for read access.
            this.visibilityEintragEntfernen = this.Resolve<ViewModelMode>()
                != ViewModelMode.NoLinks ? Visibility.Visible : Visibility.Collapsed;

            // Any change of the selected property rebuilds the dependent view models; disposed in
            // OnDisposing.
            this.handlerInstance = schüler.AddPropertyChangedEventHandler(
                expression,
                (sender, e) => this.UpdateErzbPersonDetail());

            // VisibilityNeu reads itemLookup.IsNewItemCreated, so the lookup's change event is
            // re-raised under that name.
            this.itemLookup.IsNewItemCreatedChanged += (sender, e) =>
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("VisibilityNeu"));
                }
            };

            ((LookupBoxModel)this.itemLookup.LookupBoxes[x => x.Vorname]).TextBox.Leave += (sender, e) =>
            {
                // The person is read again when the Vorname box loses focus, because it may have
                // changed since construction; gender is calculated only when a person exists and
                // gender is shown.
                var erzPers = schüler.GetPropertyValue(expression);
                if (erzPers != null && !isGeschlechtHidden)
                {
                    erzPers.CalculateGeschlecht();
                }
            };

            // Union drops names that ErzbPerson and ErzbPersonViewModel share, and Except removes
            // names this class's own cached properties already cover, so no name is served twice.
            this.propertyNames = TypeDescriptor.GetProperties(typeof(ErzbPerson)).Cast<PropertyDescriptor>()
                .Select(descriptor => descriptor.Name)
                .Union(TypeHelper.GetCachedProperties(typeof(ErzbPersonViewModel)).Cast<PropertyDescriptor>().Select(descriptor => descriptor.Name))
                .Except(TypeHelper.GetCachedProperties(typeof(ErzbPersonLookupModel)).Cast<PropertyDescriptor>().Select(descriptor => descriptor.Name))
                .ToArray();

            // Forwarded descriptors come first, then this class's own; the collection is fixed
            // after construction.
            var propertyDescriptors = new List<PropertyDescriptor>();
            foreach (var propertyName in this.propertyNames)
            {
                propertyDescriptors.Add(new ErzbPersonLookupPropertyDescriptor(propertyName));
            }

            foreach (PropertyDescriptor propertyDescriptor in TypeHelper.GetCachedProperties(typeof(ErzbPersonLookupModel)))
            {
                propertyDescriptors.Add(propertyDescriptor);
            }

            this.propertyDescriptors = new PropertyDescriptorCollection(propertyDescriptors.ToArray());

            // Initial call so that Geschlecht, Foto and Detail are set before any binding reads
            // them.
            this.UpdateErzbPersonDetail();
        }

        protected override void OnDisposing()
        {
            this.handlerInstance.Dispose();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ItemLookupModel<Schüler, ErzbPerson> ItemLookup
        {
            get { return this.itemLookup; }
        }

        public object Name
        {
            // Read access gets the bound label; otherwise the Name lookup box is handed out.
            get { return this.access == ViewModelAccess.Read ? (object)this.labelName : this.itemLookup.LookupBoxes[ek => ek.Name]; }
        }

        public object Vorname
        {
            get { return this.access == ViewModelAccess.Read ? (object)this.labelVorname : this.itemLookup.LookupBoxes[ek => ek.Vorname]; }
        }

        public object Geschlecht
        {
            // In edit mode this is null while no person is assigned.
            get { return this.access == ViewModelAccess.Read ? (object)this.labelGeschlecht : this.geschlecht; }
        }

        public IViewModel Foto
        {
            get { return this.foto; }
        }

        public Visibility GeschlechtVisibility
        {
            get
            {
                return !this.isGeschlechtHidden ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ErzbPersonDetailViewModel Detail
        {
            get { return this.detail; }
        }

        public Visibility VisibilityDetail
        {
            get { return this.detail != null ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility VisibilityNeu
        {
            get { return this.itemLookup.IsNewItemCreated; }
        }

        public ICommand CommandEintragEntfernen
        {
            get { return this.commandEintragEntfernen; }
        }

        public Visibility VisibilityEintragEntfernen
        {
            get
            {
                // Read access always hides the command, regardless of the mode checked in the
                // constructor.
                return this.access == ViewModelAccess.Read? Visibility.Collapsed : this.visibilityEintragEntfernen;
            }
        }

        public void NotifySave()
        {
            this.itemLookup.NotifySave();
        }

        public void SetNewItem(ErzbPerson item)
        {
            this.itemLookup.SetNewItem(item);
        }

        public void SetExistingItem(ErzbPerson item)
        {
            this.itemLookup.SetExistingItem(item);
        }

        public void Swap(ErzbPersonLookupModel other)
        {
            this.itemLookup.Swap(other.itemLookup);
        }

        public override void EnumRemoteProperties(RemotePropertyCollection remoteProperties)
        {
            // Registers the same forwarded names that the descriptors expose.
            foreach (var propertyName in this.propertyNames)
            {
                remoteProperties.Add(propertyName);
            }

            base.EnumRemoteProperties(remoteProperties);
        }

        /// <summary>
        /// Rebuilds the person-dependent view models from the current property value and notifies
        /// all affected properties. With a person, the combo and photo are bound to its Geschlecht
        /// and Foto. Without one, a placeholder photo is shown and the detail is null.
        /// </summary>
        private void UpdateErzbPersonDetail()
        {
            var erzbPerson = this.schüler.GetPropertyValue(this.expression);
            if (erzbPerson != null)
            {
                // New instances are created on each call and bound to whichever person is current
                // now.
                this.geschlecht = new EnumComboBoxModel(this, typeof(Gender?));
                this.geschlecht.BindValue().ToSource(erzbPerson, x => x.Geschlecht);
                this.foto = new FotoViewModel(this);
                ((FotoViewModel)this.foto).BindValue().ToSource(erzbPerson, x => x.Foto);
                this.detail = new ErzbPersonDetailViewModel(
                    this,
                    schüler,
                    erzbPerson,
                    this.propertyNameIsErziehungsberechtigt,
                    propertyNameIsAnschreiben,
                    propertyNameHatAufenthaltsbestimmungsrecht,
                    propertyNameIsZahlungspflichtig);
            }
            else
            {
                this.geschlecht = null;
                // The placeholder keeps Foto non-null once the first update has run.
                this.foto = new FotoPlatzhalterViewModel();
                this.detail = null;
            }

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("Geschlecht"));
            }

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("Foto"));
            }

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("Detail"));
            }

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("VisibilityDetail"));
            }

            // Every forwarded name is raised because each may now refer to a different person or
            // to none.
            foreach (var propertyName in this.propertyNames)
            {
                this.PropertyChanged.InvokeSafe(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public User User
        {
            get { return this.Resolve<UserSessionState>().User; }
        }

        /// <summary>
        /// The attribute filter is ignored; the same precomputed collection is returned.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return this.propertyDescriptors;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return this.GetProperties(null);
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

        /// <summary>
        /// Every descriptor, forwarded or own, receives this model as its component.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
