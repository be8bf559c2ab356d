namespace Raldadex.Analytics
{
    /// <summary>
    /// Events common to every game; the member name is the logged event name.
    /// </summary>
    public enum GenericAnalyticEvent
    {
        start,
        end,
        ad_video_impression,
        ad_traffic,
        resume,
        screen,
        tutorial_start,
        tutorial_step,
        tutorial_complete,
        level_up
    }
}
