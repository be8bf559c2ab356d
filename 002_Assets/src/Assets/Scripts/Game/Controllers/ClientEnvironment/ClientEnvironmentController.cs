using System;

namespace Assets.Scripts.Game.Controllers.ClientEnvironment
{
    /// <summary>
    /// Environment settings of this client. The game server address is read from the
    /// GAME_SERVER_URL environment variable on every access and falls back to the local server.
    /// </summary>
    public class ClientEnvironmentController
    {
        private const string ServerUrlVariable = "GAME_SERVER_URL";
        private const string LocalServerUrl = "http://127.0.0.1:5080";

        private static ClientEnvironmentController _instance;

        public static ClientEnvironmentController Instance
        {
            get { return _instance ?? (_instance = new ClientEnvironmentController()); }
        }

        public ClientEnvironments ClientEnvironment { get; private set; }

        public string ServerUrl
        {
            get { return Environment.GetEnvironmentVariable(ServerUrlVariable) ?? LocalServerUrl; }
        }

        /// <summary>
        /// Test ads everywhere but in Production.
        /// </summary>
        public bool ActivateTestAds
        {
            get { return ClientEnvironment != ClientEnvironments.Production; }
        }

        private ClientEnvironmentController()
        {
            ClientEnvironment = ClientEnvironments.Local;
        }
    }
}
