/*
 * Builds a search result view from the term stored as variable "Q" in the resolved
 * BasisItemContext. The constructor passes that term through the Q setter, which normalises it. It
 * then runs each SucheQuery inside one transaction and keeps the results in readonly fields.
 * Truncate shortens the term to the searched property's MaxLength for every query except the
 * Mitarbeiter ones. The public properties create their values once through the Store. Schüler
 * movements are wrapped in SucheSchülerBewegungViewModel, and the other sequences are passed
 * through unchanged. CommandBrowseToSuche starts a new SucheWorkflow with the current term.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Ambassador;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using RenriNex.Entities;
using RenriNex.Entities.Fetching;
using System.Linq.Expressions;
using LinqKit;
using System.Windows.Input;
namespace RenriNex.ValreRix.Basismodul
{
    public class SuchansichtViewModel : ViewViewModel
    {
        /// <summary>
        /// Resolved once in the constructor and returned unchanged by Context.
        /// </summary>
        private readonly BasisItemContext context;
        /// <summary>
        /// Result sequences assigned once in the constructor and read by the matching public
        /// property.
        /// </summary>
        private readonly IEnumerable<SchülerBewegung> schülerBewegungen;
        private readonly IEnumerable<ErzbPerson> erzbPersonen;
        private readonly IEnumerable<Journaleintrag> journaleinträge;
        private readonly IEnumerable<MitarbeiterBewegung> mitarbeiterBewegungen;
        private readonly IEnumerable<Arzt> ärzte;
        private readonly IEnumerable<Krankenkasse> krankenkassen;
        private readonly IEnumerable<SchülerBewegung> schülerBewegungenEhemalige;
        private readonly IEnumerable<MitarbeiterBewegung> mitarbeiterBewegungenEhemalige;
        /// <summary>
        /// Lowercased term, written only through the Q setter, so it is never null after
        /// construction.
        /// </summary>
        private string q;

        public SuchansichtViewModel(ViewModel owner)
            : base(owner)
        {
            this.context = Resolve<BasisItemContext>();
            // Goes through the setter, so a missing variable becomes an empty string. A value that
            // is not a string makes the cast throw.
            this.Q = context.Variables.TryGetValue("Q", out var value) ? (string)value : null;
            // The transaction is disposed at the end of this block, before any property reads the
            // result fields.
            using (var tx = context.BeginTransaction())
            {
                // Truncated once against Schüler.Name and reused for both current and Ehemalige
                // movements.
                var qSchüler = Truncate<Schüler>(s => s.Name, this.q);
                this.schülerBewegungen = SucheQuery.SchülerBewegungen(tx, qSchüler);
                this.schülerBewegungenEhemalige = SucheQuery.SchülerBewegungenEhemalige(tx, qSchüler);
                this.erzbPersonen = SucheQuery.ErzbPersonen(tx, Truncate<ErzbPerson>(e => e.Name, this.q));
                this.journaleinträge = SucheQuery.Journaleinträge(tx, Truncate<Journaleintrag>(j => j.Titel, this.q));
                // The Mitarbeiter queries receive the full term, without truncation.
                this.mitarbeiterBewegungen = SucheQuery.MitarbeiterBewegungen(tx, this.q);
                this.mitarbeiterBewegungenEhemalige = SucheQuery.MitarbeiterBewegungenEhemalige(tx, this.q);
                this.ärzte = SucheQuery.Institutionen<Arzt>(tx, Truncate<Arzt>(a => a.Name1, this.q));
                this.krankenkassen = SucheQuery.Institutionen<Krankenkasse>(tx, Truncate<Krankenkasse>(k => k.Name1, this.q));
            }
        }
        /// <summary>
        /// Returns q cut to the MaxLength that ItemType metadata declares for the property selected
        /// by the expression on T. A null q returns null.
        /// </summary>
        string Truncate<T>(Expression<Func<T, string>> expression, string q) where T : ItemBase
        {
            if (q == null) return null;
            int max = ItemType.GetItemType(typeof(T)).FindMember(expression.GetPropertyName()).MaxLength;
            // A MaxLength of 0 or less means no limit. With max 30, a 40-character term keeps its
            // first 30 characters, and a 20-character term is returned unchanged.
            return (max > 0 && max < q.Length) ? q.Substring(0, max) : q;
        }
        public string Q
        {
            get { return this.q; }
            set
            {
                // Null becomes an empty string. Lowering uses the current culture, so every query
                // and the navigation see the lowercased term.
                if (value == null) value = string.Empty;
                this.q = value.ToLower();
            }
        }
        public ICommand CommandBrowseToSuche
        {
            get
            {
                // Cached in the Store under this property. It does nothing for an empty or
                // whitespace term; otherwise it browses to SucheWorkflow with the current term.
                return this.Store.GetCommand(() => this.CommandBrowseToSuche, () =>
                {
                    if (!string.IsNullOrWhiteSpace(this.Q))
                    {
                        this.Resolve<INavigationService>().BrowseTo<SucheWorkflow>(new SucheWorkflowArgs { Q = this.Q });
                    }
                });
            }
        }
        public BasisItemContext Context
        {
            get { return this.context; }
        }
        public ViewModelCollection SchülerBewegungen
        {
            get
            {
                // Created on first read. Each movement is wrapped with this view model as its
                // owner, and the list is materialised by ToList.
                return this.Store.GetViewModel<ViewModelCollection>(() => this.SchülerBewegungen, () => this.schülerBewegungen.Select((bew) => new SucheSchülerBewegungViewModel(this, bew)).ToList());
            }
        }

        public IEnumerable ErzbPersonen
        {
            get
            {
                // Unlike the Schüler collections, the remaining properties hand the SucheQuery
                // results to the Store unwrapped.
                return this.Store.GetViewModel<IEnumerable>(() => this.ErzbPersonen, () => this.erzbPersonen);
            }
        }
        public IEnumerable Journaleinträge
        {
            get
            {
                return this.Store.GetViewModel<IEnumerable>(() => this.Journaleinträge, () => this.journaleinträge);
            }
        }
        public IEnumerable MitarbeiterBewegungen
        {
            get
            {
                return this.Store.GetViewModel<IEnumerable>(() => this.MitarbeiterBewegungen, () => this.mitarbeiterBewegungen);
            }
        }
        public IEnumerable Ärzte
        {
            get
            {
                return this.Store.GetViewModel<IEnumerable>(() => this.Ärzte, () => this.ärzte);
            }
        }
        public IEnumerable Krankenkassen
        {
            get
            {
                return this.Store.GetViewModel<IEnumerable>(() => this.Krankenkassen, () => this.krankenkassen);
            }
        }
        public ViewModelCollection SchülerBewegungenEhemalige
        {
            get
            {
                // Same wrapping as SchülerBewegungen, applied to the Ehemalige movements.
                return this.Store.GetViewModel<ViewModelCollection>(() => this.SchülerBewegungenEhemalige, () => this.schülerBewegungenEhemalige.Select((bew) => new SucheSchülerBewegungViewModel(this, bew)).ToList());
            }
        }

        public IEnumerable MitarbeiterBewegungenEhemalige
        {
            get
            {
                return this.Store.GetViewModel<IEnumerable>(() => this.MitarbeiterBewegungenEhemalige, () => this.mitarbeiterBewegungenEhemalige);
            }
        }
    }
}
