/*
 * Re-admission page for a student who has left. It shows the student of the referenced
 * SchülerBewegung and lets the user choose a class partition of the current school year. The
 * constructor loads everything in one read-committed transaction. The apply command then edits the
 * loaded student, saves the context and moves on through the graph edges. Opening the page
 * requires the SchuelerAendern permission, checked by AclWorkflow.
 */
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>))]
    [AclWorkflow("SchuelerAendern")]
    [DisplayName("Wiederaufnahme")]
    public class RückkehrAnsichtViewModel : ViewModel
    {
        private readonly Schüler schüler;
        private readonly SchüleransichtViewModel schülerViewModel;

        /// <summary>
        /// Lists the partitions of the classes of the current school year, with a placeholder entry
        /// for no choice. Its value is bound to SelectedKlassePartition.
        /// </summary>
        private readonly GenericComboBoxModel<KlassePartition> comboBoxKlassen;

        private readonly ICommand commandClose;

        private readonly ICommand commandApply;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public RückkehrAnsichtViewModel(ViewModel owner, INavigationService navigationService, IDialogService dialogService, IGraphEdges graphEdges, BasisItemContext context, ItemReferenceArgs args) : base(owner)
        {
            using (var transaction = context.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                var schülerBewegung = transaction.GetItem<SchülerBewegung>(args.GetReference());
                // If the reference matches no record, the user is told and the page navigates
                // back, leaving the student, its view model and the combo box unset.
                if (schülerBewegung != null)
                {
                    this.schüler = schülerBewegung.Schüler;
                    this.schülerViewModel = new SchüleransichtViewModel(this, this.schüler, ViewModelMode.Ansicht);

                    var resultKlasse = transaction.Query<Klasse>();
                    resultKlasse = resultKlasse.Where(k => k.Schuljahr == context.Schule.LaufendesSchuljahr);

                    // Classes are ordered by Stufe, then Parallelkennung. The current school year
                    // is passed as the only year for which partitions are built.
                    this.comboBoxKlassen = new GenericComboBoxModel<KlassePartition>(this, KlassePartition.FromKlassen(resultKlasse.OrderByDescending(k => k.Schuljahr).ThenBy(k => k.Stufe).ThenBy(k => k.Parallelkennung), new int[] { context.Schule.LaufendesSchuljahr.Value }, context.Schule), "[Bitte auswählen]");
                    this.comboBoxKlassen.BindValue().ToSource(this, x => x.SelectedKlassePartition);
                }
                else
                {
                    dialogService.ShowMessageBox($"Schüler wurde nicht gefunden.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    navigationService.BrowseBack();
                }
            }

            this.commandClose = new RelayCommand(delegate (object p) { navigationService.BrowseBack(); } );
            this.commandApply = new RelayCommand(delegate (object p)
                {
                    // A null selection also covers the placeholder entry, so nothing is changed
                    // until a real partition is chosen.
                    if (this.comboBoxKlassen.SelectedValue == null)
                    {
                        dialogService.ShowMessageBox($"Bitte geben Sie eine Klasse zur Wiederaufnahme an.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        // Gets or creates the student's record for the current school year.
                        // Clearing Abgangsdatum and assigning the chosen partition to that record
                        // both happen before the single Save call.
                        var schülerBewegung = this.schüler.EnsureBewegung(context.Schule.LaufendesSchuljahr.Value);

                        this.schüler.Abgangsdatum = null;
                        this.comboBoxKlassen.SelectedValue.Assign(schülerBewegung);

                        context.Save();

                        // Advances only after Save has been called.
                        graphEdges.BrowseNextPage();
                    }
                }
            );
        }

        public SchüleransichtViewModel Schüler
        {
            get
            {
                return this.schülerViewModel;
            }
        }

        public GenericComboBoxModel<KlassePartition> ComboBoxKlassen
        {
            get
            {
                return this.comboBoxKlassen;
            }
        }

        public KlassePartition SelectedKlassePartition { get; set; }

        public ICommand CommandClose
        {
            get
            {
                return this.commandClose;
            }
        }

        public ICommand CommandApply
        {
            get
            {
                return this.commandApply;
            }
        }
    }
}
