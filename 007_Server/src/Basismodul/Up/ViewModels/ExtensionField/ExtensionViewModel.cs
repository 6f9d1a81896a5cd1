/*
 * Lists the custom fields of one Extension and lets the user add new ones, up to 20. The
 * constructor binds an action to extension.Fields, so each change there raises PropertyChanged for
 * Fields. The Fields getter then builds a new ExtensionFieldViewModel for every field on each
 * read.
 */
using System;
using System.Collections.Generic;
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.Entities;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public class ExtensionViewModel : PlatformViewModel
    {
        readonly Extension extension;

        public ExtensionViewModel(ViewModel owner, Extension extension) : base(owner, extension)
        {
            this.extension = extension;

            this.BindAction(() =>
            {
                RaisePropertyChanged(() => Fields);
            }).ToSource(extension, x => x.Fields);
        }

        public ICommand CommandAddEntityField => Store.GetCommand(() => CommandAddEntityField, () =>
            {
                // With 19 fields the dialog opens and a 20th can be added; at 20 only an
                // information message appears.
                if (extension.Fields.Count() < 20)
                {
                    var dialog = new EntityFieldNameDialogModel(this);
                    dialog.EntityFieldName = "Neues Merkmal";
                    var result = Resolve<IDialogService>().ShowDialog(dialog);

                    if (result == true)
                        extension.AddField(dialog.EntityFieldName);
                }
                else Resolve<IDialogService>().ShowMessageBox("Es können höchstens 20 erweitere Merkmale angelegt werden", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
            });

        /// <summary>
        /// Each read creates fresh wrappers, so per-field view state is not kept across a refresh.
        /// </summary>
        public IEnumerable<ExtensionFieldViewModel> Fields =>
            extension.Fields.Select(@field => new ExtensionFieldViewModel(this, @field, extension)).ToList();
    }
}
