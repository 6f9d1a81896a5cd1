/*
 * Holds one text message for a child view of an owning view model, stored through the base class
 * Store instead of a field.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using RenriNex.Entities;
using RenriNex.ValreRix.Context;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.IO;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Administration;

namespace RenriNex.ValreRix.Basismodul
{
	public class ActivationExpiredViewModel : ViewViewModel
	{
		public ActivationExpiredViewModel(ViewModel owner)
			: base(owner)
		{
		}

		/// <summary>
		/// LicensingCheckViewModel fills this with the activation text when the license is not
		/// confirmed.
		/// </summary>
		public string Message
		{
			get => Store.Get(() => Message);
			set => Store.Set(() => Message, value);
		}
	}
}
