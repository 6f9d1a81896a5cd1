/*
 * Selection page that lists the SchülerBewegung records that can be re-admitted. The list is built
 * once in the constructor inside a read-committed transaction, and the page navigates back at once
 * when the list is empty.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix.Platform.Remoting;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Data;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Auswahl des wiederaufzunehmenden Schülers
    /// </summary>
    [DisplayName("Auswahl des wiederaufzunehmenden Schülers")]
    public class RückkehrAuswahlViewModel : ViewModel
    {
        private readonly ViewModelCollection schülerBewegungen;

        private readonly ICommand commandClose;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public RückkehrAuswahlViewModel(ViewModel owner, BasisItemContext context, IDialogService dialogService, INavigationService navigationService) : base(owner)
        {
            using (var transaction = context.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                // Merges two sources: former students, and records of the current school year that
                // are marked as departed. The first ToArray loads the former students so the
                // Klassenstufe test runs in memory. Union leaves out records already present, by
                // their default equality.
                this.schülerBewegungen = new ViewModelCollection(this,
                    transaction
                    .Query<SchülerBewegung>()
                    .WhereEhemalig(transaction)
                    .ToArray()
                    .Where(b => b.Klassenstufe.Typ == default(KlassenstufenTyp) || (context.Schule.LaufendesSchuljahr - b.Schuljahr) + b.Klassenstufe.Wert < 6)
                    .ToArray()
                    .Union((transaction.Query<SchülerBewegung>()).WhereAktuellesSchuljahr().WhereAbgegangen().ToArray()));
            }

            // The close command is still created after navigating back.
            if (this.schülerBewegungen.Count == 0)
            {
                dialogService.ShowMessageBox($"Es wurden keine wiederaufnehmbaren Schüler gefunden.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                navigationService.BrowseBack();
            }

            this.commandClose = new RelayCommand(delegate(object p) { navigationService.BrowseBack(); } );
        }

        public ViewModelCollection SchülerBewegungen
        {
            get
            {
                return this.schülerBewegungen;
            }
        }

        public ICommand CommandClose
        {
            get
            {
                return this.commandClose;
            }
        }
    }
}
