/*
 * Finds former pupils and teachers whose leaving year lies far enough back and deletes them on
 * demand after a confirmation dialog. UpdateCounts queries the departure movements, keeps the
 * matching ones in two fields and publishes counts per school year. It runs at construction,
 * whenever DeleteNowLoeschjahr changes and after a deletion. The delete command reuses the lists
 * from the last UpdateCounts, deletes each person, saves the context and then refreshes the
 * counts. DSLoeschjahr only passes through to the school entity.
 */
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using System.Windows;
using log4net;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(SaveWorkflow<>), typeof(SaveFooterWorkflow<>))]
    [AclWorkflow(Aendern = "SchuleAendern")]
    public class DatenschutzViewModel : ViewViewModel
    {
        private const int DeleteNowLoeschjahrDefault = 1;
        private static readonly ILog log = LogManager.GetLogger(typeof(DatenschutzViewModel));
        private readonly BasisItemContext context;
        private readonly Schule schule;
        /// <summary>
        /// UpdateCounts fills this field and the delete command reads it, so the command deletes
        /// exactly the set whose count was last shown.
        /// </summary>
        private IEnumerable<SchülerBewegung> schülerBewegungenToDelete;
        private IEnumerable<LehrerBewegung> lehrerBewegungenToDelete;
        private int deleteNowLoeschjahr = DeleteNowLoeschjahrDefault;

        public class SchuljahrPersonCount
        {
            [Remote(Fetch = true)]
            public string Schuljahr { get; set; }
            [Remote(Fetch = true)]
            public int Count { get; set; }
        }

        [Remote(Fetch = true)]
        public SchuljahrPersonCount[] CountsSchueler { get; set; } = new SchuljahrPersonCount[0];
        [Remote(Fetch = true)]
        public SchuljahrPersonCount[] CountsLehrer { get; set; } = new SchuljahrPersonCount[0];

        public DatenschutzViewModel(ViewModel owner) : base(owner)
        {
            context = Resolve<BasisItemContext>();
            schule = context.Schule;

            UpdateCounts();

            CommandDeleteNowEhemalige = new RelayCommand((p) =>
            {
                if (CountGesamt > 0)
                {
                    if (Resolve<IDialogService>().ShowMessageBox($"{CountGesamt} ehemalige Schüler und Lehrer wirklich löschen?",
                        "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        foreach (var bew in schülerBewegungenToDelete)
                        {
                            log.Info($"Ehemaliger Schüler gelöscht: {bew.Schüler.Vollname}");
                            bew.Schüler.Delete();
                        }
                        foreach (var bew in lehrerBewegungenToDelete)
                        {
                            log.Info($"Ehemaliger Lehrer gelöscht: {bew.Lehrer.Vollname}");
                            bew.Lehrer.Delete();
                        }
                            
                        // A single Save call with ReadCommitted isolation writes the deletions
                        // from both loops.
                        context.Save(IsolationLevel.ReadCommitted);
                        // CountGesamt still reads the lists from before the save, because
                        // UpdateCounts only runs afterwards, so this message reports how many were
                        // deleted.
                        Resolve<IDialogService>().ShowMessageBox($"{CountGesamt} ehemalige Schüler und Lehrer wurden gelöscht.",
                            "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
                        UpdateCounts();
                    }
                }
                else
                {
                    Resolve<IDialogService>().ShowMessageBox($"Es wurden keine zu löschenden ehemaligen Schüler und Lehrer gefunden.",
                        "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            });
        }

        [Remote(Fetch = true)]
        public int? DSLoeschjahr
        {
            get => schule.DSLoeschjahr;
            set => schule.DSLoeschjahr = value;
        }

        [Remote(Fetch = true)]
        public int DeleteNowLoeschjahr
        {
            get => deleteNowLoeschjahr;
            set
            {
                // Setting the value reruns both queries at once, so the shown counts always match
                // the current threshold.
                deleteNowLoeschjahr = value;
                UpdateCounts();
            }
        }

        [Remote(Fetch = true)]
        public int CountSchuelerGesamt => CountsSchueler.Sum(c => c.Count);
        [Remote(Fetch = true)]
        public int CountLehrerGesamt => CountsLehrer.Sum(c => c.Count);
        private int CountGesamt => CountSchuelerGesamt + CountLehrerGesamt;

        private void UpdateCounts()
        {
            using (var tx = context.BeginTransaction())
            {
                // A movement qualifies when Schuljahr + DeleteNowLoeschjahr is below the running
                // school year. With running year 10 and the default 1, year 8 gives 9 < 10 and is
                // included, while year 9 gives 10 and is not. The year filter runs in memory after
                // ToList, and .Value throws if LaufendesSchuljahr is null.
                schülerBewegungenToDelete = tx.Query<SchülerBewegung>().WhereEhemalig(tx).Fetch(bew => bew.Schüler)
                    .ToList().Where(ehemaliger => ehemaliger.Schuljahr + DeleteNowLoeschjahr < context.Schule.LaufendesSchuljahr.Value)
                    .ToList();
                lehrerBewegungenToDelete = tx.Query<LehrerBewegung>().WhereEhemalig(tx).Fetch(bew => bew.Lehrer)
                    .ToList().Where(ehemaliger => ehemaliger.Schuljahr + DeleteNowLoeschjahr < context.Schule.LaufendesSchuljahr.Value)
                    .ToList();
            }

            // Sorting descending before GroupBy puts the newest year first, because LINQ groups
            // keep the order of first occurrence. A key of 8 is labelled "8/9".
            CountsSchueler = schülerBewegungenToDelete.OrderByDescending(bew => bew.Schuljahr).GroupBy(bew => bew.Schuljahr)
                .Select(g => new SchuljahrPersonCount { Schuljahr = $"{g.Key}/{g.Key+1}", Count = g.Count() }).ToArray();
            CountsLehrer = lehrerBewegungenToDelete.OrderByDescending(bew => bew.Schuljahr).GroupBy(bew => bew.Schuljahr)
                .Select(g => new SchuljahrPersonCount { Schuljahr = $"{g.Key}/{g.Key + 1}", Count = g.Count() }).ToArray();

            // These notifications let bound views refresh both the per-year arrays and the totals
            // derived from them.
            RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CountsSchueler)));
            RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CountsLehrer)));
            RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CountSchuelerGesamt)));
            RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CountLehrerGesamt)));
        }

        [Remote(Fetch = true)]
        public ICommand CommandDeleteNowEhemalige { get; set; }
    }
}
