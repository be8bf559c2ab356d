using System;
using Assets.Plugins.Raldadex.CreaBestHTTP.Model;
using Assets.Scripts.Dto;
using Assets.Scripts.Helpers.Request.Common;
using Assets.Scripts.Helpers.Util;
using BestHTTP;
using Data.Dto;
using LitJson;
using UnityEngine;

namespace Assets.Scripts.Helpers.Request
{
    /// <summary>
    /// Starts from the game config shipped in Resources, asks the game server for the current one
    /// and compares its latest version with the running build. LoadGameDataCompleted is raised once
    /// the server has answered, or has failed to (the shipped copy is kept then).
    /// </summary>
    public class GameConfigManager
    {
        private const string GameConfigResource = "GameConfig";

        public enum UpdateResult
        {
            None,
            Optional,
            Required
        }

        public event Action<GameConfig, string> LoadGameDataCompleted;

        public GameConfig gameConfig { get; private set; }

        public LatestVersion LatestVersion { get; private set; }

        public UpdateResult LatestUpdateResult { get; private set; }

        public GameConfigManager()
        {
            var gameConfigText = Resources.Load<TextAsset>(GameConfigResource).text;
            Load(gameConfigText);

            new CreaHTTPRequest(new Uri(ConnectionController.GetGameDataFile), HTTPMethods.Post, (isSuccess, hasServerError, errorCode, responseData) =>
            {
                if (isSuccess)
                {
                    gameConfigText = responseData;
                    Load(gameConfigText);
                }

                LoadGameDataCompleted.SafeInvoke(gameConfig, gameConfigText);
            }).SendRequest();
        }

        private void Load(string gameConfigText)
        {
            gameConfig = JsonMapper.ToObject<GameConfig>(gameConfigText);

            LatestVersion = new LatestVersion
            {
                android_version = gameConfig.latest_version,
                ios_version = gameConfig.latest_version
            };

            if (new Version(gameConfig.latest_version) > new Version(Application.version))
            {
                LatestUpdateResult = gameConfig.required ? UpdateResult.Required : UpdateResult.Optional;
            }
            else
            {
                LatestUpdateResult = UpdateResult.None;
            }
        }
    }
}
