/*
 * Workflow view model with an empty body. The constructor ignores confService and passes only
 * owner to the base, while the attribute ties it to LlsElementRedirector.
 */
using System.Windows;
using RenriNex.Entities;
using RenriNex.ValreRix.Administration.UndoRedo;
using RenriNex.ValreRix.Context;
using RenriNex.ValreRix.Platform;
using RenriNex.IO;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Administration
{
	[Workflow(typeof(LlsElementRedirector))]
	public class LlsKorrekturWorkflow : ViewViewModel
	{
        public LlsKorrekturWorkflow(ViewModel owner, Basismodul.IConfigurationService confService)
            :base(owner)
        {
        }
	}
}
