/*
 * Plain holder for one settable IPrintViewSource with no logic of its own; Source stays null until
 * assigned.
 */
using RenriNex.ViewModels;
using RenriNex.Composition;
using System.ComponentModel.Composition;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class PrintViewSourceProvider
    {
        public IPrintViewSource Source { get; set; }
    }
}
