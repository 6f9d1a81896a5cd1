/*
 * Lets callers name a workflow through a type parameter instead of a Type, and forwards the
 * optional args.
 */
using RenriNex.ValreRix.Platform;

namespace RenriNex.ViewModels
{
  public static class NavigationContextHelper
  {
    public static void BrowseTo<T>(this INavigationService navigationContext, IWorkflowArgs args = null)
    {
      navigationContext.BrowseTo(typeof(T), args);
    }
  }
}
