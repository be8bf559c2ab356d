/*
 * Turns the base request's raw callback into a typed one. When the request finishes,
 * OnRequestFinished reads the outcome through the HTTPResponse extensions and passes plain values
 * on. A null response, such as after a timeout, arrives as a failure with a server error.
 */
using System;
using Assets.Plugins.Raldadex.Extensions;
using Assets.Scripts.Helpers.Request.Common;
using BestHTTP;

namespace Assets.Plugins.Raldadex.CreaBestHTTP.Model
{
    /// <summary>
    /// CreaHttpRequest (same timeouts, SendRequest) whose callback gets the outcome already read
    /// from the response.
    /// </summary>
    public class CreaHTTPRequest : CreaHttpRequest
    {
        public delegate void CreaHTTPResponseDelegate(bool isSuccess, bool hasServerError, int errorCode, string responseData);

        public CreaHTTPRequest(Uri uri, HTTPMethods methodType, CreaHTTPResponseDelegate callback)
            : base(uri, methodType, (request, response) => OnRequestFinished(response, callback))
        {
        }

        private static void OnRequestFinished(HTTPResponse response, CreaHTTPResponseDelegate callback)
        {
            if (callback == null)
            {
                return;
            }

            // For a null response this passes false, true, -1 and null.
            callback(response.IsSuccessful(), response.HasServerError(), response.GetErrorCode(), response == null ? null : response.DataAsText);
        }
    }
}
