/*
 * Extension that watches a string text box bound to a phone number. It remembers the value when
 * focus arrives. When focus leaves with a changed value and a non-blank original, it looks up
 * persons at other addresses who hold the old number and offers a dialog to update them. Controls
 * that are not a StringTextBoxModel are ignored.
 */
using System;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public static class TelefonTextBoxWatcher
	{
		#region methods

		public static void WatchTelefon(this CommonControlModel control, ViewModel owner, Adresse adresse)
		{
			var textBox = control as StringTextBoxModel;
			if (textBox != null)
			{
				// Shared by both handlers: set on focus and compared on blur.
				string telefon = null;

				var context = adresse.Context;

				textBox.GotFocus += (sender, e) =>
				{
					telefon = textBox.Value;
				};

				textBox.LostFocus += (sender, e) =>
				{
					// A blank original, such as a number typed into an empty field, never starts
					// the lookup.
					if (string.IsNullOrWhiteSpace(telefon) == false && telefon != textBox.Value)
					{
						using (var transaction = context.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
						{
							// Persons of the edited address are excluded, so only other addresses'
							// matches reach the dialog.
							var personTelefonen = transaction.FindMatchingPersonTelefon(telefon).Where(personTelefon => personTelefon.Person.Adresse != adresse).ToArray();
							if (personTelefonen.Count() > 0)
							{
								var dialog = new TelefonDialogViewModel(owner, personTelefonen, textBox.Value);
								var result = owner.Resolve<IDialogService>().ShowDialog(dialog);
								if (result == true)
								{
									// The other records change only when the dialog returns true;
									// false or null leaves them untouched.
									dialog.CommitChanges();
								}
							}
						}
					}
				};
			}
		}
		#endregion
	}
}
