/*
 * Dialog state for choosing a NichtVersetzungsart from the candidates given. It preselects the
 * first candidate, or null when the sequence is empty, and holds a separate
 * HasNoNichtVersetzungsart flag. Both values are kept in the Store.
 */
namespace RenriNex.ValreRix.Basismodul
{
    using System.Collections.Generic;
    using System.Linq;
    using RenriNex.Bind;
    using RenriNex.ValreRix.Platform;
    using RenriNex.ViewModels;

    public class HerabstufenDialogModel : DialogModel
    {
        private readonly IEnumerable<StammdatenEintrag> nichtVersetzungsartCandidates;

        public HerabstufenDialogModel(
            ViewModel owner,
            IEnumerable<StammdatenEintrag> nichtVersetzungsartCandidates)
            : base(owner)
        {
            this.nichtVersetzungsartCandidates = nichtVersetzungsartCandidates;
            // The sequence is stored as given, so FirstOrDefault here and any later reader of
            // NichtVersetzungsartCandidates enumerate it separately.
            this.NichtVersetzungsart = this.nichtVersetzungsartCandidates.FirstOrDefault();
        }

        public IEnumerable<StammdatenEintrag> NichtVersetzungsartCandidates
        {
            get { return this.nichtVersetzungsartCandidates; }
        }

        public bool HasNoNichtVersetzungsart
        {
            get { return this.Store.Get(() => this.HasNoNichtVersetzungsart); }
            set { this.Store.Set(() => this.HasNoNichtVersetzungsart, value); }
        }

        public StammdatenEintrag NichtVersetzungsart
        {
            get { return this.Store.Get(() => this.NichtVersetzungsart); }
            set { this.Store.Set(() => this.NichtVersetzungsart, value); }
        }
    }
}
