/*
 * Hosts a graph of workflow nodes inside a parent navigation context and shows one node at a time
 * as its Content. Nodes and their optional edge types are registered first, then Start records the
 * root type and instantiates the node named in the current bookmark. After that, the handler
 * attached to the parent's Navigating event turns matching bookmarks into node switches. Node URLs
 * are nested as a GraphWorkflowArgs argument of this workflow's own bookmark, and the owner's
 * IUrlService makes them absolute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using RenriNex.ViewModels;
using log4net;

namespace RenriNex.ValreRix.Platform
{
	public class GraphWorkflow : ContentViewModel<WorkflowContextViewModel>, IWorkflowDescriptionProvider, IUrlService
	{
		#region Private static fields

		private static readonly ILog log = LogManager.GetLogger(typeof(GraphWorkflow));

		#endregion

		#region Private instance fields

		private readonly INavigationService parentNavigationContext;

		private System.Type rootWorkflow;
		/// <summary>
		/// Registered node types; CreateNodeInstance and GetAbsoluteUrl check membership here.
		/// </summary>
		private readonly List<Type> nodes = new List<Type>();
		/// <summary>
		/// Maps a node type to the IGraphEdges type registered in that node's context.
		/// </summary>
		private readonly Dictionary<Type, Type> edges = new Dictionary<Type, Type>();
		private readonly List<WorkflowDescription> workflowDescriptions = new List<WorkflowDescription>();
		/// <summary>
		/// Bookmark of the node shown before the current one, set when a node is replaced.
		/// </summary>
		private Bookmark bookmarkPrevious;
		/// <summary>
		/// Kept so OnDisposed can detach the same delegate.
		/// </summary>
		private readonly EventHandler<BookmarkCancelEventArgs> navigating;

		#endregion

        #region Constructors

		public GraphWorkflow(ViewModel owner, string waitMessage = null)
			: base(owner)
		{
			// Registered before any node exists, so node contexts resolve URLs through this graph.
			RegisterInstance<IUrlService>(this);
			parentNavigationContext = Resolve<INavigationService>();
			parentNavigationContext.Navigating += navigating = delegate(object sender, BookmarkCancelEventArgs e)
				{
					// A node bookmark is built only when the incoming bookmark equals this
					// workflow's bookmark with the GraphWorkflowArgs removed. Its node is read
					// from that argument.
					Bookmark bookmarkNode = (e.Bookmark != null && Resolve<Bookmark>().RemoveArgs(typeof(GraphWorkflowArgs)).ToString() == e.Bookmark.RemoveArgs(typeof(GraphWorkflowArgs)).ToString()) ? Bookmark.FromUrl(this, e.Bookmark.GetArgs<GraphWorkflowArgs>().Node) : null;
					if (Content == null)
					{
						if (bookmarkNode != null)
						{
							CreateNodeInstance(bookmarkNode);
							e.Instantiated = true;
						}
						else
						{
							// Wenn die Navigation nicht geht und noch kein Node da ist, dann ist es nicht unsere Aufgabe
						}
					}
					else
					{
						if (bookmarkNode != null)
						{
							// The current node decides first: a cancel is passed up, and a
							// navigation it handled itself counts as instantiated. Otherwise this
							// graph swaps in the target node.
							Content.Navigate(bookmarkNode, e.CheckOnly, delegate(bool cancel, bool instantiated)
							{
								// false -> unser Node konnte nicht instantiiert werden
								if (cancel)
								{
									e.Cancel = true;
								}
								else if (instantiated)
								{
									e.Instantiated = true;
								}
								else
								{
									CreateNodeInstance(bookmarkNode);
									e.Instantiated = true;
								}
							});
						}
						else
						{
							// Navigation targets something else, but the current node may still
							// veto it.
							Content.Navigate(null, e.CheckOnly, delegate(bool cancel, bool instantiated)
							{
								if (cancel)
								{
									e.Cancel = true;
								}
							});
						}
					}
				};
		}

		#endregion

		#region Public methods

		public void AddNode<T, TEdges>(params Type[] genericWorkflowDefinitions) where TEdges : IGraphEdges
		{
			AddNode<T>(genericWorkflowDefinitions);
			// Dictionary.Add throws if T already has edges.
			edges.Add(typeof(T), typeof(TEdges));
		}

		public void AddNode<T>(params Type[] genericWorkflowDefinitions)
		{
			this.nodes.Add(typeof(T));
			this.workflowDescriptions.Add(new WorkflowDescription(typeof(T), new WorkflowAttribute(genericWorkflowDefinitions)));
		}

		public void AddNodeRedirected<T, TRedirected, TEdges>() where TEdges : IGraphEdges
		{
			AddNodeRedirected<T, TRedirected>();
			edges.Add(typeof(T), typeof(TEdges));
		}

		public void AddNodeRedirected<T, TRedirected>()
		{
			this.nodes.Add(typeof(T));
			// The node is described by an attribute naming TRedirected rather than by generic
			// definitions.
			this.workflowDescriptions.Add(new WorkflowDescription(typeof(T), new GraphNodeRedirectedWorkflowAttribute(typeof(TRedirected))));
		}

		public void Start<T>()
		{
			rootWorkflow = typeof(T);
			// The first node comes from the Node argument of the current bookmark.
			CreateNodeInstance(Bookmark.FromUrl(this, Resolve<Bookmark>().GetArgs<GraphWorkflowArgs>().Node));
		}

		public bool ShutdownToParent { get; set; }

		#endregion

		#region IWorkflowDescriptionProvider Members

		public IEnumerable<WorkflowDescription> WorkflowDescriptions
		{
			get { return this.workflowDescriptions; }
		}

		public Type RootWorkflow
		{
			get { return rootWorkflow; }
		}
		#endregion

		#region IUrlService Members

		public string GetAbsoluteUrl(string url)
		{
			// The node URL goes into a fresh GraphWorkflowArgs on this workflow's bookmark,
			// replacing any existing one, and the owner makes that absolute.
			return Owner.Resolve<IUrlService>().GetAbsoluteUrl(Resolve<Bookmark>().RemoveArgs(typeof(GraphWorkflowArgs)).AddArgs(new GraphWorkflowArgs { Node = url }).ToString());
		}

		public string GetAbsoluteUrl(Type typeWorkflow, IWorkflowArgs args)
		{
			// Types not registered as nodes are resolved by the owner's URL service.
			if (nodes.Contains(typeWorkflow))
			{
				return GetAbsoluteUrl(new Bookmark(this, typeWorkflow, args).ToString());
			}
			else
			{
				return Owner.Resolve<IUrlService>().GetAbsoluteUrl(typeWorkflow, args);
			}
		}

		public string GetPreviousUrl()
		{
			// ShutdownToParent takes precedence over the remembered node.
			if (ShutdownToParent)
			{
				return Owner.Resolve<IUrlService>().GetPreviousUrl();
			}
			else if (bookmarkPrevious != null)
			{
				return GetAbsoluteUrl(bookmarkPrevious.ToString());
			}
			else
			{
				// With no previous node, the URL is built from a bookmark made from a null URL.
				return GetAbsoluteUrl(Bookmark.FromUrl(this, null).ToString());
			}
		}

		#endregion

		protected override void OnDisposed()
		{
			// Detaches from the parent so later navigations no longer reach this instance.
			parentNavigationContext.Navigating -= navigating;
			base.OnDisposed();
		}

		#region Private methods

		private void CreateNodeInstance(Bookmark bookmark)
		{
			log.Debug(string.Format("*** CreateNodeInstance ({0}): {1}", GetType().Name, bookmark.ToString()));

			if (Content != null)
			{
				// Saved before disposal so GetPreviousUrl can return it.
				bookmarkPrevious = Content.Bookmark;
				Content.Dispose();
			}

			// Only registered node types get a new context.
			if (nodes.Contains(bookmark.Description.Type))
			{
				Content = new WorkflowContextViewModel(this, Resolve<IHistoryService>(), this, Owner.Resolve<IUrlService>(), bookmark);
				if (edges.ContainsKey(bookmark.Description.Type))
				{
					// The edges type is resolved from the new node's context and registered there
					// as IGraphEdges.
					Content.RegisterInstance<IGraphEdges>((IGraphEdges)Content.Resolve(edges[bookmark.Description.Type]));
				}
			}
		}

		#endregion

	}
}
