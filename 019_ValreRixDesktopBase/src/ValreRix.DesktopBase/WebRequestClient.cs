/*
 * Thin HTTP client that creates a fresh WebRequest for each call through WebRequestFactory and
 * hands it to the WebRequestHelper extensions.
 */
using RenriNex.WebHelper;
using log4net;
using System;
using System.Threading.Tasks;

namespace ValreRix.Desktop
{
  public class WebRequestClient
  {
    public Task<String> GetStringAsync(Uri uri)
    {
      return WebRequestHelper.GetAsync(WebRequestFactory.CreateWebRequest(uri));
    }

    public Task<String> PostStringAsync(Uri uri, String body = "")
    {
      return WebRequestHelper.PostAsync(WebRequestFactory.CreateWebRequest(uri), body);
    }

    public Task<String> PutStringAsync(Uri uri, String body = "")
    {
      return WebRequestHelper.PutAsync(WebRequestFactory.CreateWebRequest(uri), body);
    }

    /// <summary>
    /// Blocking counterpart of PostStringAsync; it returns only once the response text is
    /// available.
    /// </summary>
    public String PostString(Uri uri, String body = "")
    {
      return WebRequestHelper.Post(WebRequestFactory.CreateWebRequest(uri), body);
    }
  }
}
