/*
 * Per-tab session state with one settable flag, IsPersistenceServiceFactoryInitialized, false
 * until set.
 */
using RenriNex.Ambassador;

namespace RenriNex.ValreRix.Basismodul
{
    public class UserTabSessionState
    {
        public UserTabSessionState()
        {
        }
        public bool IsPersistenceServiceFactoryInitialized { get; set; }
    }
}
