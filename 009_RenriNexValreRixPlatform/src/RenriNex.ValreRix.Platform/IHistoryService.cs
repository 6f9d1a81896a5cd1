/*
 * Contract for browsing to a URL or going back; TopicViewModel implements it.
 */
namespace RenriNex.ValreRix.Platform
{
	public interface IHistoryService
	{
		void BrowseTo(string url);
		void BrowseBack();
	}
}
