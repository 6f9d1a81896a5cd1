/*
 * Lists staff movements for a school overview and lets the user switch between three filters:
 * everyone, teachers only, and administrative staff only. Each filter command calls one Select
 * method. That method replaces SelectedMitarbeiters with a new collection over the same injected
 * movements and sets the three IsChecked flags so that exactly one is true, which lets the view
 * show the active filter. The constructor registers Ansicht as the mode and starts in the teacher
 * filter. Form and list-layout pickers, navigation commands for new teachers, new staff and
 * absences, and the current user are offered alongside.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;


namespace RenriNex.ValreRix.Basismodul
{
    public class MitarbeiterübersichtViewModel : ViewViewModel
    {
        private readonly BasisItemContext context;
        private readonly IEnumerable<MitarbeiterBewegung> mitarbeiterBewegungen;

        private readonly FormularAuswahlCoreViewModel formulare;
        private readonly ListenlayoutAuswahlCoreViewModel listen;

        /// <summary>
        /// RegisterInstance runs first so that view models created afterwards which resolve
        /// ViewModelMode get Ansicht. SelectLehrer then sets the starting filter, which is why the
        /// view opens on teachers rather than on all staff.
        /// </summary>
        public MitarbeiterübersichtViewModel(ViewModel owner, BasisItemContext context, IEnumerable<MitarbeiterBewegung> mitarbeiterBewegungen) : base(owner)
        {
            this.context = context;
            this.mitarbeiterBewegungen = mitarbeiterBewegungen;
            this.RegisterInstance(ViewModelMode.Ansicht);
            this.SelectLehrer();
            // Both pickers are keyed to LehrerBewegung regardless of which filter is active.
            this.formulare = new FormularAuswahlCoreViewModel(this, "LehrerBewegung", null);
            this.listen = new ListenlayoutAuswahlCoreViewModel(this, "LehrerBewegung", null);
            this.GoToAbwesenheitenansicht = new RelayCommand(p => NavigationContextHelper.BrowseTo<AbwesenheitenansichtViewModel>(this.Resolve<RenriNex.ValreRix.Platform.INavigationService>()));
        }

        /// <summary>
        /// Keeps every movement, sorted by surname and then first name, for example Meyer Anna,
        /// Meyer Bernd, Schulz Anna.
        /// </summary>
        private void SelectAlle()
        {
            this.SelectedMitarbeiters = new ViewModelCollection<MitarbeiterBewegung>(this, this.mitarbeiterBewegungen, enumerable => enumerable.OrderBy(bew => bew.Person.Name).ThenBy(bew => bew.Person.Vorname));
            this.IsCheckedAlle = true;
            this.IsCheckedLehrer = false;
            this.IsCheckedNichtLehrer = false;
        }

        private void SelectNichtLehrer()
        {
            // Keeps only VerwaltungsmitarbeiterBewegung entries, so a movement of neither this
            // type nor LehrerBewegung appears only under the Alle filter.
            this.SelectedMitarbeiters = new ViewModelCollection<MitarbeiterBewegung>(this, this.mitarbeiterBewegungen, enumerable => enumerable.Where(bew => bew is VerwaltungsmitarbeiterBewegung).OrderBy(bew => bew.Person.Name).ThenBy(bew => bew.Person.Vorname));
            this.IsCheckedAlle = false;
            this.IsCheckedLehrer = false;
            this.IsCheckedNichtLehrer = true;
        }

        private void SelectLehrer()
        {
            // Same ordering as SelectAlle, restricted to LehrerBewegung entries.
            this.SelectedMitarbeiters = new ViewModelCollection<MitarbeiterBewegung>(this, this.mitarbeiterBewegungen, enumerable => enumerable.Where(bew => bew is LehrerBewegung).OrderBy(bew => bew.Person.Name).ThenBy(bew => bew.Person.Vorname));
            this.IsCheckedAlle = false;
            this.IsCheckedLehrer = true;
            this.IsCheckedNichtLehrer = false;
        }

        public SchulansichtViewModel Schule
        {
            get
            {
                // The school view is given Ansicht explicitly instead of relying on the registered
                // mode.
                return this.Store.GetConst(() => this.Schule, () => new SchulansichtViewModel(this, context.Schule, ViewModelMode.Ansicht));
            }
        }

        /// <summary>
        /// The three filter commands only rebuild the collection and flags from the movements
        /// handed to the constructor; they do not query the context again.
        /// </summary>
        [Remote(Fetch = true)]
        public ICommand CommandAlle
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandAlle, () => this.SelectAlle());
            }
        }

        [Remote(Fetch = true)]
        public ICommand CommandNichtLehrer
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandNichtLehrer, () => this.SelectNichtLehrer());
            }
        }

        [Remote(Fetch = true)]
        public ICommand CommandLehrer
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandLehrer, () => this.SelectLehrer());
            }
        }

        /// <summary>
        /// Setting a flag directly does not change the list, because only the Select methods
        /// rebuild SelectedMitarbeiters; the flags merely mirror the last filter chosen.
        /// </summary>
        public bool IsCheckedAlle
        {
            get
            {
                return this.Store.Get(() => this.IsCheckedAlle);
            }
            set
            {
                this.Store.Set(() => this.IsCheckedAlle, value);
            }
        }

        public bool IsCheckedNichtLehrer
        {
            get
            {
                return this.Store.Get(() => this.IsCheckedNichtLehrer);
            }
            set
            {
                this.Store.Set(() => this.IsCheckedNichtLehrer, value);
            }
        }

        public bool IsCheckedLehrer
        {
            get
            {
                return this.Store.Get(() => this.IsCheckedLehrer);
            }
            set
            {
                this.Store.Set(() => this.IsCheckedLehrer, value);
            }
        }

        /// <summary>
        /// Typed as a plain IEnumerable and replaced as a whole on each filter switch; the private
        /// setter leaves the Select methods as the only writers.
        /// </summary>
        public IEnumerable SelectedMitarbeiters
        {
            get
            {
                return this.Store.Get(() => this.SelectedMitarbeiters);
            }
            private set
            {
                this.Store.Set(() => this.SelectedMitarbeiters, value);
            }
        }

        public FormularAuswahlCoreViewModel Formulare
        {
            get
            {
                return this.formulare;
            }
        }

        public ListenlayoutAuswahlCoreViewModel Listen
        {
            get
            {
                return this.listen;
            }
        }

        public ICommand GoToNeuerLehrer
        {
            get
            {
                return this.Store.GetCommand(() => this.GoToNeuerLehrer, () =>
                {
                    NavigationContextHelper.BrowseTo<NeuerLehrerWorkflow>(this.Resolve<RenriNex.ValreRix.Platform.INavigationService>());
                });
            }
        }

        public ICommand GoToNeuerMitarbeiter
        {
            get
            {
                return this.Store.GetCommand(() => this.GoToNeuerMitarbeiter, () =>
                {
                    NavigationContextHelper.BrowseTo<NeuerMitarbeiterWorkflow>(this.Resolve<RenriNex.ValreRix.Platform.INavigationService>());
                });
            }
        }

        /// <summary>
        /// Unlike the other navigation commands, this one is created once in the constructor as a
        /// RelayCommand and ignores its parameter.
        /// </summary>
        public ICommand GoToAbwesenheitenansicht
        {
            get;
            private set;
        }

        public User User
        {
            get
            {
                // Resolved from the session state on every read, so it reflects whichever user
                // that state holds at the time.
                return this.Resolve<UserSessionState>().User;
            }
        }
    }
}
