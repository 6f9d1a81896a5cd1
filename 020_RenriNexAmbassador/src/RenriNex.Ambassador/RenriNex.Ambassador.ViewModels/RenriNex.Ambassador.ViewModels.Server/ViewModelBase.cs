/*
 * Supplies the remotable view model base and the link models. ViewModelBase marks infrastructure
 * properties with RemoteExclude and lists every other public property name of the runtime type for
 * remoting, cached per type. LinkModel exposes a label, a visibility flag and a command that runs
 * OnExecute, which by default calls the supplied action. LinkSectionModel collects links.
 * ModelLinkModel binds a link to a model object through a ModelPropertyStore, which merges the
 * model's property names with the view model type's own descriptors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using RenriNex.ObjectAccess;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
    public class ViewModelBase :
		DisposableObject,
		IRemoteHint
	{
		/// <summary>
		/// With suppressInit true the base receives null instead of the owner.
		/// </summary>
		public ViewModelBase(ViewModelBase owner, bool suppressInit = false) :
			base(suppressInit ? null : owner)
		{
		}

		[RemoteExclude]
		public virtual IEnumerable<ViewModelBase> ActualChildren
		{
			// Returns a new empty array on each call.
			get { return new ViewModelBase[0]; }
		}

		/// <summary>
		/// The override exists only to carry RemoteExclude, which keeps the property out of
		/// EnumRemoteProperties.
		/// </summary>
		[RemoteExclude]
		public override bool IsDisposed
		{
			get
			{
				return base.IsDisposed;
			}
		}

		[RemoteExclude]
		public override Type DisposableType
		{
			get
			{
				return base.DisposableType;
			}
		}

		public override string ToString()
		{
			return this.GetType().Name;
		}

		/// <summary>
		/// Shared by all instances and threads and keyed by runtime type, so each subclass computes
		/// its list once; reads and writes happen under the lock below.
		/// </summary>
		private static readonly Dictionary<Type, IEnumerable<string>> cacheRemoteProperties = new Dictionary<Type,IEnumerable<string>>();

		public virtual void EnumRemoteProperties(RemotePropertyCollection remoteProperties)
		{
			lock (cacheRemoteProperties)
			{
				if (!cacheRemoteProperties.ContainsKey(this.GetType()))
				{
					// GetProperties sees public properties only, and those marked RemoteExclude,
					// directly or through inheritance, are dropped.
					cacheRemoteProperties.Add(this.GetType(), this.GetType().GetProperties().Where(pi => pi.FindAttribute<RemoteExcludeAttribute>(true) == null).Select(pi => pi.Name).ToList());
				}

				remoteProperties.AddRange(cacheRemoteProperties[this.GetType()]);
			}
		}
	}

	public class LinkModel :  ViewViewModel
	{
		private readonly RelayCommand command;
		private readonly Action action;
		private string label;

		/// <summary>
		/// Uses an empty label and a no-op action, so executing does nothing unless OnExecute is
		/// overridden.
		/// </summary>
		protected LinkModel(ViewModel owner)
			: this(owner, string.Empty, () => { })
		{
		}

		public LinkModel(ViewModel owner, Action action)
			: this(owner, string.Empty, action)
		{
		}

		public LinkModel(ViewModel owner, string label, Action action) :
			base(owner)
		{
			this.label = label;
			this.action = action;
			this.command = new RelayCommand(param =>
			{
				this.OnExecute();
			});
		}

		[Remote(Fetch = true)]
		public virtual string Label
		{
			get { return this.label; }
			set
			{
				this.label = value;
				// Raises LabelChanged, not PropertyChanged, on every write.
				if (this.LabelChanged != null)
				{
					this.LabelChanged(this, EventArgs.Empty);
				}
			}
		}

		[Remote(Fetch = true)]
		public ICommand Command
		{
			get { return this.command; }
		}

		public event EventHandler LabelChanged;

		public event EventHandler VisibilityChanged;

		private bool isVisible = true;

		public bool IsVisible
		{
			get { return this.isVisible; }
			set
			{
				this.isVisible = value;
				if (this.VisibilityChanged != null)
				{
					this.VisibilityChanged(this, EventArgs.Empty);
				}
			}
		}

		[Remote(Fetch = true)]
		public virtual System.Windows.Visibility Visibility
		{
			get
			{
				// Derived from isVisible. Any change is signalled by VisibilityChanged from the
				// IsVisible setter.
				if (!this.isVisible)
				{
					return System.Windows.Visibility.Collapsed;
				}

				return System.Windows.Visibility.Visible;
			}
		}

		protected virtual void OnExecute()
		{
			// A null action passed to a constructor surfaces here as a NullReferenceException when
			// the command runs.
			action();
		}
	}

	public class LinkModelDescription
	{
		private readonly string label;
		private readonly Action action;

		public LinkModelDescription(string label, Action action)
		{
			this.label = label;
			this.action = action;
		}

		public string Label
		{
			get { return this.label; }
		}

		public Action Action
		{
			get { return this.action; }
		}
	}

	public class LinkSectionModel :
		ObservableCollection<LinkModel>
	{
		/// <summary>
		/// The owner is not used here.
		/// </summary>
		public LinkSectionModel(ViewModel owner)
		{
		}

		public LinkSectionModel(ViewModel owner, params LinkModelDescription[] links)
		{
			foreach (var tempLink in links)
			{
				// Each description yields a new LinkModel owned by owner, while the other
				// constructor adds existing instances unchanged.
				this.Add(new LinkModel(owner, tempLink.Label, tempLink.Action));
			}
		}

		public LinkSectionModel(ViewModel owner, params LinkModel[] links)
		{
			foreach (var tempLink in links)
			{
				this.Add(tempLink);
			}
		}
	}

	public class ModelLinkModel : 
		LinkModel
	{
		private readonly ViewModelProperties properties;
		private readonly ModelPropertyStore storeModel;
		private readonly ModelPropertyStoreFront store;
		private readonly object model;

		public ModelLinkModel(ViewModel owner, object model)
			: base(owner)
		{
			this.model = model;
			this.properties = Resolve<ViewModelProperties>();
			// Access comes from the resolved ViewModelProperties, and the front wraps this store
			// together with the same model.
			this.storeModel = new ModelPropertyStore(StoreView, GetType(), model, this.properties.Access);
			this.store = new ModelPropertyStoreFront(StoreView, this.storeModel, model);
		}

		public ModelPropertyStoreFront Store
		{
			get { return this.store; }
		}

		public object Model
		{
			get { return this.model; }
		}
	}

    public class ModelPropertyStore
    {
        private readonly Type typeViewModel;
        private readonly ViewPropertyStore storeView;
        private readonly PropertyDescriptorCollection descriptors;
        private readonly object model;
		private readonly ViewModelAccess access;

        public ModelPropertyStore(ViewPropertyStore storeView, Type typeViewModel, object model, ViewModelAccess access)
        {
            this.typeViewModel = typeViewModel;
            this.storeView = storeView;
			this.model = model;
			this.access = access;

            // With a null model, descriptors stays null and GetProperties returns null.
            if (model != null)
            {
                var descriptors = new List<PropertyDescriptor>();

                foreach (var propertyName in model.GetPropertyNames())
                {
					// Model properties whose names the view model type already declares are
					// skipped, so the view model wins. For example, a model with Name and Age and
					// a view model with Age and Command give Name (model-backed), Age and Command.
					if (typeViewModel.GetCachedProperty(propertyName) == null)
					{
						descriptors.Add(new ModelViewModelPropertyDescriptor(typeViewModel, propertyName));
					}
                }

                foreach (PropertyDescriptor v in typeViewModel.GetCachedProperties())
                {
                    descriptors.Add(v);
                }

                this.descriptors = new PropertyDescriptorCollection(descriptors.ToArray());
            }
        }

		public ViewModelAccess Access
		{
			get { return this.access; }
		}

		public ViewModel ViewModel
		{
			get { return this.storeView.ViewModel; }
		}

        public object GetDefault(string propertyNameViewModel, string propertyName, ViewModelAccess access, Action<object> actionInit = null, bool delayed = false)
        {
            return this.storeView.GetDefault(propertyNameViewModel, this.model, propertyName, access, actionInit, delayed);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return this.descriptors;
        }

		internal object GetValue(string propertyName)
		{
			// Uses the same name for the view model and the model property, with the store's
			// access.
			return this.GetDefault(propertyName, propertyName, this.access);
		}
	}
}
