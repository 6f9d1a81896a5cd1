/*
 * Remoting root that exposes a topic as its object. Init browses the topic to the start URL
 * through PerformBrowseTo, so no history push is raised.
 */
using RenriNex.Remoting;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Platform
{
	public class TopicRemoteRoot : IRemoteRoot
	{
		private readonly TopicViewModel topic;
		private readonly string url;

		public TopicRemoteRoot(TopicViewModel topic, string url)
		{
			this.topic = topic;
			this.url = url;
		}

		public object Object => topic;
		public void Init()
		{
			topic.PerformBrowseTo(new HistoryEntry(url));
		}
	}
}
