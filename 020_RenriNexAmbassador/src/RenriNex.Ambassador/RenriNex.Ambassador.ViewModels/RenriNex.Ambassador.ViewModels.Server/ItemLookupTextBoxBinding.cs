/*
 * Mirrors string properties of an associated item into lookup box text boxes. Setting
 * AssociatedItem subscribes to each expression's property. On a change, the new value is copied
 * into the box keyed by that same expression, between the changing and changed callbacks. Suspend
 * and Resume keep a counter that drops updates while it is nonzero.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using RenriNex.ObjectAccess;

namespace RenriNex.ViewModels
{
	public class ItemLookupTextBoxBinding<S>
	{
		private readonly LookupBoxModelCollection<S> boxes;
		private readonly Expression<Func<S, string>>[] expressionTextBoxes;
		private readonly List<IDisposable> handlers = new List<IDisposable>();
		private readonly Action actionTextChanging;
		private readonly Action actionTextChanged;

		private S associatedItem;
		private int suspendUpdate;

		public ItemLookupTextBoxBinding(LookupBoxModelCollection<S> boxes, Expression<Func<S, string>>[] expressionTextBoxes, Action actionTextChanging, Action actionTextChanged)
		{
			this.boxes = boxes;
			this.expressionTextBoxes = expressionTextBoxes;
			this.actionTextChanging = actionTextChanging;
			this.actionTextChanged = actionTextChanged;
		}

		public S AssociatedItem
		{
			get { return associatedItem; }
			set
			{
				// Old subscriptions are disposed first, so a replaced item no longer writes into
				// the boxes.
				foreach (var handler in handlers)
				{
					handler.Dispose();
				}

				handlers.Clear();

				associatedItem = value;

				// Null, or default for a value type, leaves the binding without subscriptions.
				if (!object.Equals(associatedItem, default(S)))
				{
					foreach (var tempExpr in expressionTextBoxes)
					{
						// Each handler captures its own tempExpr, because a foreach variable is
						// fresh per iteration, but reads associatedItem from the field at event
						// time.
						handlers.Add(associatedItem.AddPropertyChangedEventHandler(tempExpr, (sender, e) =>
						{
							// Changes made while suspended are lost rather than replayed, and two
							// Suspend calls need two Resume calls.
							if (suspendUpdate != 0)
							{
								return;
							}

							actionTextChanging.Invoke();

							this.boxes[tempExpr].TextBox.Text = associatedItem.GetPropertyValue(tempExpr);

							actionTextChanged.Invoke();
						}));
					}
				}
			}
		}

		public void Suspend()
		{
			this.suspendUpdate++;
		}

		public void Resume()
		{
			this.suspendUpdate--;
		}
	}
}
