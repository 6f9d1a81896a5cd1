/*
 * Builds a data-editing page for the list registered as the current ListeFilter. The title comes
 * from the filter's grid name, and the page content is a SaveViewModel wrapping a
 * ListenDatenEditorCoreViewModel built over that same filter.
 */
using System;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
  public class ListenDatenEditorViewModel : ContentViewModel, IDisposable
  {
    private readonly string title;

    private readonly ListenDatenEditorCoreViewModel listenDatenEditorCore;

    public ListenDatenEditorViewModel(ViewModel owner)
      : base(owner)
    {
      var filter = Resolve<ListeFilter>();
      this.title = string.Format("{0} - Daten ändern", filter.GridControl.Name);
      var saveViewModel = new SaveViewModel(this);

      // The core editor gets the save view model as its owner, and then becomes that view model's
      // content.
      this.listenDatenEditorCore = new ListenDatenEditorCoreViewModel(saveViewModel, filter);

      saveViewModel.Content = this.listenDatenEditorCore;

      this.Content = saveViewModel;
    }

    public string Title
    {
      get { return this.title; }
    }
  }
}
