/*
 * Builds browse-to commands for a view property store. The first overload wraps the navigation
 * target, args and new-tab flag in a DeclarativeCommand and passes it to the second overload.
 */
using RenriNex.ValreRix.Platform;
using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace RenriNex.ViewModels
{
  public static class PlatformViewPropertyStoreFrontHelper
  {
    public static ICommand GetCommandBrowseTo(this ViewPropertyStoreFront storeFront, Expression<Func<ICommand>> expression, INavigationService navigationContext, Type typeWorkflow, IWorkflowArgs args = null, bool newTab = false)
    {
      return storeFront.GetCommandBrowseTo(expression, new DeclarativeCommand(navigationContext, typeWorkflow, args, newTab));
    }

    public static ICommand GetCommandBrowseTo(this ViewPropertyStoreFront storeFront, Expression<Func<ICommand>> expression, ICommand command)
    {
      // The property name comes from the expression, so () => BrowseCommand gives "BrowseCommand".
      // The store view's GetCommand decides what is returned for that name.
      return storeFront.StoreView.GetCommand(ExpressionHelper.GetPropertyName(expression), command);
    }
  }
}
