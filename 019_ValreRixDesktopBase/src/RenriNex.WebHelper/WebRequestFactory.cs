/*
 * Builds web requests and clients with a proxy from static settings, read anew on each call, so
 * set them first.
 */
using System;
using System.Net;

namespace RenriNex.WebHelper
{
    public static class WebRequestFactory
    {
        public static string ProxyUserName;
        public static string ProxyPassword;
        public static string ProxyServer;
        public static int ProxyPort;

        public static IWebProxy GetSystemProxy()
        {
            IWebProxy proxy;

            // No configured server falls back to the system proxy; ProxyPort only applies
            // otherwise.
            if (string.IsNullOrEmpty(ProxyServer))
            {
                proxy = WebRequest.GetSystemWebProxy();
            }
            else
            {
                proxy = new WebProxy(ProxyServer, ProxyPort);
            }

            // Every proxy gets credentials, even if user name and password are null.
            proxy.Credentials = new NetworkCredential(ProxyUserName, ProxyPassword);
            return proxy;
        }

        public static HttpWebRequest CreateWebRequest(Uri source)
        {
            return CreateWebRequest(source.ToString());
        }

        public static HttpWebRequest CreateWebRequest(string source)
        {
            var request = (HttpWebRequest) WebRequest.Create(source);
            request.Proxy = GetSystemProxy();
            // After one successful authentication, later requests to the same Uri send credentials
            // without first awaiting a challenge.
            request.PreAuthenticate = true;
            return request;
        }

        public static WebClient CreateWebClient()
        {
            return new WebClient {Proxy = GetSystemProxy()};
        }
    }
}
