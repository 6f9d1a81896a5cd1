/*
 * Workflow arguments that refer to one item by its Id. The Id comes either from a BasisItem, read
 * only when Id is accessed, or from a string that is set directly.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Platform.Server;
using RenriNex.ViewModels;
using System;

namespace RenriNex.ValreRix.Basismodul
{
	public class ItemReferenceArgs : IWorkflowArgs
	{
		private Func<string> lazyId;

		public ItemReferenceArgs() { }

		public ItemReferenceArgs(BasisItem item)
		{
			// The lambda captures the item and calls GetReference only when Id is read.
			this.lazyId = () => item.GetReference().Id.ToString();
		}
		public string Id
		{
			// The lambda is passed to Safe with null as the fallback.
			get { return this.lazyId.Safe((l) => l.Invoke(), null); }
			// Assigning Id replaces any item-based lookup with the fixed value.
			set { this.lazyId = () => value; }
		}

		public ItemReference GetReference()
		{
			try
			{
				// Yields null when the Id is null, and also when ItemReference rejects the string
				// with a FormatException.
				return this.Id != null ? new ItemReference(this.Id) : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}
	}
}
