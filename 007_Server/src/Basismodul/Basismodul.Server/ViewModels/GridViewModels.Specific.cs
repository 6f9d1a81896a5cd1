/*
 * Server-side view models for a school administration module. ErzbPersonLookupPropertyDescriptor
 * exposes properties of a lookup model's Detail.ErzbPerson as read-only grid values.
 * RepairWorkflow offers two data repairs. One clears the Klasse of current-year Schüler Bewegungen
 * whose Klasse has a different Schuljahr. The other trims trailing whitespace from Ortsteil values
 * that start with "St. Johann". Both refresh their remote counts afterwards.
 * SchülerBewegungFilterViewModel binds combo boxes into the resolved SchülerBewegungFilter.
 * LehrerBewegungListenlayoutDefinition describes the columns of the LehrerBewegung list, and
 * TextnotizDialogModel holds a single text in its Store.
 */
using RenriNex.ObjectAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Read-only descriptor whose Name is the given property name; it reads that property from the
    /// component's Detail.ErzbPerson rather than from the component itself.
    /// </summary>
    public class ErzbPersonLookupPropertyDescriptor : System.ComponentModel.PropertyDescriptor
    {
        readonly string propertyName;

        public ErzbPersonLookupPropertyDescriptor(string propertyName)
            : base(propertyName, null)
        {
            this.propertyName = propertyName;
        }

        public override object GetValue(object component)
        {
            // The cast throws InvalidCastException for any component that is not an
            // ErzbPersonLookupModel.
            ErzbPersonLookupModel self = (ErzbPersonLookupModel)component;
            // A lookup without Detail yields an empty cell instead of a NullReferenceException.
            if (self.Detail == null)
            {
                return null;
            }

            return PropertyHelper.GetPropertyValue(self.Detail.ErzbPerson, this.propertyName);
        }

        /// <summary>
        /// Writes are ignored, which matches IsReadOnly returning true.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }

        public override Type ComponentType
        {
            get { return typeof(ErzbPersonLookupModel); }
        }

        public override Type PropertyType
        {
            // Reported as object, so consumers cannot infer the column type from this descriptor.
            get { return typeof(object); }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
            // CanResetValue returns false, so callers that check it first never reach this throw.
            throw new NotSupportedException();
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }

    [Platform.WorkflowAttribute(typeof(ItemContextWorkflow<>))]
    public class RepairWorkflow : ViewViewModel
    {
        /// <summary>
        /// Prefix used by QueryAdresseWithSpaces; it is 10 characters long, and only longer values
        /// beginning with it are selected.
        /// </summary>
        const string ortsteilWithSpaces = "St. Johann";
        readonly Entities.ItemPersistenceService<BasisItemContext> persistenceService;

        public RepairWorkflow(ViewModel owner, Entities.ItemPersistenceService<BasisItemContext> persistenceService)
            : base(owner)
        {
            this.persistenceService = persistenceService;
            // Clears Klasse in place and persists it with context.Save once the transaction scope
            // has closed. It then shows a confirmation and recomputes Schuelers, so the repaired
            // Bewegungen drop out of Count.
            this.Perform = new RelayCommand(p =>
            {
                using (var context = this.persistenceService.CreateContext(this))
                {
                    using (var tx = context.BeginTransaction())
                    {
                        // reset the Klasse of current Bewegungen whose Klasse belongs to another Schuljahr
                        foreach (var bew in tx.QuerySchülerBewegungenAktuellDesSchuljahres().Where(bew => bew.Klasse != null).ToList())
                        {
                            if (bew.Klasse.Schuljahr != bew.Schuljahr)
                            {
                                bew.Klasse = null;
                            }
                        }
                    }

                    context.Save(IsolationLevel.ReadCommitted);
                }
                this.Resolve<IDialogService>().ShowMessageBox("Reparatur durchgeführt.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                this.UpdateSchuelers();
            });
            this.RemoveSpaces = new RelayCommand(p =>
            {
                using (var context = this.persistenceService.CreateContext(this))
                {
                    // fix Adressen with Ortsteil starting with St. Johann
                    foreach (Adresse adresse in this.QueryAdresseWithSpaces(context))
                    {
                        // Only trailing whitespace is removed. For example, "St. Johann  " becomes
                        // "St. Johann", which is no longer longer than the prefix and so leaves
                        // the query result.
                        adresse.Ortsteil = adresse.Ortsteil.TrimEnd(); // remove spaces
                    }
                    context.Save(IsolationLevel.ReadCommitted);
                }
                this.Resolve<IDialogService>().ShowMessageBox("Leerzeichen hinter \"St. Johann\" entfernt.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // Recounts after saving so the remote CountSpaces reflects the trimmed addresses.
                this.UpdateCountSpaces();
            });
            // Both values are filled here because Count reads Schuelers.Length and would throw
            // while Schuelers is still null.
            this.UpdateSchuelers();
            this.UpdateCountSpaces();
        }

        [Remote(Fetch = true)]
        public ICommand Perform { get; }

        [Remote(Fetch = true)]
        public Schüler[] Schuelers { get; set; }

        /// <summary>
        /// Derived from Schuelers, so it raises no notification of its own; UpdateSchuelers raises
        /// it explicitly.
        /// </summary>
        [Remote(Fetch = true)]
        public int Count => this.Schuelers.Length;

        [Remote(Fetch = true)]
        public int CountSpaces { get; set; }

        [Remote(Fetch = true)]
        public ICommand RemoveSpaces { get; }

        /// <summary>
        /// Uses the same selection as Perform but only reads it. Fetch eagerly loads each Schüler,
        /// and the result holds one entry per mismatching Bewegung without de-duplication.
        /// </summary>
        void UpdateSchuelers()
        {
            using (var context = this.persistenceService.CreateContext(this))
            using (var tx = context.BeginTransaction())
            {
                var bewegungen = tx.QuerySchülerBewegungenAktuellDesSchuljahres().Where(bew => bew.Klasse != null).Fetch(bew => bew.Schüler).ToList();
                var result = bewegungen.Where(bew => bew.Klasse.Schuljahr != bew.Schuljahr).Select(bew => bew.Schüler).ToArray();
                this.Schuelers = result;
                this.RaisePropertyChanged(() => this.Schuelers);
                this.RaisePropertyChanged(() => this.Count);
            }
        }

        void UpdateCountSpaces()
        {
            using (var context = this.persistenceService.CreateContext(this))
            {
                this.CountSpaces = this.QueryAdresseWithSpaces(context).Count();
                this.RaisePropertyChanged(() => this.CountSpaces);
            }
        }

        /// <summary>
        /// ToList runs the query before the using block disposes the transaction; a lazily returned
        /// IQueryable would execute after the transaction had ended. "St. Johann " (length 11)
        /// matches, while "St. Johann" (length 10) does not.
        /// </summary>
        IEnumerable<Adresse> QueryAdresseWithSpaces(BasisItemContext context)
        {
            using (var tx = context.BeginTransaction())
            {
                return tx.Query<Adresse>().Where(a => a.Ortsteil.StartsWith(ortsteilWithSpaces) && a.Ortsteil.Length > ortsteilWithSpaces.Length)
                    .ToList();
            }
        }
    }

    /// <summary>
    /// Server side of the Schüler Bewegung filter panel; every selection is written into the shared
    /// SchülerBewegungFilter resolved from the owner chain.
    /// </summary>
    public class SchülerBewegungFilterViewModel : ViewViewModel
    {
        readonly SchülerBewegungFilter filter;
        readonly BasisItemContext context;
        readonly GenericComboBoxModel<int?> schuljahre;
        readonly SelectableCollectionViewModel<Klassenstufe> klassenstufen;
        readonly GenericComboBoxModel<bool?> abgegangenPartitionen;

        public SchülerBewegungFilterViewModel(ViewModel owner)
            : base(owner)
        {
            // Throws InvalidCastException if the resolved ListeFilter is a different filter type.
            this.filter = (SchülerBewegungFilter)this.Resolve<ListeFilter>();
            this.context = this.Resolve<BasisItemContext>();

            var laufendesSchuljahr = this.context.Schule.LaufendesSchuljahr;
            // Offers the current Schuljahr, then null meaning all former Schüler, then the ten
            // preceding years. With LaufendesSchuljahr Y, i = 1 gives Y-1 labelled "Y-1/Y" and i =
            // 10 gives Y-10.
            this.schuljahre = new GenericComboBoxModel<int?>(this, new[] { new SimpleComboBoxCandidate(laufendesSchuljahr, "Schüler des aktuellen Schuljahres"), new SimpleComboBoxCandidate(null, "Alle ehemaligen Schüler") }.Union(Enumerable.Range(1, 10).Select(i => new SimpleComboBoxCandidate(laufendesSchuljahr - i, string.Format("Ehemalige Schüler des Schuljahres {0}/{1}", laufendesSchuljahr - i, laufendesSchuljahr - i + 1)))));
            Bind.ValueBindingHelper.ToSource(this.schuljahre.BindValue(), 
                this.filter, 
                x => x.SelectedSchuljahr);

            this.klassenstufen = new SelectableCollectionViewModel<Klassenstufe>(this, Klassenstufe.All);
            // The set of selected Klassenstufen becomes filter.SelectedKlassenstufe, which the
            // Klassen getter later tests with Contains.
            Bind.ValueBindingHelper.ToSource(this.klassenstufen.BindProperty(x => x.Selected), 
                this.filter, 
                x => x.SelectedKlassenstufe);

            // null means no restriction; false and true pick current or departed Schüler through
            // SelectedAbgegangenPartition.
            this.abgegangenPartitionen = new GenericComboBoxModel<bool?>(this, new[]
            {
                new SimpleComboBoxCandidate(null, "[Alle]"),
                new SimpleComboBoxCandidate(false, "Aktuelle Schüler"),
                new SimpleComboBoxCandidate(true, "Abgegangene Schüler")
            });
            Bind.ValueBindingHelper.ToSource(this.abgegangenPartitionen.BindValue(),
                this.filter,
                x => x.SelectedAbgegangenPartition);

            // Whenever SelectedSchuljahr or SelectedKlassenstufe changes, Klassen is announced as
            // changed so clients fetch a freshly built Klasse list.
            Bind.ValueBindingHelper.ToSource(this.BindAction(() => this.RaisePropertyChanged(() => this.Klassen)),
                this.filter,
                x => x.SelectedSchuljahr,
                x => x.SelectedKlassenstufe);

        }

        public GenericComboBoxModel<int?> Schuljahre => this.schuljahre;

        public SelectableCollectionViewModel<Klassenstufe> Klassenstufen => this.klassenstufen;

        public GenericComboBoxModel<bool?> AbgegangenPartitionen => this.abgegangenPartitionen;

        /// <summary>
        /// Each read builds a new combo model from the database and binds it to
        /// SelectedKlassePartition, so the candidates always follow the current filter.
        /// </summary>
        public GenericComboBoxModel<KlassePartition> Klassen
        {
            get
            {
                using (var tx = this.context.BeginTransaction())
                {
                    IQueryable<Klasse> query = tx.Query<Klasse>();
                    // A chosen year restricts to that year; null (all former Schüler) excludes
                    // only the current Schuljahr.
                    if (this.filter.SelectedSchuljahr != null)
                    {
                        query = query.Where(k => k.Schuljahr == this.filter.SelectedSchuljahr);
                    }
                    else
                    {
                        query = query.Where(k => k.Schuljahr != this.context.Schule.LaufendesSchuljahr);
                    }
                    var baseQuery = query
                        .OrderByDescending(k => k.Schuljahr)
                        .ThenBy(k => k.Stufe)
                        .ThenBy(k => k.Parallelkennung);
                    // Years for which partitions are formed: the ten years before the current one,
                    // or just the chosen year. LaufendesSchuljahr.Value throws if the school has
                    // no current Schuljahr.
                    var schuljahre = this.filter.SelectedSchuljahr == null
                        ? Enumerable.Range(1, 10).Select(i => this.context.Schule.LaufendesSchuljahr.Value - i)
                        : new[] { this.filter.SelectedSchuljahr.Value };
                    // Keeps only partitions whose Klassenstufe is among the selected ones; an
                    // empty selection yields no candidates.
                    var candidates = KlassePartition.FromKlassen(baseQuery, schuljahre, this.context.Schule).Where(kp => this.filter.SelectedKlassenstufe.Contains(kp.Klassenstufe));
                    var result = new GenericComboBoxModel<KlassePartition>(this, candidates, "[Alle]");
                    Bind.ValueBindingHelper.ToSource(result.BindValue(),
                        this.filter,
                        x => x.SelectedKlassePartition);

                    return result;
                }
            }
        }

        /// <summary>
        /// Store.GetCommand keys the command by this property, so the same instance is returned on
        /// repeated reads.
        /// </summary>
        public ICommand CommandBrowseBack => this.Store.GetCommand(() => this.CommandBrowseBack, () => this.Resolve<INavigationService>().BrowseBack());

        public ICommand CommandNextPage => this.Store.GetCommand(() => this.CommandNextPage, () => this.Resolve<IGraphEdges>().BrowseNextPage(null));
    }

    /// <summary>
    /// Implements the <see cref="IListenlayoutDefinition"/> for the "LehrerBewegung" list.
    /// </summary>
    public class LehrerBewegungListenlayoutDefinition : IListenlayoutDefinition
    {
        /// <summary>
        /// Built once in the constructor; CreatePrimaryColumns hands out this same sequence every
        /// time.
        /// </summary>
        readonly IEnumerable<ListenlayoutColumnDefinition> primaryColumns;

        /// <summary>
        /// Initializes a new instance of the <see cref="LehrerBewegungListenlayoutDefinition"/> class.
        /// </summary>
        public LehrerBewegungListenlayoutDefinition()
        {
            this.primaryColumns = new[]
            {
                this.CreateColumn("Name", "Lehrer.Name"),
                this.CreateColumn("Vorname", "Lehrer.Vorname"),
                this.CreateColumn("Geschlecht", "Lehrer.Geschlecht"),
                this.CreateColumn("Geburtsdatum", "Lehrer.Geburtsdatum", typeof(DateTime?)),
                this.CreateColumn("Straße", "Lehrer.Adresse.Strasse"),
                this.CreateColumn("PLZ", "Lehrer.Adresse.PLZ"),
                this.CreateColumn("Ort", "Lehrer.Adresse.Ort"),
                this.CreateColumn("Ortsteil", "Lehrer.Adresse.Ortsteil"),
            };
        }

        /// <inheritdoc />
        public string Name => "LehrerBewegung";

        /// <inheritdoc />
        public IEnumerable<ListenlayoutColumnDefinition> CreatePrimaryColumns()
        {
            return primaryColumns;
        }

        /// <inheritdoc />
        public IEnumerable<ListenlayoutColumnDefinition> CreateRestColumns(BasisItemContext context)
        {
            // Members named here never become rest columns, whether they appear on LehrerBewegung
            // or on Lehrer.
            var excludedFields = new List<string>() { "Beruf", "Titel", "Familienstand", "Geburtsname", "Adresse_Fax", "Adresse_TelefonGeschaeftlich", "Vollname", "Adresse_Adresszeile", "Abfahrtsort", "Abgangsdatum", "Abgangsgrund", "IsAbgang", "Bezeichnung", "Einschulungsdatum", "Geburtsort", "Konfession", "LehrerId", "Nationalität2", "Pflichtstundenzahl", "von", "Wegzug", "Zielort" };
            // Only members of exactly these types qualify; the list check uses type equality, so
            // derived types do not match.
            var standardTypes = new List<Type> { typeof(string), typeof(int), typeof(int?), typeof(bool), typeof(bool?), typeof(decimal), typeof(decimal?), typeof(DateTime), typeof(DateTime?), typeof(StammdatenEintrag), typeof(Arzt), typeof(Krankenkasse) };
            var columnsLehrerBewegung = context.GetAllSyreRixVisibleMembers(typeof(LehrerBewegung))
                .Where(member => !excludedFields.Contains(member.Name))
                .Where(member => standardTypes.Contains(member.Type))
                .Select(member => this.CreateColumn(member.DisplayName, member.Name, member.Type));
            // Lehrer members get a "Lehrer." path prefix so they resolve from the LehrerBewegung
            // row, as the primary columns do.
            var columnsLehrer = context.GetAllSyreRixVisibleMembers(typeof(Lehrer))
                .Where(member => !excludedFields.Contains(member.Name))
                .Where(member => standardTypes.Contains(member.Type))
                .Select(member => this.CreateColumn(member.DisplayName, string.Format("Lehrer.{0}", member.Name), member.Type));
            return columnsLehrerBewegung
                .Union(columnsLehrer)
                .Where(column => this.primaryColumns.All(primaryColumn => primaryColumn.Path != column.Path || primaryColumn.PropertyName != column.PropertyName))
                .OrderBy(column => column.Header)
                .ToArray();
        }

        /// <inheritdoc />
        public IEnumerable<GridRowViewModel> Fetch(Entities.ItemContextTransaction<BasisItemContext> tx, SchülerFilter filter, ViewModel owner)
        {
            // Rows for this layout are not produced through this definition; calling Fetch always
            // throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Type stays null unless given, leaving type handling to
        /// ListenlayoutDefinitionHelper.Create.
        /// </summary>
        private ListenlayoutColumnDefinition CreateColumn(string header, string path, Type type = null)
        {
            return ListenlayoutDefinitionHelper.Create(header, path, type: type);
        }

        /// <inheritdoc />
        public ListenAcl CreateAcl(User user)
        {
            return new LehrerBewegungListenAcl(user);
        }

        /// <inheritdoc />
        public ListeFilter CreateFilter(ViewModel owner, BasisItemContext context, Listenlayout layout, ListenlayoutWorkflowArgs args)
        {
            return new LehrerBewegungFilter(owner, context, layout, args);
        }

        /// <inheritdoc />
        public Type FilterViewModelType => typeof(LehrerBewegungFilterViewModel);
    }

    /// <summary>
    /// Implements the <see cref="TextnotizDialog"/> model.
    /// </summary>
    public class TextnotizDialogModel : DialogModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextnotizDialogModel"/> class.
        /// </summary>
        /// <param name="owner">The owner <see cref="ViewModel"/>.</param>
        public TextnotizDialogModel(ViewModel owner) :
            base(owner)
        {
        }

        public string Text
        {
            get
            {
                // The value lives in the view model's Store keyed by this property, so reads and
                // writes go through the Store's change handling.
                return this.Store.Get(() => this.Text);
            }

            set
            {
                this.Store.Set(() => this.Text, value);
            }
        }
    }
}
