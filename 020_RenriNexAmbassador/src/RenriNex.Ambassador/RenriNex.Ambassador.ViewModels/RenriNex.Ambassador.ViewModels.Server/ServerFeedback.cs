/*
 * Server-side remoting reference for an IFeedback. When the feedback raises Done, PerformDone is
 * called on the proxy through dynamic dispatch resolved at run time. GetDefinition describes the
 * reference by its Guid alone.
 */
using System;
using RenriNex.Remoting;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
    [ServerInterface(typeof(IFeedback))]
	public class ServerFeedback:
		ServerReference
	{
		private readonly IFeedback feedback;

		public ServerFeedback(ServerRepository repository, IFeedback feedback, FetchingHint hint):
			base(repository, feedback)
		{
			this.feedback = feedback;
 
			feedback.Done += (sender, e) =>
			{
				((dynamic)this.Proxy).PerformDone();
			};
		}

		public override ReferenceDefinition GetDefinition()
		{
			return new FeedbackDefinition
			{
				Guid = this.Guid
			};
		}		
	}
}
