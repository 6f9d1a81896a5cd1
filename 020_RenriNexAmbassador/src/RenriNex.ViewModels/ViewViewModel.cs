/*
 * Base for view models whose properties are kept in a ViewPropertyStore instead of backing fields.
 * The constructor builds the store and its lambda-based front, and relays every store
 * PropertyChanged as its own. It also subscribes to the matching XChanged event of each property
 * the runtime type declares, so those changes surface as PropertyChanged too. Derived constructors
 * run afterwards, so they can already read and write through Store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;


namespace RenriNex.ViewModels
{

    /// <summary>
    /// Provides a base for dynamic view models which does not resp. cannot rely on static compiled code.
    /// </summary>
    public class ViewViewModel : ViewModel, INotifyPropertyChanged
    {
        private readonly ViewPropertyStore storeView;
        private readonly ViewPropertyStoreFront store;


        /// <summary>
        /// Uses a new ViewModelFactory as the factory.
        /// </summary>
        public ViewViewModel(ViewModel owner)
            : this(owner, (IViewModelFactory)new ViewModelFactory())
        {

        }

        public ViewViewModel(ViewModel owner, IViewModelFactory factory, bool suppressInit = false)
            : base(owner, factory, suppressInit)
        {
            storeView = new ViewPropertyStore(this);
            store = new ViewPropertyStoreFront(this.StoreView);
            // The sender is replaced by this, so listeners see the view model and not the store.
            storeView.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
            {
                this.PropertyChanged.InvokeSafe(this, e);
            };

            // GetType() gives the runtime type, so properties of derived classes are included. For
            // example, a property Text with an event TextChanged gets a handler that raises
            // PropertyChanged for Text.
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this.GetType()))
            {
                string propertyName = property.Name;
                EventDescriptor eventDescriptor = TypeDescriptor.GetEvents(this.GetType()).Find(
                    name: string.Format("{0}Changed", propertyName), 
                    ignoreCase: false);
                if (eventDescriptor != null)
                {
                    eventDescriptor.AddEventHandler(
                        component: this, 
                        value: new EventHandler((object sender, EventArgs e) =>
                        {
                            // Properties the store reports as managed are skipped here.
                            // propertyName is declared inside the loop, so each handler keeps its
                            // own name.
                            if (!storeView.IsManagedProperty(propertyName))
                            {
                                this.PropertyChanged.InvokeSafe(this, new PropertyChangedEventArgs(propertyName));
                            }

                        }));
                }
            }

        }
            

        public override void Dispose()
        {
            // The store is disposed before the base class.
            this.storeView.Dispose();
            base.Dispose();
        }

        public override IEnumerable<ViewModelBase> ActualChildren
        {
            get
            {
                return storeView.ActualChildren;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected ViewPropertyStore StoreView
        {
            get
            {
                return storeView;
            }
        }

        protected ViewPropertyStoreFront Store
        {
            get
            {
                return store;
            }
        }

        protected void RaisePropertyChanged(Expression<Func<object>> expression)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(ExpressionHelper.GetPropertyName(expression)));
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged.InvokeSafe(this, e);
        }
    }
}
