/*
 * Provides a page titled "Listen" that holds two separate layout selectors, one created with
 * "Schüler" and one with "LehrerBewegung". Each is exposed through a read-only property so a view
 * can bind both.
 */
using System.ComponentModel;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
  [Workflow(typeof(PageWorkflow<>))]
  [DisplayName("Listen")]
  public class ListenlayoutAuswahlViewModel : ViewViewModel
  {
    private readonly ListenlayoutAuswahlCoreViewModel schülerListen;

    private readonly ListenlayoutAuswahlCoreViewModel lehrerBewegungListen;

    public ListenlayoutAuswahlViewModel(ViewModel owner)
      : base(owner)
    {
      // Both selectors have this page as their owner; only the string argument differs between
      // them.
      schülerListen = new ListenlayoutAuswahlCoreViewModel(this, "Schüler");
      lehrerBewegungListen = new ListenlayoutAuswahlCoreViewModel(this, "LehrerBewegung");
    }

    public ListenlayoutAuswahlCoreViewModel SchülerListen
    {
      get { return this.schülerListen; }
    }

    public ListenlayoutAuswahlCoreViewModel LehrerBewegungListen
    {
      get { return this.lehrerBewegungListen; }
    }
  }
}
