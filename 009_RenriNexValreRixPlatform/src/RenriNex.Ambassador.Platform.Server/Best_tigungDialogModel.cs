/*
 * Confirmation dialog that closes on Ok only when the text box holds "JA". Any other input shows
 * an error box and leaves the dialog open.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class BestätigungDialogModel : DialogModel
	{
		private readonly StringTextBoxModel textBox;
		private readonly string text;

		public BestätigungDialogModel(ViewModel owner, string text)
			: base(owner)
		{
			this.text = text;
			this.textBox = new StringTextBoxModel(this);
		}


		public string Text
		{
			get { return this.text; }
		}

		public StringTextBoxModel TextBox
		{
			get { return this.textBox; }
		}

		protected override void OnOk()
		{
			// Exact ordinal comparison: "ja", " JA" and null are all rejected.
			if (TextBox.Value != "JA")
			{
				Resolve<IDialogService>().ShowMessageBox("Sie müssen abbrechen oder mit 'JA' bestätigen!", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
				return;

			}

			DialogResult = true;
		}
	}
}
