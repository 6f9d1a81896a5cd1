/*
 * Base for server wrappers of remote objects. Each wrapper gets a new Guid and a proxy. It
 * registers with the repository unless the wrapped object reports IsDisposed as true, and it
 * unregisters when the object raises Disposed. Referers are held weakly. The two reachability
 * checks walk them breadth-first toward the repository's frame slots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace RenriNex.Remoting.Server
{
    public abstract class ServerReference: IRemoteObject, IDefinitionProvider
    {
        readonly Guid guid;
        readonly ServerRepository repository;
        readonly object obj;
        readonly object proxy;
        /// <summary>
        /// Holds the objects that refer to this one, weakly, so the link does not keep them alive.
        /// The reachability walks follow these links.
        /// </summary>
        readonly List<WeakReference> referers = new List<WeakReference>();
        
        public event EventHandler ObjectDisposed;

        public ServerReference(ServerRepository repository, object obj)
        {
            this.repository = repository;
            this.obj = obj;
            this.guid = Guid.NewGuid();
            this.proxy = new RemoteProxy(this, repository);
			// IsDisposed and Disposed are looked up by name through TypeDescriptor, so any type
			// exposing them takes part. An already disposed object is neither registered nor
			// watched.
			var isDisposedDescriptor = TypeDescriptor.GetProperties(obj.GetType()).Find("IsDisposed", false);
			if (isDisposedDescriptor == null || !(bool)isDisposedDescriptor.GetValue(obj))
			{
				repository.Add(this);
				repository.RegisterObject(this);
				var eventDescriptor = TypeDescriptor.GetEvents(obj.GetType()).Find("Disposed", false);
				if (eventDescriptor != null)
				{
					// The handler removes itself on its first call, so unregistration and
					// ObjectDisposed happen at most once.
					EventHandler handler = null;
					handler = new EventHandler((object sender, EventArgs e) =>
					{
						eventDescriptor.RemoveEventHandler(obj, handler);
						repository.Remove(this);
						repository.UnregisterObject(this);

						ObjectDisposed.InvokeSafe(this);
					});
					eventDescriptor.AddEventHandler(obj, handler);
				}
			}
        }

		~ServerReference()
		{
            repository.AddFinalizedGuid(guid);
		}
		
        public Guid Guid => guid;
        /// <summary>
        /// Returns the wrapper itself, not the wrapped object (which is Object), so the dispatcher
        /// reflects and invokes remote methods on the wrapper type.
        /// </summary>
        public object Reference => this;
        public ServerRepository Repository => repository;
        public object Proxy => proxy;
        public object Object => obj;
        public void AddReferer(object referer)
        {
            referers.Add(new WeakReference(referer));
        }
        public void RemoveReferer(object referer)
        {
            // Removes every entry whose target is the same instance as the given referer.
            referers.RemoveAll(wr => wr.Target == referer);
        }
        object IDefinitionProvider.GetDefinition()
        {
            return GetDefinition();
        }
        public abstract ReferenceDefinition GetDefinition();
        /// <summary>
        /// Walks breadth-first from this object through its referers and returns true on reaching
        /// the top frame slot. The visited set stops cycles. The as cast yields null for referers
        /// that are collected or not ServerReference. For example, if A is referred to by B and B
        /// is the top slot, the walk goes A, then B, and returns true.
        /// </summary>
        public bool IsUserReachable()
        {
            var sr = Repository.PeekFrameSlot();
            var visited = new HashSet<ServerReference>();
            var queue = new Queue<ServerReference>();
            queue.Enqueue(this);
            while (queue.Count > 0)
            {
                var srNext = queue.Dequeue();
                if (srNext == sr)
                    return true;
                if (!visited.Contains(srNext))
                {
                    visited.Add(srNext);
                    foreach (var weakRef in srNext.referers)
                    {
                        (weakRef.Target as ServerReference).Safe(srNext2 => queue.Enqueue(srNext2));
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same walk as IsUserReachable, but it succeeds on reaching any frame slot, not only the
        /// top one.
        /// </summary>
        public bool IsReachable()
        {
            var srs = Repository.GetFrameSlots();
            var visited = new HashSet<ServerReference>();
            var queue = new Queue<ServerReference>();
            queue.Enqueue(this);
            while (queue.Count > 0)
            {
                var sr = queue.Dequeue();
                if (srs.Any(fr => sr == fr))
                    return true;
                if (!visited.Contains(sr))
                {
                    visited.Add(sr);
                    foreach (var weakRef in sr.referers)
                    {
                        (weakRef.Target as ServerReference).Safe(srNext => queue.Enqueue(srNext));
                    }
                }
            }
            return false;
        }
    }
}
