/*
 * Checks that the config manager reads its GameConfig resource when built, exposing the ranking
 * frequency and the update result at once, while its load-completed event comes later as frames
 * are stepped.
 */
using Assets.Scripts.Helpers.Request;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rule the update prompt rests on: the update check.</summary>
    public class ServiceRulesTests
    {
        [Fact]
        public void The_update_check_compares_the_latest_version_with_the_running_one()
        {
            EngineLoop.Reset();
            // The newer version is marked not required, which must read as an optional update.
            Resources.Register("GameConfig", new TextAsset("{\"version\":\"1\",\"latest_version\":\"1.2.0\",\"required\":false,\"rankingUpdateFrequency\":5}"));
            var manager = new GameConfigManager();
            var loaded = 0;
            manager.LoadGameDataCompleted += (config, text) => loaded++;

            Assert.Equal(GameConfigManager.UpdateResult.Optional, manager.LatestUpdateResult);
            Assert.Equal(5, manager.gameConfig.rankingUpdateFrequency);
            // After three frames the event must have fired exactly once.
            for (var i = 0; i < 3; i++) EngineLoop.Step(1f / 60f);
            Assert.Equal(1, loaded);
        }
    }
}
