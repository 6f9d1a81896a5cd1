/*
 * Redirector that sends every page to page T while ShouldRedirect holds, storing the original URL
 * in RedirectionArgs.Target. Once the condition clears, a visit to T goes back to that target.
 * Types in Ignores always pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Platform
{
	public abstract class PageRedirector<T> : Redirector
    {
        /// <summary>
        /// Prüft auf den Umstand, ob die Workflow-Seite
        /// umgeleitet wird.
        /// </summary>
        protected abstract bool ShouldRedirect(TopicViewModel topic);

		public PageRedirector(IRedirector subRedirector = null)
			: base(subRedirector)
        {
        }

        protected virtual IEnumerable<Type> Ignores
        {
            get { return new Type[0];  }
        }

		protected override Bookmark DoRedirect(TopicViewModel topic, Bookmark bookmark)
		{
			// Ignored types skip the sub-redirector too.
			if (!Ignores.Contains(bookmark.Description.Type))
			{
                if (!ShouldRedirect(topic))
                {
                    if (bookmark.Description.Type != typeof(T))
                    {
						return base.DoRedirect(topic, bookmark);
                    }
                    else
                    {
                        // After the condition clears, T with a stored target goes back to it, and
                        // that target still runs through the sub-redirector.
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
                else
                {
                    if (bookmark.Description.Type != typeof(T))
                    {
						// A bookmark to page X becomes T with Target set to X's URL, and the
						// sub-redirector is not consulted.
						return new Bookmark(bookmark.Platform, typeof(T), new RedirectionArgs { Target = bookmark.ToString() });
                    }
                    else
                    {
                        // Already on T: the bookmark is returned as is, so the target is not
                        // wrapped a second time.
                        return bookmark;
                    }
                }
			}
			else
			{
				return bookmark;
			}
		}
 	}
}
