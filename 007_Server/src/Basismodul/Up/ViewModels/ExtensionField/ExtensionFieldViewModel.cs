/*
 * Wraps one custom field of an Extension for editing. The field's Value is bound to a text box
 * model. Two commands delete or rename the field through a confirmation dialog and a name dialog.
 * Both commands act through the owning Extension by the field's Name rather than on the field
 * object, so the matching Extension must be passed in.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;
using RenriNex.Entities;
using System.Windows.Input;
using System.Linq.Expressions;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    public class ExtensionFieldViewModel : PlatformViewModel
    {
        readonly ExtensionField field;
        readonly Extension extension;
        readonly StringTextBoxModel value;

        public ExtensionFieldViewModel(ViewModel owner, ExtensionField field, Extension extension) : base(owner, field)
        {
            this.field = field;
            this.extension = extension;

            // Built once and bound to field.Value, so edits in the text box go to the entity.
            value = new StringTextBoxModel(this);
            value.BindValue().ToSource(field, x => x.Value);
        }

        [Remote]
        public string DisplayName => @field.DisplayName;

        public StringTextBoxModel Value => value;


        public ICommand CommandDeleteEntityField =>
            Store.GetCommand(() => CommandDeleteEntityField, () =>
       {
           var bqd = new BestätigungDialogModel(this, $"Wollen Sie wirklich das Feld '{@field.DisplayName}' unwiderruflich löschen? Alle in diesem Feld eingebenen Daten in allen Schülern gehen verloren!");

           var result = Resolve<IDialogService>().ShowDialog(bqd);

           // ShowDialog yields a nullable bool; only an explicit true deletes, so cancel or close
           // (false or null) leaves the field and its data.
           if (result == true)
               extension.DeleteField(@field.Name);
       });

        public ICommand CommandRenameEntityField =>
            Store.GetCommand(() => CommandRenameEntityField, () =>
            {
                var dialog = new EntityFieldNameDialogModel(this);
                // Prefilled with the current display name looked up by Name; the new text is
                // applied under the same Name.
                dialog.EntityFieldName = extension.GetDisplayName(@field.Name);
                var result = Resolve<IDialogService>().ShowDialog(dialog);

                if (result == true)
                    extension.RenameField(@field.Name, dialog.EntityFieldName);
            });
    }
}
