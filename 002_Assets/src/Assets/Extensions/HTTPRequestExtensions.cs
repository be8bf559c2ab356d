/*
 * Request extension that clears BestHTTP's shared CookieJar, so the cookies of every request are
 * dropped, not just this one's.
 */
using BestHTTP;
using BestHTTP.Cookies;

namespace Assets.Extensions
{
    public static class HTTPRequestExtensions
    {
        /// <summary>
        /// Removes all cookies
        /// </summary>
        public static void RemoveAllCookies(this HTTPRequest request)
        {
            CookieJar.Clear();
        }
    }
}
