/*
 * Models a list of choices that keeps at most one item selected, where the selection moves by
 * pointer or by next/previous/first navigation, and a click is reported as a commit. Each item
 * raises IsSelectedChanged when its flag flips. The list subscribes to every item at construction,
 * clears the other items and re-announces SelectedItem. A left-button release on an item selects
 * it and then surfaces as the list's Committed event.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
	public class DirectSelectorHeaderModel<T>
	{
	}

	public class DirectSelectorItemModel : ViewViewModel
	{
		public DirectSelectorItemModel() : base(null)
		{
		}
	}

	public class DirectSelectorItemModel<T> : DirectSelectorItemModel, IUIElementModel
	{
		readonly T value;
		readonly DirectSelectorItemContentModel<T> content;

		bool isSelected = false;

		public event EventHandler IsSelectedChanged;
		public event EventHandler DoBringIntoView;

		public DirectSelectorItemModel(T value)
		{
			this.value = value;
			this.content = new DirectSelectorItemContentModel<T>(value);
		}

		[Remote(Fetch = true)]
		public T Value
		{
			get
			{
				return value;
			}
		}

		[Remote(Fetch = true)]
		public DirectSelectorItemContentModel<T> Content
		{
			get
			{
				return content;
			}
		}

		[Remote(Fetch = true)]
		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				// Only a real change notifies. IsSelectedChanged fires before the IsSelected
				// change notice, so by the time that notice goes out the owning list has already
				// cleared every other item. DoBringIntoView follows only when the item became
				// selected.
				if (isSelected != value)
				{
					isSelected = value;
					if (IsSelectedChanged != null)
						IsSelectedChanged(this, EventArgs.Empty);
					RaisePropertyChanged(() => IsSelected);
					if (IsSelected && DoBringIntoView != null)
						DoBringIntoView(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Moving over or entering an item selects it, so the selection follows the pointer.
		/// </summary>
		public void PerformMouseMove()
		{
			IsSelected = true;
		}

		public void PerformMouseEnter()
		{
			IsSelected = true;
		}

		public event EventHandler MouseLeftButtonUp;

		public void PerformMouseLeftButtonUp()
		{
			IsSelected = true;
			if (MouseLeftButtonUp != null)
				MouseLeftButtonUp(this, EventArgs.Empty);
		}
	}

	public class DirectSelectorModel : ViewViewModel
	{
		public DirectSelectorModel() : base(null)
		{

		}
	}

	public class DirectSelectorModel<T> : DirectSelectorModel
	{
		public event EventHandler Committed;

		readonly DirectSelectorHeaderModel<T> header = new DirectSelectorHeaderModel<T>();

		readonly List<DirectSelectorItemModel<T>> selectorItems;

		public DirectSelectorModel(IEnumerable<T> items)
			: base()
		{
			// The items are copied once into a fixed list, and later changes to the source
			// enumerable are not picked up.
			this.selectorItems = items.Select(item => new DirectSelectorItemModel<T>(item)).ToList();

			foreach (DirectSelectorItemModel<T> selectorItem in selectorItems)
			{
				selectorItem.IsSelectedChanged += selectorItem_IsSelectedChanged;
				selectorItem.MouseLeftButtonUp += selectorItem_MouseLeftButtonUp;
			}
		}

		public DirectSelectorHeaderModel<T> Header
		{
			get
			{
				return header;
			}
		}

		[Remote(Fetch = true)]
		public DirectSelectorItemModel<T> SelectedSelectorItem
		{
			get
			{
				return selectorItems.FirstOrDefault(selectorItem => selectorItem.IsSelected);
			}
		}

		[Remote(Fetch = true)]
		public IEnumerable<DirectSelectorItemModel<T>> Items
		{
			get
			{
				return selectorItems;
			}
		}

		[Remote(Fetch = true)]
		public T SelectedItem
		{
			get
			{
				DirectSelectorItemModel<T> model = this.SelectedSelectorItem;
				// With nothing selected this returns default(T), which cannot be told apart from
				// an item whose value is itself default(T).
				if (model == null)
					return default(T);
				return model.Value;
			}
		}

		public void MoveNext()
		{
			if (selectorItems.Count == 0)
				return;

			// With no selection, moving forward starts at the first item, and at the last item it
			// stays put. For example, with three items and index 2 selected, nothing changes.
			if (SelectedSelectorItem == null)
			{
				selectorItems.First().IsSelected = true;
				return;
			}

			int index = selectorItems.IndexOf(SelectedSelectorItem);
			if (index < selectorItems.Count - 1)
				selectorItems[index + 1].IsSelected = true;
		}

		public void MovePrevious()
		{
			if (selectorItems.Count == 0)
				return;

			// With no selection, moving back starts at the last item, and at index 0 it stays put.
			if (SelectedSelectorItem == null)
			{
				selectorItems.Last().IsSelected = true;
				return;
			}

			int index = selectorItems.IndexOf(SelectedSelectorItem);
			if (index > 0)
				selectorItems[index - 1].IsSelected = true;
		}

		public void MoveFirst()
		{
			if (selectorItems.Count == 0)
				return;

			selectorItems[0].IsSelected = true;
		}

		void selectorItem_MouseLeftButtonUp(object sender, EventArgs e)
		{
			if (Committed != null)
				Committed(this, EventArgs.Empty);
		}

		void selectorItem_IsSelectedChanged(object sender, EventArgs e)
		{
			// Selecting the sender clears all the others. Each cleared item re-enters this handler
			// with IsSelected false, skips the loop and raises SelectedItem again.
			if (((DirectSelectorItemModel<T>)sender).IsSelected)
			{
				foreach (DirectSelectorItemModel<T> item in selectorItems)
				{
					if (item != sender)
						item.IsSelected = false;
				}
			}
			RaisePropertyChanged(() => SelectedItem);
		}
	}
}
