/*
 * Redirector that sends every navigation to the StartseiteInitViewModel page while the school has
 * no current school year. It keeps the requested target in the redirect arguments. Once a year
 * exists, it forwards to that saved target.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// The optional sub-redirector is handed to the base, which the forwarding branches below call
    /// through base.DoRedirect.
    /// </summary>
    public class UserInitRedirector : Redirector
    {
        public UserInitRedirector(IRedirector subRedirector = null)
            : base(subRedirector)
        {
        }

        protected override Bookmark DoRedirect(TopicViewModel topic, Bookmark bookmark)
        {
            // A fresh persistence context is opened for each redirect, with null passed to both
            // factory calls, and disposed when the check ends.
            using (var context = topic.Resolve<ItemPersistenceServiceFactory<BasisItemContext>>().CreatePersistenceService(null).CreateContext(null))
            {
                if (context.Schule.LaufendesSchuljahr != null)
                {
                    // With a current year, any page other than the init page passes straight on to
                    // the base redirector.
                    if (bookmark.Description.Type != typeof(StartseiteInitViewModel))
                    {
                        return base.DoRedirect(topic, bookmark);
                    }
                    else
                    {
                        // Arriving at the init page once a year exists: a saved target is rebuilt
                        // from its URL and passed on. Without arguments the init bookmark itself
                        // goes on.
                        var args = bookmark.GetArgs<RedirectionArgs>();
                        if (args != null)
                        {
                            return base.DoRedirect(topic, Bookmark.FromUrl(bookmark.Platform, args.Target));
                        }
                        else
                        {
                            return base.DoRedirect(topic, bookmark);
                        }
                    }
                }
                else if (bookmark.Description.Type != typeof(StartseiteInitViewModel))
                {
                    // Without a current year, the requested bookmark is turned into a string with
                    // ToString and stored as Target. The branch above later turns it back into a
                    // bookmark with Bookmark.FromUrl.
                    return new Bookmark(bookmark.Platform, typeof(StartseiteInitViewModel), new RedirectionArgs {Target = bookmark.ToString()});
                }
            }

            // Reached only when no school year exists and the bookmark already targets the init
            // page. It is returned unchanged without calling the base redirector, which avoids
            // redirecting the init page to itself.
            return bookmark;
        }
    }
}
