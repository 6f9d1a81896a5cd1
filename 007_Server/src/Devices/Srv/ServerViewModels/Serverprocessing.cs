/*
 * Resolves save conflicts by asking whether to overwrite: yes reloads the originals and saves, no
 * resets the context. ServerGridViewModel exposes a grid to a remote client. AttachEvents, called
 * remotely, forwards grid requests to the client proxy, and Dispose detaches them. A layout
 * request blocks in a nested message frame until the client answers through SendLayout, which pops
 * that frame and stores the layout for the handler to return.
 */
using System.Data;
using RenriNex.Queries;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	public class PlatformItemConflictSolver : IItemConflictSolver
	{
		readonly IConflictSolverDialog dialog;

		public PlatformItemConflictSolver(IConflictSolverDialog dialog)
		{
			this.dialog = dialog;
		}
		public void Solve(ItemContext context)
		{
			if (dialog.AskOverwrite()) {
				context.LoadAllIntoOriginal();
				// Saves with ReadCommitted isolation after the originals have been reloaded.
				context.Save(IsolationLevel.ReadCommitted);
			} else {
				context.Reset();
			}
		}
	}

	[RenriNex.Remoting.Server.ServerInterfaceAttribute(typeof(IGridViewModel))]
	public class ServerGridViewModel : RenriNex.Remoting.Server.ServerReference, System.IDisposable
	{
		readonly IGridViewModel grid;
		/// <summary>
		/// Written by SendLayout and read by grid_LayoutRequested once the nested frame returns.
		/// </summary>
		GridLayout gridLayout;
		
		public ServerGridViewModel(RenriNex.Remoting.Server.ServerRepository repository, IGridViewModel grid, RenriNex.Remoting.Server.FetchingHint hint) : base(repository, grid)
		{
			this.grid = grid;
		}
		public void Dispose()
		{
			DetachEvents();
		}
		
		public override RenriNex.Remoting.ReferenceDefinition GetDefinition()
		{
			return new GridViewModelDefinition { Guid = Guid, ColumnDefinitions = grid.ColumnDefinitions, Layout = grid.Layout };
		}
		[RenriNex.Remoting.RemoteMethod]
		public void AttachEvents()
		{
			grid.LayoutRequested += grid_LayoutRequested;
			grid.ExpandAllGroupsRequested += grid_ExpandAllGroupsRequested;
			grid.BestFitRequested += grid_BestFitRequested;
			grid.ClearSelectionRequested += grid_ClearSelectionRequested;
		}
		public void DetachEvents()
		{
			grid.LayoutRequested -= grid_LayoutRequested;
			grid.ExpandAllGroupsRequested -= grid_ExpandAllGroupsRequested;
			grid.BestFitRequested -= grid_BestFitRequested;
			grid.ClearSelectionRequested -= grid_ClearSelectionRequested;
		}
		[RenriNex.Remoting.RemoteMethod]
		public void SendLayout(GridLayout layout)
		{
			gridLayout = layout;
			// Ends the nested frame pushed in grid_LayoutRequested, which lets that handler
			// continue.
			Repository.MessageQueue.PopFrame();
		}
		[RenriNex.Remoting.RemoteMethod]
		public void SendSelectedItems(object[] references)
		{
			// Each element is a ReferenceDefinition whose Guid finds a ServerItem in the
			// repository, and that item's Object is passed on as a ServerReference. Any other type
			// makes a cast throw.
			grid.SetSelectedItems(references.Select(reference => ((RenriNex.Remoting.Server.ServerReference)((RenriNex.Remoting.Server.ServerItem)Repository[((RenriNex.Remoting.ReferenceDefinition)reference).Guid]).Object)).ToArray());
		}
		void grid_ClearSelectionRequested(object sender, System.EventArgs e)
		{
			((dynamic)Proxy).RequestClearSelection();
		}
		void grid_BestFitRequested(object sender, System.EventArgs e)
		{
			((dynamic)Proxy).RequestBestFit();
		}
		void grid_ExpandAllGroupsRequested(object sender, System.EventArgs e)
		{
			((dynamic)Proxy).RequestExpandAllGroups();
		}
		void grid_LayoutRequested(object sender, System.ResultEventArgs<GridLayout> e)
		{
			// The counter goes up before the proxy call and back down after the nested frame ends.
			RenriNex.Remoting.Server.ServerDispatcher.Instance.SuppressMessagesIfReachable++;
			((dynamic)Proxy).RequestLayout();
			// Blocks here, processing messages, until SendLayout pops the frame.
			Repository.MessageQueue.PushFrame();
			RenriNex.Remoting.Server.ServerDispatcher.Instance.SuppressMessagesIfReachable--;
			// Without a stored layout, e.Result is left unchanged.
			if(gridLayout != null)
				e.Result = gridLayout;
		}
	}
}
