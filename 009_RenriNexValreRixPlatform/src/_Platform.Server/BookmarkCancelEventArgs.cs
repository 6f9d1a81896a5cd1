/*
 * Carries a navigation target and a check-only flag to handlers, which may set Cancel and
 * Instantiated. Navigate raises the handler with fresh args and then passes the two resulting
 * flags to the caller's callback.
 */
using System;

namespace RenriNex.ValreRix.Platform
{
  public class BookmarkCancelEventArgs : System.ComponentModel.CancelEventArgs
  {
    private readonly Bookmark bookmark;

    private readonly bool checkOnly;

    public BookmarkCancelEventArgs(Bookmark bookmark, bool checkOnly)
    {
      this.bookmark = bookmark;
      this.checkOnly = checkOnly;
    }

    public Bookmark Bookmark => bookmark;

    public bool CheckOnly => checkOnly;

    private bool instantiated;
    public bool Instantiated
    {
      get => instantiated;
      set => instantiated = value;
    }
  }

  public static class BookmarkCancelEventHandlerHelper
  {
    public static void Navigate(this EventHandler<BookmarkCancelEventArgs> handler, Bookmark bookmark, bool checkOnly, Action<bool, bool> action)
    {
      var args = new BookmarkCancelEventArgs(bookmark, checkOnly);
      // The handlers run before the callback, so the callback sees the final Cancel and
      // Instantiated values they left.
      handler.InvokeSafe(null, args);
      action.Invoke(args.Cancel, args.Instantiated);
    }
  }
}
