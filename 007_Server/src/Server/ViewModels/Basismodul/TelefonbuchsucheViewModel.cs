/*
 * Shows the pupil's private phone number and starts a phone lookup when the entry loses focus.
 * Mother and father results are routed into the given lookups as new or existing items. A text box
 * and a label are both bound to Adresse.TelefonPrivat, and Telefon returns the label under Read
 * access and the text box otherwise. The pupil's LookupSuccessful event drives the Feedback, and
 * OnDisposing removes that subscription again.
 */
using System;
using System.Windows;
using RenriNex.Bind;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class TelefonbuchsucheViewModel : ViewViewModel
	{
		private readonly Schüler schüler;
		private readonly Adresse adresse;
		private readonly ErzbPersonLookupModel lookupMutter;
		private readonly ErzbPersonLookupModel lookupVater;
		private readonly Action<StringTextBoxModel> actionInit;
		private readonly Feedback lookupSuccessful = new Feedback();
		private readonly StringTextBoxModel textBox;
		private readonly LabelModel label;

		public TelefonbuchsucheViewModel(ViewModel owner, Schüler schüler, ErzbPersonLookupModel lookupMutter,
										 ErzbPersonLookupModel lookupVater, Action<StringTextBoxModel> actionInit)
			: base(owner)
		{
			this.schüler = schüler;
			this.lookupMutter = lookupMutter;
			this.lookupVater = lookupVater;
			this.actionInit = actionInit;
			this.adresse = schüler.Adresse;

			schüler.LookupSuccessful += schüler_LookupSuccessful;

			this.BindAction(() => RaisePropertyChanged(() => IsLookupInProgress)).ToSource(schüler, o => o.IsLookupInProgress);

			textBox = new StringTextBoxModel(this);
			textBox.BindValue()
				.ToSource(adresse, x => x.TelefonPrivat);

            // actionInit runs before the lookup handler is attached, so any LostFocus handler it
            // adds is subscribed first.
            actionInit(textBox);

			// The first two callbacks receive mother and father as new items and the last two as
			// existing ones; each goes to its matching lookup.
			textBox.LostFocus += (sender, e) =>
					schüler.LookupTelefon(
						mutter => lookupMutter.SetNewItem(mutter),
						vater => lookupVater.SetNewItem(vater),
						mutter => lookupMutter.SetExistingItem(mutter),
						vater => lookupVater.SetExistingItem(vater));

			label = new LabelModel(this);
			label.BindValue()
				.ToSource(adresse, x => x.TelefonPrivat);
		}

		protected override void OnDisposing()
		{
			// The pupil entity holds this handler, so without unsubscribing it would keep this
			// instance reachable and keep triggering its Feedback.
			schüler.LookupSuccessful -= schüler_LookupSuccessful;
		}

		#region IsLookupInProgress

		public Visibility IsLookupInProgress
		{
			get { return schüler.IsLookupInProgress ? Visibility.Visible : Visibility.Collapsed; }
		}

		#endregion

		#region Telefon

		public CommonControlModel Telefon
		{
			get { return Resolve<ViewModelProperties>().Access != ViewModelAccess.Read ? (CommonControlModel)textBox : label; }
		}

		#endregion

		#region LookupSuccessful

		public Feedback LookupSuccessful
		{
			get { return lookupSuccessful; }
		}

		private void schüler_LookupSuccessful(object sender, EventArgs e)
		{
			lookupSuccessful.Do();
		}

		#endregion
	}
}
