/*
 * Saves a BasisItemContext with a cancellable Saving event and a Saved event, and decides whether
 * the user may leave the page. Save raises Saving, stops if a handler cancels, and otherwise saves
 * and raises Saved. CanNavigate either just reports whether there are unsaved changes, or asks the
 * user to save, discard or stay and acts on the answer.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.Entities;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class SaveBehavior : ISaveBehavior
    {
        public event EventHandler<CancelEventArgs> Saving;
        public event EventHandler Saved;

        private readonly ViewModel owner;
        private readonly BasisItemContext context;

        public SaveBehavior(ViewModel owner, BasisItemContext context)
        {
            this.owner = owner;
            this.context = context;
        }

        public void Save()
        {
            var e = new CancelEventArgs();
            // Handlers veto by setting e.Cancel. A cancelled save leaves the context untouched and
            // raises no Saved.
            OnSaving(e);

            if (!e.Cancel)
            {
                context.Save();
                OnSaved(EventArgs.Empty);
            }
        }

        // fragt den Benutzer ob gespeichert wenn nötig werden soll und fürht auch gleich um speichern aus
        public bool CanNavigate(bool checkOnly)
        {
            // Answers without side effects: true only when the context has no unsaved changes.
            if (checkOnly)
                return !context.IsDirty;

            if (context.IsDirty)
            {
                MessageBoxResult r = owner.Resolve<IDialogService>().ShowMessageBox(
                    "Möchten Sie die geänderten Daten speichern?",
                    "Frage", MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question, MessageBoxResult.None,
                    MessageBoxOptions.None);
                // Yes still lets Saving handlers veto; a veto keeps the user on the page.
                if (r == MessageBoxResult.Yes)
                {
                    var e = new CancelEventArgs();
                    OnSaving(e);
                    if (!e.Cancel)
                        context.Save();
                    else
                        return false;
                }
                // No discards the changes through Reset and allows navigation.
                if (r == MessageBoxResult.No)
                    context.Reset();
                if (r == MessageBoxResult.Cancel)
                    return false;
            }
            // Also reached when the context is not dirty, so no question is shown in that case.
            return true;
        }

        protected virtual void OnSaving(CancelEventArgs e)
        {
            SafeHelper.InvokeSafe(Saving, this, e);
        }

        protected virtual void OnSaved(EventArgs e)
        {
            SafeHelper.InvokeSafe(Saved, this);
        }
    }
}
