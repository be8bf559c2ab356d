/*
 * Pairs a client environment with the master server URL; the parameterless constructor leaves both
 * at their defaults.
 */
namespace Assets.Scripts.Game.Models.Data.UrlAddress
{
    public class UrlAddresses
    {
        public ClientEnvironments ClientEnvironment { get; set; }
        public string MasterServerUrl { get; set; }
        
        public UrlAddresses() { }
        public UrlAddresses(ClientEnvironments clientEnvironment, string masterServerUrl)
        {
            ClientEnvironment = clientEnvironment;
            MasterServerUrl = masterServerUrl;
        }
    }
}
