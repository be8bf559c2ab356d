// Stand-in for the Facebook.Unity SDK's delegates and enums used by the game.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }

    public enum TestLoginOutcome
    {
        Succeed,
        Fail,
        Cancel
    }
}
