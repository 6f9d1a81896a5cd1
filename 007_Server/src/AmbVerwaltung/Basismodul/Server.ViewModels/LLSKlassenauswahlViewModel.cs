using ClosedXML.Excel;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
#if DOTNET
#endif

namespace RenriNex.ValreRix.Basismodul {
    public class LLSKlassenauswahlViewModel : ViewViewModel
    {
        public class Gruppe {
            public bool IsEhemalige { get; set; }
            [Remote(Fetch=true)]
            public string Bezeichnung {
                get {
                    if (IsEhemalige)
                        return "Ehemalige";
                    if (Klasse == null)
                        return string.Format("{0} - klassenlose", Stufe);
                    return Klasse.Bezeichnung;
                }
            }
            public Klasse Klasse { get; set; }
            public Klassenstufe Stufe { get; set; }
        }

        static LLSKlassenauswahlViewModel() {
            Remoting.EnumDefinition.RegisterEnumType(typeof(LLSQuelle));
        }
        public LLSKlassenauswahlViewModel(ViewModel owner)
            : base(owner) {
            llsContext = Resolve<LLSContext>();
            var context = llsContext.Context;
            ColumnCandidates = LLSContext.ColumnOptional.Select(c => new LLSColumn { Name = c }).ToArray();
            CommandBrowseBack = new RelayCommand(p => Resolve<INavigationService>().BrowseBack());
            CommandNextPage = new RelayCommand(p =>  {
                var selectedSchülerBewegungen = schülerBewegungen
                    .Where(bew => SelectedKlassen.Any(g => !g.IsEhemalige && bew.Klassenstufe == g.Stufe && bew.Klasse == g.Klasse))
                    .Where(bew => Quelle == LLSQuelle.OuFollow ? bew.LLS_Teilnahme==true : bew.LLS_TeilnahmeFollow==true)
                    .OrderBy(bew => bew.Klassenstufe)
                    .ThenBy(bew => bew.Klasse?.Bezeichnung)
                    .ThenBy(bew => bew.Schüler.Vollname);
                var selectedSchülerBewegungenEhemalige = schülerBewegungenEhemalige
                    .Where(bew => Quelle == LLSQuelle.OuFollow ? bew.LLS_Teilnahme==true : bew.LLS_TeilnahmeFollow==true);

                context.Save(tx => {
                    context.GetSchule(tx);
                    foreach (var schüler in selectedSchülerBewegungen.Select(bew => bew.Schüler))
                        if (schüler.SchülerId == null)
                            schüler.SchülerId = llsContext.GetLastSchülerId(tx);
                }, System.Data.IsolationLevel.Serializable);

                llsContext.SchülerBewegungen = selectedSchülerBewegungen
                    .Concat(SelectedKlassen.Any(g => g.IsEhemalige) ? selectedSchülerBewegungenEhemalige : new SchülerBewegung[0]);

                Resolve<IGraphEdges>().BrowseNextPage();
            });


            SelectedColumns.CollectionChanged += (sender, e) => llsContext.SelectedColumns = SelectedColumns.Select(c => c.Name).ToArray();

            using (var tx = context.BeginTransaction(System.Data.IsolationLevel.ReadCommitted)) {
                this.schülerBewegungen = tx.QuerySchülerBewegungenAlleDesSchuljahres()
                    .Fetch(bew => bew.Schüler)
                        .ThenFetch(s => s.Adresse)
                    .Fetch(bew => bew.Klasse)
                    .ToList();
                int[] schülerIds = schülerBewegungen.Select(bew => bew.Schüler.Id).ToArray();
                tx.Query<Schüler>().Where(s => schülerIds.Contains(s.Id))
                    .Fetch(s => s.Mutter)
                        .ThenFetch(e => e.Adresse)
                    .Fetch(s => s.Vater)
                        .ThenFetch(e => e.Adresse)
                    .Fetch(s => s.Sonstige)
                        .ThenFetch(e => e.Adresse)
                        .ToList();

                schülerBewegungenEhemalige = tx
                    .Query<SchülerBewegung>()
                    .WhereEhemalig(tx)
                    .Where(b => b.Schuljahr == context.Schule.LaufendesSchuljahr - 1)
                    .ToList()
                    .Where(b => (int)b.Klassenstufe < 4)
                    .Where(b => b.Klassenstufe != Klassenstufe.Bewerber)
                    .Where(b => b.Schüler.SchülerId != null)
                    .ToList();
            }

            gruppen = schülerBewegungen
                .Where(bew => bew.Klasse != null)
                .GroupBy(bew => bew.Klasse)
                .Select(g => new Gruppe { Klasse = g.Key, Stufe = g.Key.Stufe })
                .Union(
                schülerBewegungen
                    .Where(bew => bew.Klasse == null)
                    .GroupBy(bew => bew.Klassenstufe)
                    .Select(g => new Gruppe { Klasse = null, Stufe = g.Key })
                .ToList())
                .ToList();

            gruppeEhemalige = new Gruppe { IsEhemalige = true };

            UpdateKlasseCandidates();
        }
        private readonly LLSContext llsContext;
#region Property CommandBrowseBack
        [Remote(Fetch = true)]
        public ICommand CommandBrowseBack { get; private set; }
#endregion
#region Property CommandNextPage
        [Remote(Fetch = true)]
        public ICommand CommandNextPage { get; private set; }
#endregion
        [Remote(Fetch = true)]
        public ObservableCollection<LLSColumn> SelectedColumns { get; } = new ObservableCollection<LLSColumn>();
        [Remote(Fetch = true)]
        public IEnumerable<LLSColumn> ColumnCandidates { get; private set; }
#region Property Quelle
        [Remote(Fetch = true)]
        public LLSQuelle Quelle {
            get { return llsContext.Quelle; }
            set {
                llsContext.Quelle = value;
                UpdateKlasseCandidates();
            }
        }
#endregion
        private readonly IEnumerable<SchülerBewegung> schülerBewegungen;
        private readonly IEnumerable<SchülerBewegung> schülerBewegungenEhemalige;
        private readonly IEnumerable<Gruppe> gruppen;
        [Remote(Fetch = true)]
        public ObservableCollection<Gruppe> SelectedKlassen {
            get;
        } = new ObservableCollection<Gruppe>();
        [Remote(Fetch = true)]
        public IEnumerable<Gruppe> KlasseCandidates {
            get {
                switch (Quelle) {
                    case LLSQuelle.Ou:
                        return gruppen.Where(k => k.Stufe == Klassenstufe.Bewerber || (int)k.Stufe < 4).OrderBy(k => k.Stufe).ThenBy(k => k.Bezeichnung).ToArray();
                    case LLSQuelle.OuFollow:
                        return gruppen.Where(k => k.Stufe != Klassenstufe.Bewerber).OrderBy(k => k.Stufe).ThenBy(k => k.Bezeichnung)
                            .Concat(schülerBewegungenEhemalige.Count() > 0 ? new[] {gruppeEhemalige} : new Gruppe[0])
                            .ToArray();
                    default:
                        return new Gruppe[0];
                }
            }
        }
        private readonly Gruppe gruppeEhemalige;
        #region Methode UpdateKlasseCandidates
        private void UpdateKlasseCandidates() {
            suppressUpdateSelectedKlassen++;
            SelectedKlassen.Clear();
            RaisePropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(KlasseCandidates)));
            foreach (Gruppe g in KlasseCandidates.Where(g => g.Klasse?.IsNichtFürStatistik != true && !g.IsEhemalige))
                SelectedKlassen.Add(g);
            suppressUpdateSelectedKlassen--;
        }
        #endregion
        private int suppressUpdateSelectedKlassen = 0;
    }
}
