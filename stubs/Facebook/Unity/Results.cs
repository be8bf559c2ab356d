// Stand-in for the Facebook.Unity SDK's result interfaces; one class carries every result kind.
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Unlike the SDK's IResult, this has no ResultDictionary or ErrorDictionary, so callers must
    /// parse RawResult themselves.
    /// </summary>
    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IShareResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    public interface IAppLinkResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    internal class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IAppInviteResult, IAppLinkResult, IPayResult
    {
        private Result(string rawResult, string error, bool cancelled)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
        }

        public static Result Ok(object data) => new Result(Json.Serialize(data), null, false);
        public static Result Failed(string error) => new Result(null, error, false);
        public static Result Cancel() => new Result("{\"cancelled\":true}", null, true);

        public string Error { get; }
        public string RawResult { get; }
        public bool Cancelled { get; }
        public Texture2D Texture { get; set; }
    }
}
