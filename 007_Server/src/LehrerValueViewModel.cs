/*
 * Wraps a Lehrer entity as a value view model and turns parts of it into display strings. It gives
 * a numbered list of teaching qualifications and the weekdays present in the previous movement
 * record. It also gives a nested view model for the statistics movement. Each private OnNotify
 * method raises change notification for one of these derived properties.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using RenriNex.Bind;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul.Localization;
using RenriNex.ValreRix.Platform;
using RenriNex.Entities;
using System.Linq.Expressions;
using System.Diagnostics.Contracts;
using System.Data;

namespace RenriNex.ValreRix.Basismodul
{
    public class LehrerValueViewModel : BasismodulValueViewModel
    {
        private readonly Lehrer lehrer;

        public LehrerValueViewModel(ViewModel owner, Lehrer lehrer)
            : base(owner, lehrer)
        {
            this.lehrer = lehrer;
        }

        public string Lehrämter
        {
            get
            {
                // Numbering starts at 1 and entries are joined with line feeds. For example,
                // Lehrämter A and B give "1. A\n2. B", and an empty list gives an empty string.
                return string.Join("\n", lehrer.Lehrämter.Select((la, index) => $@"{(index + 1)}. {la.ToString()}"));
            }
        }

        public string PreviousAnwesenheiten
        {
            get
            {
                // Without a previous movement the result is empty. Otherwise each weekday flag
                // that is exactly true adds its abbreviation, so null and false are both left out.
                // For example, Mo=true, Di=null, Fr=true gives "Mo Fr".
                if (lehrer.PreviousBewegung != null)
                {
                    var results = new List<string>();

                    if (lehrer.PreviousBewegung.AnwesendMo == true) results.Add("Mo");
                    if (lehrer.PreviousBewegung.AnwesendDi == true) results.Add("Di");
                    if (lehrer.PreviousBewegung.AnwesendMi == true) results.Add("Mi");
                    if (lehrer.PreviousBewegung.AnwesendDo == true) results.Add("Do");
                    if (lehrer.PreviousBewegung.AnwesendFr == true) results.Add("Fr");

                    return string.Join(" ", results.ToArray());
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public LehrerBewegungValueViewModel StalaBewegung
        {
            // Each read creates a new wrapper, so two reads never return the same object.
            get { return new LehrerBewegungValueViewModel(this, lehrer.StalaBewegung); }
        }

        private void OnNotifyLehrämter()
        {
            RaisePropertyChanged(() => Lehrämter);
        }

        private void OnNotifyPreviousAnwesenheiten()
        {
            RaisePropertyChanged(() => PreviousAnwesenheiten);
        }

        private void OnNotifyStalaBewegung()
        {
            RaisePropertyChanged(() => StalaBewegung);
        }
    }
}
