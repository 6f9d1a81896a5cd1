/*
 * Lets a user choose the S-typed value of one property of editItem, the property picked by
 * expression, through several text boxes. Each box shows one string property of S and has its own
 * lookup popup. Typing either edits a new item held by ItemLookupState or creates one from all box
 * texts, then opens that box's popup, filtered by prefix. Picking a popup entry, or leaving a box
 * whose texts fully match a single candidate, switches to that existing item. Box texts are
 * rewritten from the state whenever the associated item changes, and changes of the edited
 * property on editItem are passed to ItemLookupTextBoxBinding.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using RenriNex.Remoting.Server;
using RenriNex.ObjectAccess;
using System.Linq;
using RenriNex.Bind;
using System.Collections.Generic;

namespace RenriNex.ViewModels
{
    public class ItemLookupModel<T, S> : ViewViewModel
    {
        /// <summary>
        /// The two callbacks given to the binding detach and reattach textBox_TextChanged on every
        /// box. UpdateLookupBoxes uses the same pairing around its own writes.
        /// </summary>
        public ItemLookupModel(ViewModel owner, T editItem, Expression<Func<T, S>> expression, params Expression<Func<S, string>>[] expressionTextBoxes)
            : base(owner)
        {
            this.boxes = new LookupBoxModelCollection<S>(this);
            this.state = new ItemLookupState<T, S>(editItem, expression);
            this.binding = new ItemLookupTextBoxBinding<S>(
                this.boxes,
                expressionTextBoxes,
                () =>
                {
                    foreach (Expression<Func<S, string>> expressionTextBox in expressionTextBoxes)
                    {
                        this.boxes[expressionTextBox].TextBox.TextChanged -= this.textBox_TextChanged;
                    }
                },
                () =>
                {
                    foreach (Expression<Func<S, string>> expressionTextBox in expressionTextBoxes)
                    {
                        this.boxes[expressionTextBox].TextBox.TextChanged += this.textBox_TextChanged;
                    }
                });

            foreach (Expression<Func<S, string>> expressionTextBox in expressionTextBoxes)
            {
                this.boxes.Add(expressionTextBox);
                LookupPopupModel<S> lookupPopup = this.boxes[expressionTextBox].LookupPopup;
                lookupPopup.Committed += this.lookupPopup_EntitySelected;
                lookupPopup.Showing += this.lookupPopup_Showing;

                TextBoxModel textBox = this.boxes[expressionTextBox].TextBox;
                textBox.Leave += this.View_Leave;
                textBox.TextChanged += this.textBox_TextChanged;
            }

            // The first sync is done by hand because the state event handlers below are attached
            // only after this point.
            this.UpdateLookupBoxes();
            this.UpdateIsNewItemCreated();

            this.state.AssociatedItemChanged += (sender, e) =>
            {
                this.UpdateLookupBoxes();
            };
            this.state.IsNewItemCreatedChanged += (sender, e) =>
            {
                this.UpdateIsNewItemCreated();
            };

            // The handler is kept so OnDisposing can detach it. Each change of the property chosen
            // by expression hands its new value to the binding.
            this.handler = editItem.AddPropertyChangedEventHandler(expression, (sender, e) =>
            {
                this.binding.AssociatedItem = editItem.GetPropertyValue(expression);
            });
        }

        /// <summary>
        /// Order matters: the editItem handler goes first, so no later property change can set an
        /// item on the binding after it was cleared to default. The state is disposed last.
        /// </summary>
        protected override void OnDisposing()
        {
            this.handler.Dispose();
            this.binding.AssociatedItem = default(S);
            this.state.Dispose();
        }

        public event EventHandler IsNewItemCreatedChanged;

        public bool IsZugewiesen => this.state.IsZugewiesen;

        /// <summary>
        /// Exposed as Visibility rather than bool: Visible while the state holds a newly created
        /// item, Collapsed otherwise. IsNewItemCreatedChanged is raised after each set.
        /// </summary>
        public Visibility IsNewItemCreated
        {
            get { return this.Store.Get(() => this.IsNewItemCreated); }
            private set
            {
                this.Store.Set(() => this.IsNewItemCreated, value);
                this.IsNewItemCreatedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public LookupBoxModelCollection<S> LookupBoxes => this.boxes;

        public void SetNewItem(S item)
        {
            this.state.SetNewItem(item);
            this.UpdateLookupBoxes();
        }

        public void SetExistingItem(S item)
        {
            this.state.SetExistingItem(item);
            this.UpdateLookupBoxes();
        }

        /// <summary>
        /// Only exchanges the two states through ItemLookupState.Swap. Unlike SetNewItem and
        /// SetExistingItem, it calls no box refresh here.
        /// </summary>
        public void Swap(ItemLookupModel<T, S> other)
        {
            this.state.Swap(other.state);
        }

        public void NotifySave()
        {
            this.state.NotifySave();
            this.UpdateLookupBoxes();
        }

        /// <summary>
        /// Whitespace-only text counts as empty, so a box holding only spaces still leads to
        /// clearing the item.
        /// </summary>
        private bool AreAllLookupBoxesEmpty => this.boxes.All(lookupBox => string.IsNullOrWhiteSpace(lookupBox.TextBox.Text));

        /// <summary>
        /// Lazy: each enumeration re-reads the current box texts and reruns the filter.
        /// </summary>
        private IEnumerable<S> FilteredCandidates => this.state.Candidates.Where(this.IsInFilter);

        /// <summary>
        /// A candidate passes only when it is not the state's TempItem and, for every box, its
        /// string property starts with that box's text as judged by StartsWithSafe.
        /// </summary>
        private bool IsInFilter(S candidate)
        {
            if (object.Equals(this.state.TempItem, candidate))
            {
                return false;
            }

            foreach (LookupBoxModel<S> lookupBox in this.boxes)
            {
                string propertyName = this.boxes.GetPropertyName(lookupBox.TextBox);
                if (!candidate.GetPropertyValue<string>(propertyName).StartsWithSafe(lookupBox.TextBox.Text, true))
                {
                    return false;
                }
            }

            return true;
        }

        private void UpdateIsNewItemCreated()
        {
            this.IsNewItemCreated = this.state.IsNewItemCreated ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// TextChanged is detached during each write so a refresh is not taken as typing, which
        /// would create a new item. After the write the caret goes behind the text with nothing
        /// selected; text "Berlin" gives start 6, length 0. The box is locked while IsZugewiesen is
        /// set.
        /// </summary>
        private void UpdateLookupBoxes()
        {
            foreach (LookupBoxModel<S> lookupBox in this.boxes)
            {
                lookupBox.TextBox.TextChanged -= this.textBox_TextChanged;
                if (this.state.AssociatedItem != null)
                {
                    string propertyName = this.boxes.GetPropertyName(lookupBox.TextBox);
                    lookupBox.TextBox.Text = this.state.AssociatedItem.GetPropertyValue<string>(propertyName);
                }
                else
                {
                    lookupBox.TextBox.Text = string.Empty;
                }


                lookupBox.TextBox.TextChanged += this.textBox_TextChanged;
                if (lookupBox.TextBox.Text != null)
                {
                    lookupBox.TextBox.Selection = new TextSelection(lookupBox.TextBox.Text.Length, 0);
                }

                // Is Read Only
                lookupBox.IsReadOnly = this.state.IsZugewiesen;

            }
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            TextBoxModel textBox = (TextBoxModel)sender;
            string propertyName = this.boxes.GetPropertyName(textBox);

            // Check Sonderfall der, dass alle TextBoxen leer sind
            if (this.AreAllLookupBoxesEmpty)
            {
                // Blank boxes create no new item and open no popup; the state only drops its item.
                this.state.ClearItem();
                return;
            }

            // An item created earlier is updated only in the property of the edited box, with the
            // binding suspended during the write.
            if (this.state.IsNewItemCreated)
            {
                this.binding.Suspend();
                this.state.AssociatedItem.SetPropertyValue<string>(propertyName, textBox.Text);
                this.binding.Resume();
            }
            else
            {
                // This is the first edit after an existing or empty item. A fresh item is created
                // and gets the text of every box, not only the edited one.
                this.state.CreateNewItem();

                foreach (LookupBoxModel<S> lookupBox in this.boxes)
                {
                    string lookupPropertyName = this.boxes.GetPropertyName(lookupBox.TextBox);

                    this.binding.Suspend();
                    
                    this.state.AssociatedItem.SetPropertyValue<string>(lookupPropertyName, lookupBox.TextBox.Text);

                    this.binding.Resume();
                }
            }

            // Opening without showAll raises Showing, which filters by the box texts and cancels
            // the popup when nothing matches.
            this.boxes[propertyName].LookupPopup.Open();
        }

        private void lookupPopup_Showing(object sender, ShowingEventArgs e)
        {
            LookupPopupModel<S> lookupPopup = (LookupPopupModel<S>)sender;

            IEnumerable<S> candidates;

            if (e.ShowAll)
            {
                candidates = this.state.Candidates;
            }
            else
            {
                candidates = this.FilteredCandidates;
            }

            lookupPopup.Candidates = candidates;
            // Only a filtered open can be cancelled. Showing all keeps the popup open even with no
            // candidates.
            e.Cancel = (!e.ShowAll) && (candidates.Count() == 0);
        }

        private void lookupPopup_EntitySelected(object sender, EventArgs e)
        {
            LookupPopupModel<S> lookupPopup = (LookupPopupModel<S>)sender;
            // Commit raises Committed only when SelectedItem is non-null, so a real candidate
            // arrives here.
            this.SetExistingItem(lookupPopup.DirectSelector.SelectedItem);
        }

        private void View_Leave(object sender, EventArgs e)
        {
            // Finde den mit allen TextBoxen identischen Datensatz
            IEnumerable<S> filteredCandidates = this.FilteredCandidates;
            // Switches only when a new item is being typed, exactly one candidate passes the
            // prefix filter, the state has more than two candidates, and that candidate equals
            // every box text via Matches. Example: boxes "mei" and "anna" against the sole match
            // "Meier"/"Anna" stay new, while "meier"/"anna" selects it.
            if (this.state.IsNewItemCreated && (filteredCandidates.Count() == 1) && (this.state.Candidates.Count() > 2))
            {
                S entity = filteredCandidates.First();
                if (this.Matches(entity))
                {
                    this.SetExistingItem(entity);
                }
            }
        }

        /// <summary>
        /// Compares whole values after ToLowerSafe on both sides, unlike the prefix test in
        /// IsInFilter.
        /// </summary>
        private bool Matches(S candidate)
        {
            foreach (LookupBoxModel<S> lookupBox in this.boxes)
            {
                string propertyName = this.boxes.GetPropertyName(lookupBox.TextBox);
                if (candidate.GetPropertyValue<string>(propertyName).ToLowerSafe() != lookupBox.TextBox.Text.ToLowerSafe())
                {
                    return false;
                }
            }

            return true;
        }

        private readonly LookupBoxModelCollection<S> boxes;
        private readonly ItemLookupState<T, S> state;
        private readonly ItemLookupTextBoxBinding<S> binding;
        private readonly IDisposable handler;
    }
}
