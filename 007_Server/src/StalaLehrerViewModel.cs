/*
 * Editing view model for one teacher's statistics entry. Five weekday checkboxes are bound to the
 * previous movement's attendance flags. An editable list holds the absences of the statistics
 * movement. The checkboxes are bound only once a previous movement exists, either at construction
 * or after the create command makes one. The add and delete commands change both the entity and
 * the displayed list.
 */
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    public class StalaLehrerViewModel : ViewViewModel
    {
        public StalaLehrerViewModel(ViewModel owner, Lehrer lehrer) : base(owner)
        {
            Lehrer = lehrer;

            // The checkbox models are created even without a previous movement, so the view can
            // bind to them before UpdateBinding runs.
            AnwesendMo = new NullableBoolCheckBoxModel(this);
            AnwesendDi = new NullableBoolCheckBoxModel(this);
            AnwesendMi = new NullableBoolCheckBoxModel(this);
            AnwesendDo = new NullableBoolCheckBoxModel(this);
            AnwesendFr = new NullableBoolCheckBoxModel(this);

            // Binding is skipped without a previous movement, because UpdateBinding reads
            // Lehrer.PreviousBewegung as its source.
            if (Lehrer.PreviousBewegung != null)
            {
                UpdateBinding();
            }

            // Commands
            CommandCreatePreviousBewegung = new RelayCommand(p =>
            {
                lehrer.CreatePreviousBewegung();

                // Rebinding must follow creation so the checkboxes point at the new record.
                // HasPreviousBewegung is a computed property, so its change is raised by hand.
                this.UpdateBinding();

                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(HasPreviousBewegung)));
            });

            // The statistics movement is cast to MitarbeiterBewegung to reach its absences. Only
            // absences passing IsImZeitraum for the active period's absence range are kept, sorted
            // by VonDatum descending. The collection is filled once, so later changes show up here
            // only through the commands below.
            Abwesenheiten =
                new ObservableCollection<AbwesenheitViewModel>(
                    ((MitarbeiterBewegung)Lehrer.StalaBewegung).Abwesenheiten.Where(a => a.IsImZeitraum(lehrer.AktiverStatistikzeitraum.ZeitraumAbwesenheiten)).OrderByDescending(a => a.VonDatum).Select(a => new AbwesenheitViewModel(this, a)).ToList());

            CommandDeleteAbwesenheit = new RelayCommand(p =>
            {
                // The command parameter is expected to be an item of this list. The entity is
                // deleted first, then its view model is removed from the list.
                var vm = p as AbwesenheitViewModel;
                vm.Abwesenheit.Delete();
                this.Abwesenheiten.Remove(vm);
            });

            CommandAddAbwesenheit = new RelayCommand(p =>
            {
                // The new absence is created in the teacher's context. It is linked both ways,
                // with the back-reference set and the absence added to the movement's collection.
                Abwesenheit abwesenheit = lehrer.Context.Create<Abwesenheit>();
                abwesenheit.MitarbeiterBewegung = (MitarbeiterBewegung)lehrer.StalaBewegung;
                ((MitarbeiterBewegung)lehrer.StalaBewegung).Abwesenheiten.Add(abwesenheit);

                // It is inserted at the top to match the newest-first order, without applying the
                // period filter used at construction.
                this.Abwesenheiten.Insert(0, new AbwesenheitViewModel(this, abwesenheit));
            });
        }

        private void UpdateBinding()
        {
            // Each checkbox binds to the flag of the same name on whatever record
            // Lehrer.PreviousBewegung holds at call time. nameof yields only the member name, e.g.
            // "AnwesendMo".
            AnwesendMo.BindValue().ToSource(Lehrer.PreviousBewegung, nameof(Lehrer.PreviousBewegung.AnwesendMo));
            AnwesendDi.BindValue().ToSource(Lehrer.PreviousBewegung, nameof(Lehrer.PreviousBewegung.AnwesendDi));
            AnwesendMi.BindValue().ToSource(Lehrer.PreviousBewegung, nameof(Lehrer.PreviousBewegung.AnwesendMi));
            AnwesendDo.BindValue().ToSource(Lehrer.PreviousBewegung, nameof(Lehrer.PreviousBewegung.AnwesendDo));
            AnwesendFr.BindValue().ToSource(Lehrer.PreviousBewegung, nameof(Lehrer.PreviousBewegung.AnwesendFr));
        }

        public Lehrer Lehrer { get; }

        public string Name => Lehrer.Name;

        public string Vorname => Lehrer.Vorname;

        /// <summary>
        /// A null Geschlecht is shown as an empty string.
        /// </summary>
        public string Geschlecht => Lehrer.Geschlecht?.ToString() ?? "";

        public bool HasPreviousBewegung => Lehrer.HasPreviousBewegung;

        public NullableBoolCheckBoxModel AnwesendMo { get; }
        public NullableBoolCheckBoxModel AnwesendDi { get; }
        public NullableBoolCheckBoxModel AnwesendMi { get; }
        public NullableBoolCheckBoxModel AnwesendDo { get; }
        public NullableBoolCheckBoxModel AnwesendFr { get; }

        public ICommand CommandCreatePreviousBewegung { get; }
        public ObservableCollection<AbwesenheitViewModel> Abwesenheiten { get; }
        public ICommand CommandDeleteAbwesenheit { get; }
        public ICommand CommandAddAbwesenheit { get; }

    }
}
