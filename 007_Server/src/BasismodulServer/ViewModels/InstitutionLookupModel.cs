/*
 * Presents an Institution-valued property of an item, chosen by a property expression, as a lookup
 * with a detail view. The constructor binds a read-only label and an editable lookup to the
 * property, subscribes to its changes and builds the detail once. Each later change runs
 * UpdateDetail, which rebuilds the detail and raises the dependent property events. OnDisposing
 * disposes the subscription handle.
 */
using RenriNex.Bind;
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
	/// The non-generic base lets owners hold the lookup without knowing the item type.
	/// </summary>
	public class InstitutionLookupModel : ViewModel
	{
		public InstitutionLookupModel(ViewModel owner)
			: base(owner)
		{
		}
	}

	public class InstitutionLookupModel<T> : InstitutionLookupModel, INotifyPropertyChanged
	{
		private readonly T item;
		private readonly Expression<Func<T, Institution>> expression;
		private readonly ItemLookupModel<T, Institution> itemLookup;
		private readonly ICommand commandEintragEntfernen;
		private readonly IDisposable handlerInstance;
		private readonly ViewModelAccess access;
		private readonly LabelModel labelName1;
		private BasismodulViewModel detail;

		public InstitutionLookupModel(ViewModel owner, T item, Expression<Func<T, Institution>> expression)
			: base(owner)
		{
			this.item = item;
			this.expression = expression;

			access = Resolve<ViewModelProperties>().Access;

			labelName1 = new LabelModel(this);
			// The label path is the expression's property name plus ".Name1"; for a property named
			// Traeger it binds "Traeger.Name1".
			labelName1.BindValue().ToSource(item, ExpressionHelper.GetPropertyName(expression) + ".Name1");

			itemLookup = new ItemLookupModel<T, Institution>(this, item, expression, x => x.Name1);

			commandEintragEntfernen = new RelayCommand(p => { item.SetPropertyValue(expression, null); });
			// Later changes of the property, such as the null written by the remove command when
			// the item reports it, rebuild the detail.
			handlerInstance = item.AddPropertyChangedEventHandler(expression, delegate
				{
					UpdateDetail();
				});

			itemLookup.IsNewItemCreatedChanged += delegate
				{
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("VisibilityNeu"));
				};

			UpdateDetail();
		}

		protected override void OnDisposing()
		{
			handlerInstance.Dispose();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public ItemLookupModel<T, Institution> ItemLookup
		{
			get { return itemLookup; }
		}

		public object Name1
		{
			// Any access level other than Read gets the editable Name1 lookup box; Read gets the
			// bound label.
			get { return access != ViewModelAccess.Read ? (object)itemLookup.LookupBoxes[x => x.Name1] : labelName1; }
		}

		public BasismodulViewModel Detail
		{
			get { return detail; }
		}

		public Visibility VisibilityDetail
		{
			get { return detail == null ? Visibility.Collapsed : Visibility.Visible; }
		}

		public Visibility VisibilityNeu
		{
			get { return itemLookup.IsNewItemCreated; }
		}

		public ICommand CommandEintragEntfernen
		{
			get { return commandEintragEntfernen; }
		}

		public Visibility VisibilityEintragEntfernen
		{
			// Visible only when access is not Read and an institution is set, since
			// VisibilityDetail follows detail.
			get { return access != ViewModelAccess.Read ? VisibilityDetail : Visibility.Collapsed; }
		}

		/// <summary>
		/// A new detail view model is built from the current value on every call. The three events
		/// follow because Detail and both visibilities derive from detail.
		/// </summary>
		private void UpdateDetail()
		{
			if (item.GetPropertyValue(expression) != null)
				detail = new BasismodulViewModel(this, item.GetPropertyValue(expression));
			else
				detail = null;
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs("Detail"));
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs("VisibilityDetail"));
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs("VisibilityEintragEntfernen"));
		}
	}
}
