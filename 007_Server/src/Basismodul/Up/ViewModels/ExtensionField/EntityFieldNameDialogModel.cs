/*
 * A dialog for entering one field name, which sets a positive DialogResult only when the name is
 * not empty and otherwise shows an error box.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;
using System.Linq.Expressions;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    public class EntityFieldNameDialogModel : DialogModel
    {
        public EntityFieldNameDialogModel(ViewModel owner) : base(owner)
        {
        }

        [Remote]
        public string EntityFieldName
        {
            get { return Store.Get(() => EntityFieldName); }
            set { Store.Set(() => EntityFieldName, value); }
        }

        protected override void OnOk()
        {
            // Length is read directly, so the name must be set before OK; both callers shown
            // preset it before opening the dialog.
            if (EntityFieldName.Length > 0)
                this.DialogResult = true;
            else Resolve<IDialogService>().ShowMessageBox("Name darf nicht leer sein!", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
