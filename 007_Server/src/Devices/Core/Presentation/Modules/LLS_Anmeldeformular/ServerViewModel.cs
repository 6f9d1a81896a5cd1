/*
 * Packs the chosen recipients into a comma-separated string of their reference ids and turns that
 * string back into item references. It also builds a print-preview footer whose two callbacks both
 * navigate back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class LLSAnmeldeformularWorkflowArgs : IWorkflowArgs
	{
		public LLSAnmeldeformularWorkflowArgs()
		{ }
		/// <summary>
		/// Each recipient must be a BasisItem, or Cast throws. Ids "a" and "b" become "a,b". With
		/// null, Empfängers stays unset.
		/// </summary>
		public LLSAnmeldeformularWorkflowArgs(IEnumerable empfängers)
		{
			if(empfängers != null)
				Empfängers = string.Join(",", empfängers.Cast<BasisItem>().Select(item => item.GetReference().Id));
		}
		public string Empfängers { get; set; }

		internal IEnumerable<RenriNex.Entities.ItemReference> GetEmpfängerReferences()
		{
			// RemoveEmptyEntries drops empty segments, so "a,,b" yields two references. The query
			// is lazy and splits again each time it is enumerated.
			return Empfängers.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(id => new RenriNex.Entities.ItemReference(id));
		}
	}
	public class LLSAnmeldeformularPrintPreviewFooterViewModel : RenriNex.ViewModels.ContentViewModel<PrintPreviewCoreViewModel>
	{
		public LLSAnmeldeformularPrintPreviewFooterViewModel(RenriNex.ViewModels.ViewModel owner) : base(owner)
		{
			Content = new PrintPreviewCoreViewModel(this, () => Resolve<INavigationService>().BrowseBack(), () => Resolve<INavigationService>().BrowseBack());
		}
	}
}
