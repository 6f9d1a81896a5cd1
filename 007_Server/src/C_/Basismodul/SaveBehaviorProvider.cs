/*
 * Plain holder for one settable ISaveBehavior with no logic of its own; SaveBehavior stays null
 * until assigned.
 */
using RenriNex.ViewModels;
using RenriNex.Composition;
using System.ComponentModel.Composition;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class SaveBehaviorProvider
    {
        public ISaveBehavior SaveBehavior { get; set; }
    }
}
