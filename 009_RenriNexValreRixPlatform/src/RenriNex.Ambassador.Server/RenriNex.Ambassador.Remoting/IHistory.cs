using System;

namespace RenriNex.Remoting
{
	/// <summary>
	/// Specifies the members of a web browser control data history stack as exposed by 
	/// the web browser specific implementation of an ambassador server-side host 
	/// service supporting the child browser web server ambassador side history data conversation
	/// generic history stack implementation.
	/// </summary>
	public interface IHistory
	{
		/// <summary>
		/// Event raised when the controlling client side app needs to emulate a history stack 
		/// replace of the current head of the stack.
		/// </summary>
		event EventHandler<ValueEventArgs<HistoryEntry>> HistoryReplaceRequested;

		/// <summary>
		/// Event raised when the driving client side app needs to emulate a history stack push.
		/// </summary>
		event EventHandler<ValueEventArgs<HistoryEntry>> HistoryPushRequested;

		/// <summary>
		/// Event raised when the driving client side app needs to emulate a history stack pop.
		/// </summary>
		event EventHandler HistoryPopRequested;

		/// <summary>
		/// Event raised when the driving client side app needs to roll back pending history stack changes.
		/// </summary>
		event EventHandler HistoryRollbackRequested;

		/// <summary>
		/// Event raised when the driving client side app needs to commit pending history stack changes.
		/// </summary>
		event EventHandler HistoryCommitRequested;
		
		/// <summary>
		/// Property getter for the IsDirty flag.
		/// </summary>
		bool IsDirty {get;}

		/// <summary>
		/// Requests a browse to the given history entry. The interface sets no rule for a null
		/// entry, or for whether this call changes pending history or IsDirty, so callers must not
		/// rely on either without checking the implementation.
		/// </summary>
		void PerformBrowseTo(RenriNex.Remoting.HistoryEntry appCommand);
	}
}
