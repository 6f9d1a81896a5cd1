/*
 * Base of a redirector chain. The default step passes the bookmark to the optional next
 * redirector, or returns it unchanged when there is none. Subclasses override DoRedirect and call
 * the base to continue the chain.
 */
namespace RenriNex.ValreRix.Platform
{
	public class Redirector : IRedirector
	{
		private readonly IRedirector subRedirector;

		public Redirector(IRedirector subRedirector = null)
		{
			this.subRedirector = subRedirector;
		}

		protected virtual Bookmark DoRedirect(TopicViewModel topic, Bookmark bookmark)
		{
			if (subRedirector != null)
			{
				bookmark = subRedirector.Redirect(topic, bookmark);
			}
			return bookmark;
		}

		#region IRedirector Members

		Bookmark IRedirector.Redirect(TopicViewModel topic, Bookmark bookmark)
		{
			return DoRedirect(topic, bookmark);
		}

		#endregion
	}
}
