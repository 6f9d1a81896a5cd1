using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using RenriNex.ObjectAccess;


namespace RenriNex.ViewModels.Lookup
{
    /// <summary>
    /// Holds a lookup box based on the values of a (list) property of a model/entity. See the 
    /// constructor for an explanation of the parameters.
    /// </summary>
    /// <remarks>
    /// See the following class model wo get an impression how this class works in detail.
    /// 
    /// ┌───────────────┐
    /// │ Brand         │
    /// ├───────────────┤
    /// │ Name          │
    /// └───────────────┘             ┌────────────────────┐
    ///        ▲             base of  │ ListLookupState<T> │
    ///        ├──────────────────────┴────────────────────┤
    ///        │ T                                         │
    ///        └───────────────────────────────────────────┘
    ///        △                                ▲       ┌───────────────────┐ ▲ uses
    ///        │                                │       │ ListLookupModel<T>├─┴─────┐
    ///        │ TypicalName                    │       ├───────────────────┤       │
    /// ┌──────┴──────┐   TypicalNames ┌────────┴─────┐ │ Model             │       │
    /// │ Article     ├───────────────►│ List<Article>│ ├───────────────────┤ ┌─────┴──────┐
    /// ├─────────────┤                └────────────────┤ LookupBox.TextBox ├─┤ TextBox    │
    /// │ TypicalName │                └────────────────┤ LookupBox.Popup   ├─┤ LookupPopup│
    /// └─────────────┘                                └───────────────────┘ └────────────┘
    /// </remarks>
    public class ListLookupModel<T, S> : ViewModel
    {
        private readonly LookupBoxModel<S> box;
        private readonly ListLookupState<T, S> state;

        /// <summary>
        /// The name of the laterally bound property. This can be, for example, the text box in the 
        /// lookup field that is your item.
        /// </summary>
        private readonly string propertyNameBox;

        /// <summary>
        /// The item checked in the popup. If null, the value from the box/item was probably not 
        /// checked.
        /// </summary>
        private S selectedItem;


        public ListLookupModel(ViewModel owner, T editItem,
            Expression<Func<T, S>> expression,
            Expression<Func<S, string>> expressionTextBox)
            : this(owner, editItem, 
                  ExpressionHelper.GetPropertyName(expression), 
                  ExpressionHelper.GetPropertyName(expressionTextBox))
        {

        }
        /// <summary>
        /// Order matters: the state must exist before the box is built around this instance, and
        /// the selected item is read from the state before the first UpdateTextBox so the box
        /// starts with the associated item's text.
        /// </summary>
        public ListLookupModel(ViewModel owner, T editItem, string propertyName, string propertyNameBox):
            base(owner)
        {
            this.propertyNameBox = propertyNameBox;
            this.state = new ListLookupState<T, S>(editItem, propertyName);
            box = new LookupBoxModel<S>(this);
            // popup
            {
                var popup = box.LookupPopup;
                popup.Committed += lookupPopup_SelectedItemChanged;
                popup.Showing += popup_Showing;
            }
            // editor
            {
                var editor = box.TextBox;
                editor.Leave += View_Leave;
                editor.TextChanged += View_TextChangedByUser;
                editor.Enter += View_Entered;
            }
            this.selectedItem = state.AssociatedItem;
            UpdateTextBox();

        }

        public LookupBoxModel<S> LookupBox
        {
            get { return box; }
        }

        /// <summary>
        /// Evaluated lazily, so the filter reads the temp item's current text each time it is
        /// enumerated.
        /// </summary>
        private IEnumerable<S> FilteredCandidates
        {
            get
            {
                return state.Candidates.Where(IsInFilter);
            }
        }

        private void View_Validating(object sender, CancelEventArgs e)
        {
            e.Cancel = !IsValid();
        }

        /// <remarks>
        /// Because the binding of a text box assigns during each ASCII key its value we now need to
        /// adjust the item n the empty.
        /// 
        /// View_Leave is not invoked because the text box would lose the focus from which we cannot
        /// recover without readjusting the focus (which would not help).
        /// </remarks>
        private void View_TextChangedByUser(object sender, EventArgs e)
        {  
            // The selection is derived from the typed text before the box is rewritten, because
            // UpdateTextBox then shows the selected item's full text.
            UpdateTempEntitySelection();
            UpdateTextBox();
            // Opening with false uses the filtered list, so popup_Showing may cancel it.
            this.box.LookupPopup.Open(false);
        }

        private void View_Entered(object sender, EventArgs e)
        {
            // Entering the box always starts a fresh temp item that holds the typed text.
            state.CreateNewItem();
            UpdateTextBox();
        }

        private void View_Leave(object sender, EventArgs e)
        {
            state.SetExistingItem(selectedItem);
            UpdateTextBox();
        }

