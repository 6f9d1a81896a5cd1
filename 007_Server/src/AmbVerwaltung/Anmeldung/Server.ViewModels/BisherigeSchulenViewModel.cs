/*
 * Holds BisherigeSchule entities in a collection owned by a parent view model and exposes the user
 * of the current session.
 */
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul {
    public class BisherigeSchulenViewModel : ViewModelCollection<BisherigeSchule>
    {
        /// <summary>
        /// The projection handed to the base orders the items by ascending Id.
        /// </summary>
        public BisherigeSchulenViewModel(ViewModel owner, IEnumerable<BisherigeSchule> bisherigeSchulen) : base(owner, bisherigeSchulen, schulen => 
            schulen
                .OrderBy(s => s.Id)
                .ToList())
        {
        }
        public User User {
            get { return Resolve<UserSessionState>().User; }
        }
    }
}
