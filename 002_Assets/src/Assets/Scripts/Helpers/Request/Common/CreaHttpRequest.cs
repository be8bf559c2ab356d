/*
 * Wraps the BestHTTP HTTPRequest so that requests sent through SendRequest get fixed short
 * timeouts. The constructors only forward their arguments to the matching base overloads. Timeouts
 * are set at send time, not at construction, so calling the base Send directly keeps the library's
 * own timeouts.
 */
using System;
using Assets.Extensions;
using BestHTTP;

namespace Assets.Scripts.Helpers.Request.Common
{
    public class CreaHttpRequest : HTTPRequest
    {
        /// <summary>
        /// Both values are in whole seconds; see how SendRequest builds them into TimeSpans.
        /// </summary>
        private const int CONNECT_TIMEOUT = 2;
        private const int TIMEOUT = 5;

        public CreaHttpRequest(Uri uri)
            : base(uri)
        {
        }

        public CreaHttpRequest(Uri uri, OnRequestFinishedDelegate callback)
            : base(uri, callback)
        {
        }

        public CreaHttpRequest (Uri uri, bool isKeepAlive, OnRequestFinishedDelegate callback)
            : base(uri, isKeepAlive, callback)
        {
        }

        public CreaHttpRequest(Uri uri, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
            : base(uri, isKeepAlive, disableCache, callback)
        {
        }

        public CreaHttpRequest(Uri uri, HTTPMethods methodType)
            : base(uri, methodType)
        {
        }

        public CreaHttpRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
            : base(uri, methodType, callback)
        {
        }

        public CreaHttpRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, OnRequestFinishedDelegate callback)
            : base(uri, methodType, isKeepAlive, callback)
        {
        }

        public CreaHttpRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
            : base(uri, methodType, isKeepAlive, disableCache, callback)
        {
        }

        public void SendRequest()
        {
            // TimeSpan(days, hours, minutes, seconds) gives 2 seconds to connect and 5 seconds
            // overall. These are assigned just before Send, so any timeout a caller set earlier is
            // replaced.
            ConnectTimeout = new TimeSpan(0, 0, 0, CONNECT_TIMEOUT);
            Timeout = new TimeSpan(0, 0, 0, TIMEOUT);

            Send();
        }
        
        /// <summary>
        /// Removes all cookies
        /// </summary>
        public void RemoveCookies()
        {
            this.RemoveAllCookies();
        }
    }
}
