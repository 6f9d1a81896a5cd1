/*
 * Gives Basismodul view models a factory that handles a few property types itself before handing
 * off to a plain ViewModelFactory. The non-generic constructor passes a new
 * BasismodulViewModelFactory, wrapping a new ViewModelFactory, to PlatformViewModel, so each
 * instance builds its own factory chain. The factory picks a view model by property type and
 * access mode, and GetDefaultType maps BasisItem model types to a closed BasismodulViewModel<T>.
 */
using RenriNex.Entities;
using System;
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.ObjectAccess;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class BasismodulViewModel<T> : BasismodulViewModel
	{
		readonly T model;

		public BasismodulViewModel(ViewModel owner, T model)
			: base(owner, model)
		{
			this.model = model;
		}

		public T Model => model;
	}

	public class BasismodulViewModel : PlatformViewModel
	{
		public BasismodulViewModel(ViewModel owner, object model)
			: base(owner, model, new BasismodulViewModelFactory(new ViewModelFactory()))
		{
		}
	}

	public class BasismodulViewModelFactory : IViewModelFactory
	{
		readonly IViewModelFactory baseFactory;

		public BasismodulViewModelFactory(IViewModelFactory baseFactory)
		{
			this.baseFactory = baseFactory;
		}

		public object CreateConstPropertyViewModel(ViewModel owner, object model, string propertyName, ViewModelAccess access, Type propertyType = null)
		{
			// When the caller gives no type, it is read from the model's property by name, so the
			// same type dispatch works either way.
			if (propertyType == null) propertyType = PropertyHelper.GetPropertyType(model, propertyName);
			if (propertyType == typeof(StammdatenEintrag))
			{
				// Key access shows only the entry's Bezeichnung, bound through the nested path
				// propertyName + ".Bezeichnung"; any other access gets a lookup model over the
				// whole property.
				if (access == ViewModelAccess.Key)
				{
					var viewModel = new LabelModel(owner);
					viewModel.BindValue().ToSource(model, propertyName + ".Bezeichnung");
					return viewModel;
				}
				else
					return new StammdatenLookupModel<object>(owner, model, propertyName);
			}
			else if (typeof(Picture).IsAssignableFrom(propertyType))
			{
				// IsAssignableFrom lets Picture subclasses use the photo view model too, unlike
				// the exact type checks around it.
				var viewModel = new FotoViewModel(owner);
				viewModel.BindValue().ToSource(model, propertyName);
				return viewModel;
			}
			else
			{
				// Klassenstufe yields a view model only for Editable and Key access and returns
				// null for any other access. Every other type goes to the base factory without
				// propertyType, so the base receives null there.
				if (propertyType == typeof(Klassenstufe))
				{
					if (access == ViewModelAccess.Editable)
					{
						var viewModel = new KlassenstufeComboBoxModel(owner);
						viewModel.BindValue().ToSource(model, propertyName);
						return viewModel;
					}
					else if (access == ViewModelAccess.Key)
					{
						var viewModel = new LabelModel(owner);
						viewModel.BindValue().ToSource(model, propertyName);
						return viewModel;
					}
					else
						return null;
				}
				else
					return baseFactory.CreateConstPropertyViewModel(owner, model, propertyName, access);
			}
		}

		public Func<object, object> CreateCalculationPropertyViewModel(ViewModel owner, object model, string propertyName, ViewModelAccess access, Type propertyType = null)
		{
			// Calculated properties have no special cases and pass straight through, propertyType
			// included.
			return baseFactory.CreateCalculationPropertyViewModel(owner, model, propertyName, access, propertyType);
		}

		public Type GetDefaultType(System.Type template, System.Type typeModel)
		{
			// An explicit template always wins; otherwise a BasisItem-derived model such as
			// Institution maps to BasismodulViewModel<Institution>, and any other type gives null.
			if (template != null)
				return template;
			else if (typeof(BasisItem).IsAssignableFrom(typeModel))
				return typeof(BasismodulViewModel<>).MakeGenericType(typeModel);
			else
				return null;
		}
	}
}
