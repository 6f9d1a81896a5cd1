/*
 * Footer with Close and Save buttons around a content view model. When a save behavior is
 * provided, the footer swaps its content for a wait control while saving and puts the original
 * content back once saved. When the behavior is null at click time, Save does nothing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
	public class SaveFooterViewModel : FooterLayoutViewModel
	{

		public SaveFooterViewModel(ViewModel owner, ViewModel content)
			: base(owner)
		{
			{
				var behaviorProvider = this.Resolve<SaveBehaviorProvider>();
				if (behaviorProvider.SaveBehavior != null)
				{
					behaviorProvider.SaveBehavior.Saving += (object sender, CancelEventArgs e) =>
					{
						this.Content = new WaitControlModel(this);
					};

					behaviorProvider.SaveBehavior.Saved += (sender, e) =>
					{
						this.Content = content;
					};
				}

				// Set after the handlers are attached, so the initial content is shown whether or
				// not a save behavior exists.
				this.Content = content;

				this.ButtonClose = new TextButtonViewModel("Schließen", () =>
				{
					this.Resolve<INavigationService>().BrowseBack();
				});

				this.ButtonSave = new TextButtonViewModel("Speichern", () =>
				{
					behaviorProvider.SaveBehavior?.Save();
				});
			}
		}

		public TextButtonViewModel ButtonClose { get; }

		public TextButtonViewModel ButtonSave { get; }
	}
}
