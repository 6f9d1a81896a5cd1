/*
 * Declares one method, NotifySave, taking no arguments and returning nothing.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    public interface ISaveAware
    {
        void NotifySave();
    }
}
