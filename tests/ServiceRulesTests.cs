using System;
using Assets.Plugins.Raldadex.Extensions;
using Assets.Scripts.Helpers.Request;
using Assets.Scripts.Helpers.Request.Server;
using BestHTTP;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules the server jobs rest on: how an answer reads, and the update check.</summary>
    public class ServiceRulesTests
    {
        private static (bool success, bool serverError, int code) Answer(Action<OnRequestFinishedDelegate> send)
        {
            (bool, bool, int)? result = null;
            send((request, response) => result = (response.IsSuccessful(), response.HasServerError(), response.GetErrorCode()));
            for (var i = 0; i < 600 && result == null; i++) EngineLoop.Step(1f / 60f);
            Assert.NotNull(result);
            return result.Value;
        }

        [Fact]
        public void Answers_read_as_success_client_error_or_server_error()
        {
            Play.NewDevice();
            var device = SystemInfo.deviceUniqueIdentifier;

            Assert.Equal((false, false, 210), Answer(done => UserRequestHelper.CheckUserExist(device, done)));
            Assert.Equal((true, false, 0), Answer(done => UserRequestHelper.RegisterUser(device, "", done)));
            Assert.Equal((false, false, 100), Answer(done => UserRequestHelper.LoginUser("no-such-user", device, true, done)));
            Assert.Equal((true, false, 1), Answer(done => UserRequestHelper.DeleteUser("no-such-user", done)));

            var url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            try
            {
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1");
                Assert.Equal((false, true, -1), Answer(done => UserRequestHelper.CheckUserExist(device, done)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
            }
        }

        [Theory]
        [InlineData("1.0.0", false, GameConfigManager.UpdateResult.None)]
        [InlineData("1.2.0", false, GameConfigManager.UpdateResult.Optional)]
        [InlineData("2.0.0", true, GameConfigManager.UpdateResult.Required)]
        public void The_update_check_compares_the_latest_version_with_the_running_one(string latest, bool required, GameConfigManager.UpdateResult expected)
        {
            EngineLoop.Reset();
            Resources.Register("GameConfig", new TextAsset(
                "{\"version\":\"1\",\"latest_version\":\"" + latest + "\",\"required\":" + (required ? "true" : "false") + ",\"rankingUpdateFrequency\":5}"));
            var manager = new GameConfigManager();
            var loaded = 0;
            manager.LoadGameDataCompleted += (config, text) => loaded++;

            Assert.Equal(expected, manager.LatestUpdateResult);
            Assert.Equal(5, manager.gameConfig.rankingUpdateFrequency);
            for (var i = 0; i < 3; i++) EngineLoop.Step(1f / 60f);
            Assert.Equal(1, loaded);
        }
    }
}
