/*
 * Link, always visible, that deletes a Person after a permission check and a yes/no confirmation.
 * The permission is checked only when an acl name was given; if it is denied, an information box
 * is shown and nothing is deleted. After a confirmed delete, the name is logged, Person.Delete
 * runs and the executed callback is called.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using log4net;
using System;
using System.Windows;
using RenriNex.Bind;


namespace RenriNex.ValreRix.Basismodul
{
    public class DeleteLinkModel : ModelLinkModel
    {
        private readonly static ILog log = LogManager.GetLogger(typeof(DeleteLinkModel));

        private readonly Person person;
        private readonly Action executed;
        /// <summary>
        /// Name of the permission to check. Null skips the check, so any user may delete.
        /// </summary>
        private readonly string acl;


        public DeleteLinkModel(ViewModel owner, Person person, Action executed, string acl = null) :
            base(owner, person)
        {
            this.person = person;
            this.executed = executed;
            this.acl = acl;
            ValueBindingHelper.ToSource(ValueBindingHelper.BindAction(this, () => RaisePropertyChanged(() => Label)), person, x => x.Vorname, x => x.Name);
        }

        public override string Label
        {
            get => $"{person.Vollname} löschen";
            set { }
        }

        public override Visibility Visibility
        {
            get => Visibility.Visible;
        }

        protected override void OnExecute()
        {
            // The check short-circuits: with acl null, UserSessionState is not resolved at all.
            if (acl == null || Resolve<UserSessionState>().User.GetAcl(acl))
            {
                // Only Yes deletes; No, or closing the box, ends without any change.
                if (Resolve<IDialogService>().ShowMessageBox(
                        $"Möchten Sie {person} wirklich löschen?",
                        "Frage",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question,
                        MessageBoxResult.None,
                        MessageBoxOptions.None) == MessageBoxResult.Yes)
                {
                    // The log uses Vollname, while the question text uses the person's ToString.
                    log.Info("Person gelöscht: " + person.Vollname);
                    person.Delete();
                    // Runs only after Delete has returned.
                    executed();
                }
            }
            else
            {
                Resolve<IDialogService>().ShowMessageBox(
                    $"Sie haben nicht die Berechtigung {person} zu löschen.",
                    "Hinweis",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information,
                    MessageBoxResult.None,
                    MessageBoxOptions.None);
            }
        }
    }
}