        private void popup_Showing(object sender, ShowingEventArgs e)
        {
            var popup = (LookupPopupModel<S>)sender;
            IEnumerable<S> candidates;
            if (e.ShowAll)
            {
                candidates = state.Candidates;
            }
            else
            {
                candidates = FilteredCandidates;
            }
            popup.Candidates = candidates;
            // Outside ShowAll the popup opens only for 1 to 20 filtered candidates; typing that
            // matches 25 candidates, or none, keeps it closed.
            e.Cancel = !e.ShowAll && (
                candidates.Count() == 0 || candidates.Count() > 20);
        }

        private void lookupPopup_SelectedItemChanged(object sender, EventArgs e)
        {
            // hold: associated item X->NULL
            this.selectedItem = this.box.LookupPopup.DirectSelector.SelectedItem;

            // A temp item is recreated after the commit only if one existed before, so picking
            // from the popup keeps the box in the same editing state.
            bool hadBlank = this.state.TempItem != null;
            state.SetExistingItem(this.selectedItem);
            if (hadBlank)
            {
                this.state.CreateNewItem();
            }
            UpdateTextBox();
        }

        private bool IsValid()
        {
            // Valid when an item is selected, or when nothing has been typed.
            return (this.selectedItem != null || (this.selectedItem == null && IsTempItemEmpty()));
        }

        private bool IsTempItemEmpty()
        {
            return this.state.TempItem == null || string.IsNullOrEmpty(
                PropertyHelper.GetPropertyValue<string>(this.state.TempItem, this.propertyNameBox));
        }
        

        /// <summary>
        /// True only when the user added characters rather than deleted them. For example, stored
        /// "Ab" and box text "Abc" give 3 &gt; 2. This must run before the temp item takes the new
        /// box text.
        /// </summary>
        private bool HaveFieldsMoreText()
        {
            return this.state.TempItem != null && this.box.TextBox.Text.Length > 
                this.state.TempItem.GetPropertyValue<string>(this.propertyNameBox).GetLengthSafe();
        }

        private void UpdateTextBox()
        {
            // update text box
            if (this.selectedItem != null)
            {
                UpdateTextBox(this.selectedItem);
            }
            else
            {
                UpdateTextBox(this.state.TempItem);
            }
            // update cursor
            if (this.box.TextBox.IsFocused)
            {
                string tmpText = (this.state.TempItem != null) ?
                    this.state.TempItem.GetPropertyValue<string>(this.propertyNameBox) : String.Empty;
                // when checking the text box the controller sets the cursor to its start
                // first deletion, because when old item is longer there will be from the end will 
                // be deleted. then correct them by adding
                if (this.box.TextBox.Text != tmpText)
                {
                    // Highlights the completed tail beyond the typed text. Typed "Ab" with
                    // selected "Abcde" gives Select(2, 3) over "cde", so the next keystroke
                    // replaces the suggestion.
                    this.box.TextBox.Select(tmpText.GetLengthSafe(), this.box.TextBox.Text.Length - tmpText.GetLengthSafe());
                }
            }

        }
        private void UpdateTextBox(S documentItem)
        {
            // The handler is detached while the text is set in code, so this assignment does not
            // re-enter View_TextChangedByUser.
            this.box.TextBox.TextChanged -= this.View_TextChangedByUser;
            if (documentItem != null)
            {
                this.box.TextBox.Text = 
                    PropertyHelper.GetPropertyValue<string>(documentItem, this.propertyNameBox);
            }
            else
            {
                this.box.TextBox.Text = String.Empty;
            }
            this.box.TextBox.TextChanged += this.View_TextChangedByUser;
        }

        private void UpdateTempEntitySelection()
        {
            // update item
            if (HaveFieldsMoreText())
            {
                // due to validation we should be sure that this yields a value
                this.selectedItem = this.state.Candidates.FirstOrDefault(StartsWith);
            }
            else
            {
                // After a deletion no item is selected, so autocompletion does not restore the
                // removed characters.
                this.selectedItem = default(S);
            }
            // update temporary property value
            PropertyHelper.SetPropertyValue<string>(
                obj: state.TempItem, 
                propertyName: this.propertyNameBox,
                value: box.TextBox.Text);
        }

        private bool StartsWith(S candidate)
        {
            // The temp item is excluded so the placeholder never completes to itself.
            if (object.Equals(this.state.TempItem, candidate))
            {
                return false;
            }
            return StringHelper.StartsWithSafe(
                PropertyHelper.GetPropertyValue<string>(candidate, this.propertyNameBox),
                this.box.TextBox.Text,
                true);
        }

        private bool IsInFilter(S candidate)
        {
            if (object.Equals(this.state.TempItem, candidate))
            {
                return false;
            }
            string textValue = this.state.TempItem.GetPropertyValue<string>(this.propertyNameBox);
            string value = candidate.GetPropertyValue<string>(this.propertyNameBox) ?? String.Empty;
            // One character matches by prefix and two or more by substring, both ignoring case.
            // "a" matches "Audi" but not "Mazda"; "zd" matches "Mazda".
            if (textValue.Length > 1)
            {
                if (!value.ToLower().Contains(textValue.ToLower()))
                {
                    return false;
                }
            }
            else if (!value.ToLower().StartsWith(textValue.ToLower()))
            {
                return false;
            }
            return true;
        }

    }


}
