/*
 * Provides a person picker bound to one Person-typed property of an item, chosen by an expression.
 * In read access it exposes plain labels for Name, Vorname and Geschlecht; otherwise it exposes
 * the lookup's text boxes and a gender combo box. A handler on the selected property rebuilds the
 * gender, photo and detail models and raises change notices, and the handler is released on
 * disposal. Leaving the first-name box works out the person's gender, and a remove command clears
 * the property.
 */
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.Extensions;
using RenriNex.ValreRix.Platform;
using RenriNex.ObjectAccess;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Non-generic base that gives views the current session user without knowing the item type.
    /// </summary>
    public class PersonLookupModel : ViewModel
    {
        public PersonLookupModel(ViewModel owner)
            : base(owner)
        {
        }

        public User User
        {
            get { return Resolve<UserSessionState>().User; }
        }
    }

    public class PersonLookupModel<T> : PersonLookupModel, INotifyPropertyChanged, ISaveAware
    {
        private readonly T item;
        private readonly Expression<Func<T, Person>> expression;
        private readonly ItemLookupModel<T, Person> itemLookup;
        private readonly ICommand commandEintragEntfernen;
        /// <summary>
        /// Subscription on the item's person property. It must be disposed in OnDisposing so the
        /// item stops calling back into this model.
        /// </summary>
        private readonly IDisposable handlerInstance;
        private readonly ViewModelAccess access;
        private readonly LabelModel labelName;
        private readonly LabelModel labelVorname;
        private readonly LabelModel labelGeschlecht;
        /// <summary>
        /// Rebuilt by UpdateLehrerDetail each time the selected person changes; null while no
        /// person is set.
        /// </summary>
        private EnumComboBoxModel geschlecht;
        private IViewModel foto;
        private object detail;

        public PersonLookupModel(ViewModel owner, T item, Expression<Func<T, Person>> expression)

            : base(owner)
        {
            this.item = item;
            this.expression = expression;
            this.access = Resolve<ViewModelProperties>().Access;

            labelName = new LabelModel(this);
            // The source path is the property name taken from the expression followed by .Name, so
            // the label follows whichever person is currently set.
            labelName.BindValue().ToSource(item, expression.GetPropertyName() + ".Name");

            labelVorname = new LabelModel(this);
            labelVorname.BindValue().ToSource(item, expression.GetPropertyName() + ".Vorname");

            labelGeschlecht = new LabelModel(this);
            labelGeschlecht.BindValue().ToSource(item, expression.GetPropertyName() + ".Geschlecht");

            // The lookup is keyed by Name and Vorname, which are also the boxes that Name and
            // Vorname return in edit access.
            itemLookup = new ItemLookupModel<T, Person>(this, item, expression, x => x.Name, x => x.Vorname);
            commandEintragEntfernen = new RelayCommand((param) =>
            {
                // Setting the property to null triggers the handler below, which resets gender,
                // photo and detail.
                item.SetPropertyValue(expression, null);
            });
            handlerInstance = item.AddPropertyChangedEventHandler(expression, (sender, e) =>
            {
                UpdateLehrerDetail();
            });

            // VisibilityNeu reads IsNewItemCreated, so its change notice is forwarded whenever
            // that flag changes.
            itemLookup.IsNewItemCreatedChanged += (sender, e) =>
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("VisibilityNeu"));
            };

            ((LookupBoxModel)itemLookup.LookupBoxes[x => x.Vorname]).TextBox.Leave += (sender, e) =>
            {
                // Gender is derived only when a person is set; an empty selection is skipped.
                Person person = item.GetPropertyValue(expression);
                if(person != null)    
                    person.CalculateGeschlecht();
            };

            // The first call sets up the fields for whatever person the item already holds.
            UpdateLehrerDetail();
        }

        protected override void OnDisposing()
        {
            handlerInstance.Dispose();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ItemLookupModel<T, Person> ItemLookup
        {
            get { return itemLookup; }
        }

        [Remote(Fetch = true)]
        public object Name
        {
            get
            {
                // Read access shows a label; any other access shows the editable lookup box.
                if (access == ViewModelAccess.Read)
                    return labelName;

                return itemLookup.LookupBoxes[x => x.Name];
            }
        }

        [Remote(Fetch = true)]
        public object Vorname
        {
            get
            {
                if (access == ViewModelAccess.Read)
                    return labelVorname;

                return itemLookup.LookupBoxes[x => x.Vorname];
            }
        }

        [Remote(Fetch = true)]
        public object Geschlecht
        {
            get
            {
                if (access == ViewModelAccess.Read)
                    return labelGeschlecht;

                return geschlecht;
            }
        }

        [Remote(Fetch = true)]
        public IViewModel Foto
        {
            get { return foto; }
        }

        [Remote(Fetch = true)]
        public Visibility GeschlechtVisibility
        {
            get { return Visibility.Visible; }
        }

        [Remote(Fetch = true)]
        public object Detail
        {
            get { return detail; }
        }

        [Remote(Fetch = true)]
        public Visibility VisibilityDetail
        {
            get { return detail == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        [Remote(Fetch = true)]
        public Visibility VisibilityNeu
        {
            get { return itemLookup.IsNewItemCreated; }
        }

        [Remote(Fetch = true)]
        public Visibility VisibilityEintragEntfernen
        {
            get
            {
                // Removal is offered only outside read access, and through VisibilityDetail only
                // while a person is selected.
                if (access == ViewModelAccess.Read)
                    return Visibility.Collapsed;

                return VisibilityDetail;
            }
        }

        [Remote(Fetch = true)]
        public ICommand CommandEintragEntfernen
        {
            get { return commandEintragEntfernen; }
        }

        private void UpdateLehrerDetail()
        {
            // A set person gets a fresh combo box for the nullable Gender enum and a photo model,
            // both bound to that person's own properties, plus a detail view model created for it.
            if (item.GetPropertyValue(expression) != null)
            {
                geschlecht = new EnumComboBoxModel(this, typeof(Gender?), null);
                geschlecht.BindValue().ToSource(item.GetPropertyValue(expression), "Geschlecht");

                foto = new FotoViewModel(this);
                ((FotoViewModel)foto).BindValue().ToSource(item.GetPropertyValue(expression), "Foto");

                detail = Create(item.GetPropertyValue(expression));

            }
            else
            {
                geschlecht = null;
                // Without a person, a placeholder takes the photo's place, so Foto is never null
                // after construction.
                foto = new FotoPlatzhalterViewModel();
                detail = null;
            }

            // These notices let bound views read the rebuilt members again; VisibilityDetail is
            // included because it depends on detail.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs("Geschlecht"));
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs("Foto"));
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs("Detail"));
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs("VisibilityDetail"));
        }


        public void NotifySave()
        {
            // The save notice is passed on to the lookup.
            itemLookup.NotifySave();
        }
    }
}
