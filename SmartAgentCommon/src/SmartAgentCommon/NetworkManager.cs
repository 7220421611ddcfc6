using System;

namespace SmartAgentCommon
{
    public static class NetworkManager
    {
        /// <summary>
        /// True for an absolute http or https URL; a relative one is meant to follow RemoteHost.
        /// </summary>
        public static bool isACorrectURL(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
