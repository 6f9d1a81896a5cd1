/*
 * Wraps one history URL and converts it to and from the string dictionary form exchanged with the
 * client, using the key "url". A dictionary without that key yields an entry whose Url is null.
 */
using System.Collections.Generic;

namespace RenriNex.Remoting
{
  public class HistoryEntry
  {
    const string PropNameUrl = "url";

    public static HistoryEntry FromArgs(Dictionary<string, string> args)
    {
      return new HistoryEntry(
          args.ContainsKey(PropNameUrl) ? args[PropNameUrl] : null
          );
    }

    /// <summary>
    /// Turns every value into a string so the string overload can pick out the URL; other keys are
    /// copied but ignored there.
    /// </summary>
    public static HistoryEntry FromArgs(Dictionary<string, object> argsIn)
    {
      var args = new Dictionary<string, string>();
      foreach (var prop in argsIn.Keys)
      {
        args.Add(prop, argsIn[prop].ToString());
      }

      return FromArgs(args);
    }

    private readonly string url;

    public HistoryEntry(string url)
    {
      this.url = url;
    }

    public string Url
    {
      get { return url; }
    }

    public Dictionary<string, string> ToDictionary()
    {
      return new Dictionary<string, string>() { { PropNameUrl, url } };
    }
  }
}
