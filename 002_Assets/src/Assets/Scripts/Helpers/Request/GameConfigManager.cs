using System;
using Assets.Scripts.Dto;
using Assets.Scripts.Helpers.Util;
using Data.Dto;
using LitJson;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Helpers.Request
{
    /// <summary>
    /// Loads the game config shipped in Resources and compares its latest version with the running
    /// build. LoadGameDataCompleted is raised on the next frame, after the services that are built
    /// with this one have subscribed.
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

            Observable.NextFrame().Subscribe(_ => LoadGameDataCompleted.SafeInvoke(gameConfig, gameConfigText));
        }
    }
}
