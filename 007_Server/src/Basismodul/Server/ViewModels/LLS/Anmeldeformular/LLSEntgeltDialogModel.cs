/*
 * Dialog that edits the school's LLSLeihentgelt through a currency text box bound to the Schule
 * passed in. It closes with a positive result only when a fee is present.
 */
using RenriNex.ViewModels;
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    public class LLSEntgeltDialogModel : DialogModel
    {
        readonly NullableCurrencyTextBoxModel entgelt;

        public LLSEntgeltDialogModel(ViewModel owner, Schule schule)
            : base(owner)
        {
            // The box is editable only when AclLlsStammdatenVerwalten is exactly true; null counts
            // as no permission.
            entgelt = new NullableCurrencyTextBoxModel(this)
            {
                IsEnabled = Resolve<UserSessionState>().User.AclLlsStammdatenVerwalten == true
            };

            entgelt.BindValue().ToSource(schule, x => x.LLSLeihentgelt);
        }

        public NullableCurrencyTextBoxModel Entgelt
        {
            get { return entgelt; }
        }

        /// <summary>
        /// Without a value, only a hint is shown and DialogResult stays unset, so the dialog
        /// remains open until a fee is entered or the dialog is cancelled.
        /// </summary>
        protected override void OnOk()
        {
            if (entgelt.Value != null)
            {
                DialogResult = true;
            }
            else 
            {
                var dialogService = Resolve<IDialogService>();
                dialogService.ShowMessageBox("Sie müssen ein Entgelt eingeben.",
                                             "Hinweis",
                                             MessageBoxButton.OK,
                                             MessageBoxImage.Information,
                                             MessageBoxResult.None,
                                             MessageBoxOptions.None);
            }
        }
    }
}
