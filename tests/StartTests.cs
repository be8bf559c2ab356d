/*
 * Starts the game through the test player and checks the first screens: a fresh start goes to the
 * tutorial and registers the device with the local test server, while a main-menu start keeps the
 * shared services and shows a guest user once an id arrives. Both tests require that the engine
 * logged no exceptions.
 */
using System.Collections.Generic;
using System.Net.Http;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Notification;
using Assets.Scripts.Social;
using Player;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    public class StartTests
    {
        /// <summary>
        /// Asks the test server whether this device's id is known; it blocks on the reply and only
        /// the status code counts, so RunUntil can poll it.
        /// </summary>
        private static bool ServerKnowsDevice()
        {
            using (var client = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "deviceUniqueId", SystemInfo.deviceUniqueIdentifier } });
                return client.PostAsync($"http://127.0.0.1:{Play.Server.Port}/user/checkUserExist", form).Result.IsSuccessStatusCode;
            }
        }

        [Fact]
        public void A_first_run_lands_in_the_tutorial_with_the_device_registered()
        {
            var session = Play.Start("Game");

            Assert.Equal(GameMode.Tutorial, ProjectContext.Instance.Container.Resolve<GameData>().GameMode.Value);
            // Registration comes after start, so the check is polled for up to 5 seconds.
            Assert.True(session.RunUntil(ServerKnowsDevice, 5f));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void A_later_run_lands_on_the_main_menu_with_the_common_services_kept()
        {
            var session = Play.StartAtMainMenu();

            var container = ProjectContext.Instance.Container;
            // Each shared service must still resolve from the project container once the menu is
            // up.
            Assert.True(container.Resolve<AudioManager>() != null);
            Assert.True(container.Resolve<OneSignalManager>() != null);
            Assert.True(container.Resolve<FacebookFriendsAvatarController>() != null);
            Assert.True(container.Resolve<Assets.Scripts.InternetConnection>() != null);
            // The user id arrives later and UserData may still be null, hence the null-conditional
            // read.
            Assert.True(session.RunUntil(() => container.Resolve<UserDataManager>().UserData?.userId != null, 5f));

            // The rendered text of the screen is searched for the scene, the guest name and both
            // buttons.
            var screen = ScreenView.Render();
            Assert.Contains("scene: MainMenu", screen);
            Assert.Contains("text UserName: Guest", screen);
            Assert.Contains("PlayButton", screen);
            Assert.Contains("NoAdsButton", screen);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
