/*
 * Holds session state for one user. The User is fixed at construction. The settable flags start
 * false and MandantId starts null until a caller assigns them.
 */
using RenriNex.Ambassador;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    public class UserSessionState
    {
        private readonly User user;
        public UserSessionState(User user)
        {
            this.user = user;
        }
        public User User
        {
            get { return this.user; }
        }
        public bool HasShownNews { get; set; }
        public bool HasShownActivation { get; set; }
        public bool HasChosenMandant { get; set; }
        public bool HasSkipAnwendertreffen { get; set; }
        public bool HasSkipPoll { get; set; }
        public bool HasDownloadedLicense { get; set; }
        public int? MandantId { get; set; }
    }
}
