/*
 * Holds Schullaufbahn entities in a collection owned by a parent view model, with the session's
 * user.
 */
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul {
    public class SchullaufbahnsViewModel : ViewModelCollection<Schullaufbahn>
    {
        /// <summary>
        /// The projection keeps the incoming order and only materialises a list.
        /// </summary>
        public SchullaufbahnsViewModel(ViewModel owner, IEnumerable<Schullaufbahn> schullaufbahns) : base(owner, schullaufbahns, laufbahns => 
            laufbahns
                .ToList())
        {
        }
        public User User {
            get { return Resolve<UserSessionState>().User; }
  }
    }
}
