/*
 * Autocompleting text input for a string Model, built on a lookup box whose candidates come from
 * GetCandidates. When typing lengthens the text, the first case-insensitive prefix match is filled
 * in and the added tail is selected. Committing a popup selection copies it into the text. Both
 * paths write Model while suppressModelChanged is raised, so UpdateText, which pushes Model back
 * into the text box, skips those writes. Under Read access the label is exposed instead of the
 * box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.ObjectAccess;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
    public abstract class StringLookupModel : ViewModel
	{
		private readonly LabelModel label;
		private readonly LookupBoxModel<string> box;
		private string oldText;
		private int suppressModelChanged;

		protected abstract string Model { get; set; }

		protected abstract IEnumerable<string> GetCandidates();

		public StringLookupModel(ViewModel owner, string initialModel)
			: base(owner, null, false)
		{
			this.label = new LabelModel(this) { Value = initialModel };

			this.box = new LookupBoxModel<string>(this);
			this.box.TextBox.Text = initialModel;
			this.oldText = this.box.TextBox.Text;

			this.box.LookupPopup.Committed += (sender, e) =>
			{
				if (this.box.LookupPopup.DirectSelector.SelectedItem != null)
				{
					// Detaching TextChanged keeps this programmatic write from reopening the popup
					// and autocompleting again.
					this.box.TextBox.TextChanged -= this.TextBox_TextChanged;
					this.box.TextBox.Text = this.box.LookupPopup.DirectSelector.SelectedItem;
					this.box.TextBox.TextChanged += this.TextBox_TextChanged;

					this.suppressModelChanged++;
					this.Model = this.box.TextBox.Text;
					this.suppressModelChanged--;
				}

				this.box.TextBox.Select(0, this.box.TextBox.Text.Length);
			};

			this.box.TextBox.TextChanged += this.TextBox_TextChanged;
			this.box.TextBox.Leave += this.TextBox_Leave;
			this.box.TextBox.KeyDown += this.TextBox_KeyDown;

			this.box.LookupPopup.Showing += LookupPopup_Showing;
		}

		[Remote(Fetch = true)]
		public object Box
		{
			get
			{
				var viewModelProps = Resolve<ViewModelProperties>();

				if (viewModelProps.Access != ViewModelAccess.Read)
				{
					return this.box;
				}
				else
				{
					return this.label;
				}
			}
		}

		public void UpdateText()
		{
			if (this.suppressModelChanged == 0)
			{
				this.box.TextBox.TextChanged -= this.TextBox_TextChanged;
				this.box.TextBox.Text = Model;
				this.box.TextBox.TextChanged += this.TextBox_TextChanged;
			}
		}

		private void LookupPopup_Showing(object sender, ShowingEventArgs e)
		{
			// Each popup list is capped at 100 entries.
			var topX = 100;

			if (e.ShowAll)
			{
				this.box.LookupPopup.Candidates = this.GetCandidates().Take(topX);
				return;
			}

			var allCandidates = this.GetCandidates().ToList();

			var candidates = allCandidates
				.Where(c => (this.box.TextBox.Text != null) && c.ToLower().StartsWith(this.box.TextBox.Text.ToLower()))
				.Distinct();

			// When nothing matches the prefix, the full unfiltered list is shown instead of an
			// empty popup.
			if (candidates.Count() > 0)
			{
				this.box.LookupPopup.Candidates = candidates.Take(topX);
			}
			else
			{
				this.box.LookupPopup.Candidates = allCandidates.Take(topX);
			}
		}

		private void TextBox_KeyDown(object sender, TextBoxKeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Back)
			{
				// A backspace over a selection longer than one character that does not start at 0
				// moves the selection start back by one, with a length of the whole text plus one.
				if ((this.box.TextBox.Selection.Length > 1) && (this.box.TextBox.Selection.Start > 0))
				{
					this.box.TextBox.Select(this.box.TextBox.Selection.Start - 1, this.box.TextBox.Text.Length + 1);
				}
			}
		}

		private void TextBox_Leave(object sender, EventArgs e)
		{
			this.box.LookupPopup.IsOpen = false;
		}

		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			this.box.LookupPopup.Open(false);

			// Autocomplete runs only when the text grew. With oldText "Ber" and typed "Berl", a
			// candidate "Berlin" replaces the text and Select(4, 2) highlights "in". Deleting
			// characters only updates oldText.
			if ((this.oldText == null) || (this.box.TextBox.Text.Length > this.oldText.Length))
			{
				// oldText keeps the typed text, not the completed text, so the next typed
				// character again counts as growth.
				this.oldText = this.box.TextBox.Text;

				var firstCandidate = this.GetCandidates()
					.Where(c => (this.box.TextBox.Text != null) && c.ToLower().StartsWith(this.box.TextBox.Text.ToLower()))
					.Distinct()
					.FirstOrDefault();

				if (!string.IsNullOrWhiteSpace(firstCandidate))
				{
					var oldLength = this.box.TextBox.Text.Length;

					this.box.TextBox.TextChanged -= this.TextBox_TextChanged;
					this.box.TextBox.Text = firstCandidate;
					this.box.TextBox.TextChanged += this.TextBox_TextChanged;
					this.box.TextBox.Select(oldLength, firstCandidate.Length - oldLength);
				}
			}
			else
			{
				this.oldText = this.box.TextBox.Text;
			}

			this.suppressModelChanged++;
			this.Model = this.box.TextBox.Text;
			this.suppressModelChanged--;
		}
	}
}
