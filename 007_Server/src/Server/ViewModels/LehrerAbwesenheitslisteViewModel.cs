/*
 * Shows one teacher's absences for a given period. Header fields are copied from the
 * LehrerBewegung, and each absence overlapping the period is wrapped in an AbwesenheitViewModel,
 * ordered by start date and numbered from 1. The add and delete commands update both the entity
 * collection and Abwesenheiten, keep the PropertyChanged subscriptions in step, renumber the rows
 * and re-raise the summed relevant days. A change of any row's TageRelevant is forwarded as a
 * change of that sum.
 */
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    public class LehrerAbwesenheitslisteViewModel : ViewViewModel
    {
        public LehrerAbwesenheitslisteViewModel(ViewModel owner, LehrerBewegung bewegung, Zeitraum zeitraum) : base(owner)
        {
            Schule = bewegung.Context.Schule.Schulname;
            Schulort = bewegung.Context.Schule.Adresse.Ort;
            Name = bewegung.Lehrer.Name;
            Vorname = bewegung.Lehrer.Vorname;
            Dienstbezeichnung = bewegung.Amtsbezeichnung;

            // Keeps absences whose own period overlaps the filter period, and passes that period
            // on so each row counts relevant days only within it.
            foreach (var a in bewegung.Abwesenheiten.Where(a => a.GetZeitraum().HasÜberschneidung(zeitraum)).OrderBy(a => a.VonDatum).Select(a => new AbwesenheitViewModel(this, a, zeitraum)))
            {
                Abwesenheiten.Add(a);
                a.PropertyChanged += A_PropertyChanged;
            }
            UpdateNumber();

            CommandDeleteAbwesenheit = new RelayCommand(p =>
            {
                // The command parameter must be a row of this list; the entity is deleted before
                // the row leaves the collection.
                var abwesenheit = (p as AbwesenheitViewModel);
                abwesenheit.Abwesenheit.Delete();
                Abwesenheiten.Remove(abwesenheit);
                // Detaching prevents the removed row from still raising sum notifications here.
                abwesenheit.PropertyChanged -= A_PropertyChanged;
                UpdateNumber();
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(AbwesenheitenSummeTageRelevant)));
            });
            CommandAddAbwesenheit = new RelayCommand(p =>
            {
                // The new absence is linked both ways, through MitarbeiterBewegung and through the
                // movement's Abwesenheiten collection.
                var abwesenheit = bewegung.Context.Create<Abwesenheit>();
                abwesenheit.MitarbeiterBewegung = bewegung;
                bewegung.Abwesenheiten.Add(abwesenheit);
                var vm = new AbwesenheitViewModel(this, abwesenheit, zeitraum);
                // Inserted at the top, so it becomes number 1 and UpdateNumber shifts the others
                // down by one.
                Abwesenheiten.Insert(0, vm);
                vm.PropertyChanged += A_PropertyChanged;
                UpdateNumber();
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(AbwesenheitenSummeTageRelevant)));
            });
        }

        private void A_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only TageRelevant affects the sum; changes to Tage or Number are ignored.
            if (e.PropertyName == nameof(AbwesenheitViewModel.TageRelevant))
            {
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(AbwesenheitenSummeTageRelevant)));
            }
        }

        [Remote(Fetch = true)]
        public string Schule { get; }

        [Remote(Fetch = true)]
        public string Schulort { get; }

        [Remote(Fetch = true)]
        public string Name { get; }

        [Remote(Fetch = true)]
        public string Vorname { get; }

        [Remote(Fetch = true)]
        public string Dienstbezeichnung { get; }

        [Remote(Fetch = true)]
        public ICommand CommandDeleteAbwesenheit { get; }

        [Remote(Fetch = true)]
        public ICommand CommandAddAbwesenheit { get; }

        [Remote(Fetch = true)]
        public ObservableCollection<AbwesenheitViewModel> Abwesenheiten { get; } = new ObservableCollection<AbwesenheitViewModel>();

        /// <summary>
        /// Summed anew on each read from the current rows.
        /// </summary>
        [Remote(Fetch = true)]
        public int AbwesenheitenSummeTageRelevant => Abwesenheiten.Sum(a => a.TageRelevant);

        [Remote(Fetch = true)]
        public User User => Resolve<UserSessionState>().User;

        /// <summary>
        /// Assigns 1-based positions in the current order, so three rows get 1, 2 and 3.
        /// </summary>
        private void UpdateNumber()
        {
            var nr = 0;
            foreach (var a in Abwesenheiten)
            {
                a.Number = ++nr;
            }
        }
    }
}
