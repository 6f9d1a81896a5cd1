/*
 * Holds one process-wide HttpClient that uses the system proxy, exposed as both DefaultClient and
 * HttpClient, plus one shared WebRequestClient, all created once by the static constructor.
 */
using RenriNex.WebHelper;
using System.Net.Http;

namespace ValreRix.Desktop
{
  public class Http
  {
    static Http()
    {
      HttpClient = new HttpClient(new HttpClientHandler
      {
        Proxy = WebRequestFactory.GetSystemProxy(),
        UseProxy = true
      });

      WebRequestClient = new WebRequestClient();
    }

    public static HttpClient DefaultClient => HttpClient;

    public static HttpClient HttpClient { get; }

    public static WebRequestClient WebRequestClient { get; }
  }
}
