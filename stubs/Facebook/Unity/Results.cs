// Stand-in for the Facebook.Unity SDK's result interfaces; one class carries every result kind.
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public interface IAppInviteResult : IResult
    {
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
    }

    public interface IPayResult : IResult
    {
        long ErrorCode { get; }
    }

    internal class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IAppInviteResult, IAppLinkResult, IPayResult
    {
        private Result(string rawResult, string error, bool cancelled)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
            var parsed = rawResult == null ? null : Json.Deserialize(rawResult);
            ResultDictionary = parsed as IDictionary<string, object>;
        }

        public static Result Ok(object data) => new Result(Json.Serialize(data), null, false);
        public static Result Failed(string error) => new Result(null, error, false);
        public static Result Cancel() => new Result("{\"cancelled\":true}", null, true);

        public string Error { get; }
        public IDictionary<string, object> ResultDictionary { get; }
        public string RawResult { get; }
        public bool Cancelled { get; }
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
        public string PostId => Text("post_id") ?? Text("id");
        public string RequestID => Text("request");
        public IEnumerable<string> To { get; set; } = Array.Empty<string>();
        public string Url => Text("url");
        public long ErrorCode => Error == null ? 0 : 1;

        private string Text(string key) =>
            ResultDictionary != null && ResultDictionary.TryGetValue(key, out var value) ? value?.ToString() : null;
    }
}
