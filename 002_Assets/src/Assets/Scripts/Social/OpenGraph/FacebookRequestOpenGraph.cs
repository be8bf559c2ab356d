/*
 * Holds the name, description and Open Graph info of one app request.
 */
namespace Assets.Scripts.Social.OpenGraph
{
    public class FacebookRequestOpenGraph
    {
        public string RequestName { get; set; }
        public string RequestDesc { get; set; }
        public OpenGraphObjectInfo FacebookAction { get; set; }
    }
}
