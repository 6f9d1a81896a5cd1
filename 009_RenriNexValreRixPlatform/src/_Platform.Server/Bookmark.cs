using RenriNex.ValreRix.Platform;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Platform
{
  public class Bookmark
  {
    private readonly IWorkflowDescriptionProvider platform;
    private readonly Uri uri;
    private static readonly Uri uriBase = new Uri("fs://");

    public static Bookmark FromUrl(IWorkflowDescriptionProvider platform, string url = null)
    {
      if (url == null)
      {
        return new Bookmark(platform, platform.RootWorkflow, null);
      }
      else
      {
        return new Bookmark(platform, new Uri(uriBase, url));
      }
    }

    private Bookmark(IWorkflowDescriptionProvider platform, Uri uri)
    {
      this.platform = platform;
      this.uri = uri;
      if (Description == null)
        throw new ArgumentException(string.Format("CommandLineOption StartUrl: Workflow nicht gefunden: {0}", WorkflowName));
    }

    /// <summary>
    /// Looks up the name of the first description whose Type matches. First throws
    /// InvalidOperationException when no description has that type.
    /// </summary>
    public Bookmark(IWorkflowDescriptionProvider platform, Type workflowType, IWorkflowArgs args = null)
      : this(platform, platform.WorkflowDescriptions.First(d => d.Type == workflowType).Name, args)
    { }

    public Bookmark(IWorkflowDescriptionProvider platform, string workflowName, IWorkflowArgs args = null)
    {
      this.platform = platform;

      Dictionary<string, string> dict = new Dictionary<string, string>();
      if (args != null)
        dict.AddObject(args);

      uri = uriBase.FormatPathQueryString(workflowName, dict);
    }

    public IWorkflowDescriptionProvider Platform => platform;

    /// <summary>
    /// An unknown workflow name falls back to a description built for NotFoundViewModel instead of
    /// returning null.
    /// </summary>
    public WorkflowDescription Description => platform.WorkflowDescriptions.FirstOrDefault(wd => wd.Name == WorkflowName) ?? new WorkflowDescription(typeof(NotFoundViewModel));

    public override string ToString()
    {
      // PathAndQuery starts with a slash. Dropping the first character leaves just the workflow
      // name and the query.
      return uri.PathAndQuery.Substring(1);
    }

    public IWorkflowArgs GetArgs(Type typeArgs)
    {
      return (IWorkflowArgs)uri.ParseQueryString().ToObject(typeArgs);
    }

    public T GetArgs<T>() where T : IWorkflowArgs
    {
      return (T)GetArgs(typeof(T));
    }

    /// <summary>
    /// Merges the new args into the current query values and rebuilds the URI, keeping the same
    /// workflow name.
    /// </summary>
    public Bookmark AddArgs(IWorkflowArgs args)
    {
      return new Bookmark(platform, uriBase.FormatPathQueryString(WorkflowName, uri.ParseQueryString().AddObject(args)));
    }

    public Bookmark RemoveArgs(Type typeArgs)
    {
      return new Bookmark(platform, uriBase.FormatPathQueryString(WorkflowName, uri.ParseQueryString().RemoveType(typeArgs)));
    }

    private string WorkflowName => uri.ParsePath();

    public override bool Equals(object obj)
    {
      // Compares URIs, so bookmarks with the same workflow and the same query text are equal.
      // GetHashCode uses the same URI to stay consistent with this.
      return obj is Bookmark other && other.uri == uri;
    }

    public override int GetHashCode()
    {
      return uri.GetHashCode();
    }
  }
}
