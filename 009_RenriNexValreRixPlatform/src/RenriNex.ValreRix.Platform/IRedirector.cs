/*
 * Maps a requested bookmark to the bookmark that a topic actually opens.
 */
namespace RenriNex.ValreRix.Platform
{
	public interface IRedirector
	{
		Bookmark Redirect(TopicViewModel topic, Bookmark bookmark);
	}
}
