/*
 * Adapts any non-null model object as a view model whose visible properties come from a model
 * property store rather than from its own CLR properties. The store is built from the view model
 * type, the model and the Access of a ViewModelProperties resolved from the container. It is
 * exposed through ICustomTypeDescriptor, so consumers that ask the descriptor see the store's
 * properties. Validation is forwarded to the model when the model implements IValidatable. The
 * model's remote properties are listed alongside the view model's own.
 */
using System;
using System.ComponentModel;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
	/// <summary>
	/// Marks a view model type with the model type it adapts. ViewModel.RegisterTemplates reads
	/// this attribute to build its template maps.
	/// </summary>
	public class ModelTypeAttribute : Attribute
	{
		readonly Type type;

		public ModelTypeAttribute(Type type)
		{
			this.type = type;
		}

		public Type Type
		{
			get
			{
				return type;
			}
		}
	}

	/// <summary>
	/// Adds a typed Model over the same object passed to the base class, which keeps it as object.
	/// </summary>
	public class ModelViewModel<T> : ModelViewModel
	{
		readonly T model;

		public ModelViewModel(ViewModel owner, T model)
			: base(owner, model)
		{
			this.model = model;
		}

		public T Model
		{
			get
			{
				return model;
			}
		}
	}
	
	/// <summary>
	/// Represents a view model that provides an adapter for the underlying model.
	/// </summary>
	public class ModelViewModel : ViewViewModel, ICustomTypeDescriptor, IValidatable
	{
		readonly object model;

		readonly ViewModelProperties properties;

		readonly ModelPropertyStore storeModel;
		readonly ModelPropertyStoreFront store;

		/// <summary>
		/// Initializes a new instance of the <see cref="RenriNex.ViewModels.ModelViewModel"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="model">The model.</param>
		public ModelViewModel(ViewModel owner, object model)
			: this(owner, model, new ViewModelFactory())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenriNex.ViewModels.ModelViewModel"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="model">The model.</param>
		/// <param name="factory">The factory.</param>
		public ModelViewModel(ViewModel owner, object model, IViewModelFactory factory)
			: base(owner, factory, true)
		{
			if (model == null)
				throw new ArgumentNullException();

			this.model = model;
			// ViewModelProperties is resolved from this view model's own container, which is a
			// child of the owner's, so a registration on either one is seen. The stores depend on
			// it, and InitOwner runs last, once the model and both stores are set.
			this.properties = Resolve<ViewModelProperties>();
			this.storeModel = new ModelPropertyStore(StoreView, GetType(), model, properties.Access);
			this.store = new ModelPropertyStoreFront(StoreView, StoreModel, model);

			InitOwner(owner);

		}

		[RemoteExclude]
		public ModelPropertyStore StoreModel
		{
			get
			{
				return storeModel;
			}
		}

		[RemoteExclude]
		public ModelPropertyStoreFront Store
		{
			get
			{
				return store;
			}
		}

		[Remote(Fetch = true)]
		public virtual object Model
		{
			get
			{
				return model;
			}
		}

		#region ICustomTypeDescriptor implementation

		/// <summary>
		/// Returns the property descriptors for this instance.
		/// </summary>
		/// <param name="attributes">The attributes.</param>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// The attribute filter is ignored, and every call returns the store's property set.
			return storeModel.GetProperties();
		}

		/// <summary>
		/// Returns the properties for this instance of a component.
		/// </summary>
		public PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(null);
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
			// Returning this makes descriptors receive the view model as the component.
			// ModelViewModelPropertyDescriptor casts that component to ModelViewModel to reach
			// StoreModel.
			return this;
		}

		#endregion

		[RemoteExclude]
		public bool IsValid
		{
			get
			{
				IValidatable validatable = model as IValidatable;
				// A model that does not implement IValidatable counts as valid and has an empty
				// ErrorText.
				return validatable == null || validatable.IsValid;
			}
		}

		[RemoteExclude]
		public string ErrorText
		{
			get
			{
				IValidatable validatable = model as IValidatable;
				if (validatable != null)
					return validatable.ErrorText;
				return string.Empty;
			}
		}

		public override void EnumRemoteProperties(RemotePropertyCollection remoteProperties)
		{
			// The model's remote properties are added first, and then the base class adds the view
			// model's own.
			foreach (PropertyDescriptor property in Remoting.Server.RemoteHelper.GetRemoteProperties(this.model))
				remoteProperties.Add(property.Name);
			base.EnumRemoteProperties(remoteProperties);
		}
	}
}
