/*
 * Mirrors a history object to the client. Push, replace, pop, commit and rollback requests are
 * forwarded through the proxy, with entries sent in dictionary form. The client's browse requests
 * come back through RequestPerformBrowseTo. At the end of a batch, the dirty flag is sent to the
 * client.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.Remoting.Server
{
  [ServerInterface(typeof(IHistory))]
  public class ServerHistory : ServerReference, IBatchable
  {
    private readonly IHistory root;

    public ServerHistory(ServerRepository repository, IHistory root, FetchingHint hint)
      : base(repository, root)
    {
      this.root = root;

      root.HistoryReplaceRequested += (object sender, ValueEventArgs<HistoryEntry> e) =>
      {
        dynamic proxy = this.Proxy;
        proxy.RequestHistoryReplace(e.Value.ToDictionary());
      };
      root.HistoryPushRequested += (object sender, ValueEventArgs<HistoryEntry> e) =>
      {
        dynamic proxy = this.Proxy;
        proxy.RequestHistoryPush(e.Value.ToDictionary());
      };
      root.HistoryPopRequested += (object sender, EventArgs e) =>
      {
        dynamic proxy = this.Proxy;
        proxy.RequestHistoryPop();
      };
      root.HistoryCommitRequested += (object sender, EventArgs e) =>
      {
        dynamic proxy = this.Proxy;
        proxy.RequestHistoryCommit();
      };
      root.HistoryRollbackRequested += (object sender, EventArgs e) =>
      {
        dynamic proxy = this.Proxy;
        proxy.RequestHistoryRollback();
      };
    }

    public override ReferenceDefinition GetDefinition()
    {
      return new HistoryDefinition { Guid = Guid };
    }

    [RemoteMethod]
    public void RequestPerformBrowseTo(Dictionary<string, string> args)
    {
      // A dictionary without the url key gives an entry whose Url is null.
      root.PerformBrowseTo(HistoryEntry.FromArgs(args));
    }

    void IBatchable.BeginBatch()
    {}

    /// <summary>
    /// Sends IsDirty once per batch instead of on each change; BeginBatch needs no setup.
    /// </summary>
    void IBatchable.EndBatch()
    {
      dynamic proxy = this.Proxy;
      proxy.SetIsDirty(root.IsDirty);
    }
  }
}
