using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
	/// <summary>
	/// Ein Element, das der Benutzer in einer Liste an- und abwählen kann
	/// </summary>
	public class SelectableViewModel<T> : ViewViewModel
	{
		public SelectableViewModel(ViewModel owner, T item, bool isSelected = false)
			: base(owner)
		{
			this.Item = item;
			this.IsSelected = isSelected;
		}

		[Remote(Fetch = true)]
		public T Item { get; }

		[Remote(Fetch = true)]
		public bool IsSelected
		{
			get { return this.Store.Get(() => this.IsSelected); }
			set
			{
				var e = new CancelEventArgs();
				this.IsSelectedChanging?.Invoke(this, e);
				if (!e.Cancel)
				{
					this.Store.Set(() => this.IsSelected, value);
				}
			}
		}

		/// <summary>Vor dem An- oder Abwählen; Cancel verhindert es (z.B. nach einer Rückfrage)</summary>
		public event CancelEventHandler IsSelectedChanging;
	}

	/// <summary>
	/// Mehrfachauswahl aus festen Elementen; Selected (bindbar) sind die angewählten Elemente
	/// </summary>
	public class SelectableCollectionViewModel<T> : ViewViewModel, IEnumerable<SelectableViewModel<T>>
	{
		private readonly SelectableViewModel<T>[] items;

		public SelectableCollectionViewModel(ViewModel owner, IEnumerable<T> items)
			: base(owner)
		{
			this.items = items.Select(item => new SelectableViewModel<T>(this, item)).ToArray();
			foreach (var item in this.items)
			{
				item.PropertyChanged += (sender, e) =>
				{
					if (e.PropertyName == "IsSelected")
					{
						this.SelectedChanged.InvokeSafe(this);
					}
				};
			}
		}

		public event EventHandler SelectedChanged;

		[Remote(Fetch = true)]
		public IEnumerable<SelectableViewModel<T>> Items => this.items;

		public IEnumerable<T> Selected
		{
			get { return this.items.Where(item => item.IsSelected).Select(item => item.Item).ToArray(); }
			set
			{
				foreach (var item in this.items)
				{
					item.IsSelected = value != null && value.Contains(item.Item);
				}
			}
		}

		public IEnumerator<SelectableViewModel<T>> GetEnumerator() => ((IEnumerable<SelectableViewModel<T>>)this.items).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
	}
}
