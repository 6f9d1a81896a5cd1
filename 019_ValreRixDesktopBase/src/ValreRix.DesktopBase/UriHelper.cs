/*
 * URI extensions placed in the System namespace: reading query parameters and the path, and
 * building a URI from a path and escaped parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System
{
  public static class UriHelper
  {
    public static Dictionary<String, String> ParseQueryString(this Uri uri)
    {
      // Matches key=value pairs after ? or &, so "?a=1&b=x%20y" gives a=1 and b="x y"; pairs
      // without = are skipped, and a repeated key makes ToDictionary throw.
      return System.Text.RegularExpressions.Regex.Matches(uri.OriginalString, @"[\?&](([^&=]+)=([^&=#]*))", System.Text.RegularExpressions.RegexOptions.Compiled)
        .Cast<System.Text.RegularExpressions.Match>().ToDictionary(
            m => Uri.UnescapeDataString(m.Groups[2].Value),
                  m => Uri.UnescapeDataString(m.Groups[3].Value)
        );
    }

    public static String ParsePath(this Uri uri)
    {
      // Drops the leading slash, so "/desktop/x" becomes "desktop/x".
      return uri.LocalPath.Substring(1);
    }

    public static Uri FormatPathQueryString(this Uri uriBase, String path, Dictionary<String, String> uriParams = null)
    {
      if (uriParams == null)
      {
        uriParams = new Dictionary<String, String>();
      }

      // Only values are escaped, so {Token: "a b"} with "/api/x" becomes "/api/x?Token=a%20b".
      var query = String.Join("&", uriParams.Keys.Select(key => $"{key}={Uri.EscapeDataString(uriParams[key])}"));

      if (uriParams.Count > 0)
      {
        return new Uri(uriBase, $"{path}?{query}");
      }
      else
      {
        return new Uri(uriBase, path);
      }
    }
  }
}
