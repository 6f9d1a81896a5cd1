/*
 * A change-notifying model that exposes a nullable dialog result.
 */
using System.ComponentModel;

namespace RenriNex.ValreRix.Platform
{
	public interface IDialogModel : INotifyPropertyChanged
	{
		bool? DialogResult { get; }
	}
}
