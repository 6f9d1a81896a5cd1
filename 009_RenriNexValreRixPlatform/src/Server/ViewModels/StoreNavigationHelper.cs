using System;
using System.Linq.Expressions;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ViewModels
{
  public static class StoreNavigationHelper
  {
    /// <summary>
    /// Der Befehl (einmal je Eigenschaft erzeugt), der zum Workflow des Typs navigiert.
    /// allowAlternatives: der Navigationsdienst kennt je Typ genau einen Workflow, es gibt keine Alternativen zur Wahl.
    /// </summary>
    public static ICommand GetCommandBrowseTo(this ViewPropertyStoreFront store, Expression<Func<ICommand>> expression, INavigationService navigationContext, Type type, IWorkflowArgs args, bool allowAlternatives)
    {
      return store.GetCommand(expression, () => navigationContext.BrowseTo(type, args));
    }
  }
}
