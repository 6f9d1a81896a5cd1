/*
 * Combines a text box model with a popup of choices into a lookup field driven by key and focus
 * events on the text box. Such fields are kept in a collection keyed by model property name. The
 * text box's read-only flag decides whether the toggle button shows and whether the field can take
 * focus. Leaving the text box closes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using RenriNex.Bind;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
	public abstract class LookupBoxModel : ViewViewModel
	{
		public abstract TextBoxModel TextBox
		{
			get;
		}

		public LookupBoxModel(ViewModel owner)
			: base(owner)
		{
		}
	}
	public class LookupBoxModel<T> : LookupBoxModel
	{
        readonly TextBoxModel textBox;

        readonly LookupPopupModel<T> lookupPopup;

		readonly ViewPropertyStoreFront store;

		public LookupBoxModel(ViewModel owner)
			: base(owner)
		{
			this.store = new ViewPropertyStoreFront(StoreView);

			this.textBox = new TextBoxModel();
			this.lookupPopup = new LookupPopupModel<T>(this);

			textBox.Leave += textBox_Leave;
			textBox.KeyDown += textBox_KeyDown;

			// ToggleButtonVisibility and Focusable are both computed from textBox.IsReadOnly, so
			// each is tied through BindAction to that source to get its own change notice.
			this.BindAction(() => RaisePropertyChanged(() => this.ToggleButtonVisibility)).ToSource(textBox, x => x.IsReadOnly);
			this.BindAction(() => RaisePropertyChanged(() => this.Focusable)).ToSource(textBox, x => x.IsReadOnly);
		}

		public bool IsReadOnly
		{
			get
			{
				return textBox.IsReadOnly;
			}
			set
			{
				textBox.IsReadOnly = value;
			}
		}

		[Remote(Fetch = true)]
		public System.Windows.Visibility ToggleButtonVisibility
		{
			get
			{
				if (!textBox.IsReadOnly)
				{
					return System.Windows.Visibility.Visible;
				}
				else
				{
					return System.Windows.Visibility.Collapsed;
				}
			}
		}

		public bool Focusable
		{
			get
			{
				return !textBox.IsReadOnly;
			}
		}

		void textBox_KeyDown(object sender, TextBoxKeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Escape)
			{
				lookupPopup.IsOpen = false;
			}
			// Up and Down move the selection only while the popup is open, and each move is
			// followed by Commit(true). Return calls Commit(false) instead.
			if (e.Key == System.Windows.Input.Key.Down && lookupPopup.IsOpen)
			{
				lookupPopup.DirectSelector.MoveNext();
				lookupPopup.Commit(true);
			}
			if (e.Key == System.Windows.Input.Key.Up && lookupPopup.IsOpen)
			{
				lookupPopup.DirectSelector.MovePrevious();
				lookupPopup.Commit(true);
			}
			// Because && binds tighter than ||, this condition reads as F4, or Alt with system key
			// Down, or Alt with system key Up. Any of these flips the popup open or closed.
			if (e.Key == System.Windows.Input.Key.F4 || e.SystemKey == System.Windows.Input.Key.Down
					&& e.ModifierKeys == System.Windows.Input.ModifierKeys.Alt
					|| e.SystemKey == System.Windows.Input.Key.Up
					&& e.ModifierKeys == System.Windows.Input.ModifierKeys.Alt)
			{
				lookupPopup.IsOpen = !lookupPopup.IsOpen;
			}
			if (e.Key == System.Windows.Input.Key.Return)
			{
				lookupPopup.Commit(false);
			}
		}

		void textBox_Leave(object sender, EventArgs e)
		{
			lookupPopup.IsOpen = false;
		}


		[Remote(Fetch = true)]
		public LookupPopupModel<T> LookupPopup
		{
			get
			{
				return lookupPopup;
			}
		}

		[Remote(Fetch = true)]
		public override TextBoxModel TextBox
		{
			get
			{
				return textBox;
			}
		}

	}

	/// <summary>
	/// Maps each property name to its lookup box, and each box's text box back to that name, so an
	/// event on a text box can be traced to its property.
	/// </summary>
	public class LookupBoxModelCollection<S> : ViewModel, IEnumerable<LookupBoxModel<S>>
    {
        readonly Dictionary<string, LookupBoxModel<S>> dict = new Dictionary<string, LookupBoxModel<S>>();
		readonly Dictionary<TextBoxModel, string> dictBack = new Dictionary<TextBoxModel, string>();

		public LookupBoxModelCollection(ViewModel owner)
			: base(owner)
		{
		}

		public void Add(Expression<Func<S, string>> expression)
		{
			string propertyName = ExpressionHelper.GetPropertyName(expression);
			var lookupBoxViewModel = new LookupBoxModel<S>(this);
			// Dictionary.Add throws for a property name that was already added. Each new box has
			// this collection as its owner.
			dict.Add(propertyName, lookupBoxViewModel);
			dictBack.Add(lookupBoxViewModel.TextBox, propertyName);
		}

		public LookupBoxModel<S> this[string propertyName]
		{
			get
			{
				// An unknown name throws KeyNotFoundException, as does GetPropertyName for a text
				// box this collection did not create.
				return dict[propertyName];
			}
		}

		public LookupBoxModel<S> this[Expression<Func<S, string>> expression]
		{
			get
			{
				return this[ExpressionHelper.GetPropertyName(expression)];
			}
		}

		public string GetPropertyName(TextBoxModel textBox)
		{
			return dictBack[textBox];
		}

		public IEnumerator<LookupBoxModel<S>> GetEnumerator()
		{
			return dict.Values.Cast<LookupBoxModel<S>>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
