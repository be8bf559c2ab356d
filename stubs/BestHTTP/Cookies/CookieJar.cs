// Stand-in for BestHTTP.Cookies.CookieJar: the cookie store shared by every request.
using System;
using System.Net;

namespace BestHTTP.Cookies
{
    public static class CookieJar
    {
        private static readonly object Gate = new object();
        private static CookieContainer _container = new CookieContainer();

        public static void Clear()
        {
            lock (Gate) _container = new CookieContainer();
        }

        internal static string GetHeader(Uri uri)
        {
            lock (Gate) return _container.GetCookieHeader(uri);
        }

        internal static void Store(Uri uri, string setCookieHeader)
        {
            lock (Gate)
            {
                try { _container.SetCookies(uri, setCookieHeader); }
                catch (CookieException) { }
            }
        }
    }
}
