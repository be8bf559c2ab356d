// Build scene 1: the app-wide services (audio, push, avatars, badges) and the loader that goes on
// to the first tutorial or the main menu.
using System;
using System.Linq;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Injection;
using Assets.Scripts.Notification;
using Assets.Scripts.Social;
using UnityEngine;
using static Player.SceneKit;

namespace Player
{
    public static class CommonScene
    {
        public const int BadgeCount = 76;

        public static void Build()
        {
            var installer = Context<CommonInstaller>();

            // Every clip type has its own blank clip at full volume (a missing type throws when played).
            var audio = Obj("AudioManager", null, typeof(AudioManager)).GetComponent<AudioManager>();
            audio.SkipSavingMasterVolume = true; // the master volume only fades (pause, game over, ads); not a setting
            Set(audio, "_audioClips", Enum.GetValues(typeof(AudioClipType)).Cast<AudioClipType>().ToDictionary(
                type => type, type => new AudioManager.AudioClipVolumePair(AudioClip.Create(type.ToString(), 44100, 1, 44100, false), 1f)));

            var oneSignal = Obj("OneSignalManager", null, typeof(OneSignalManager)).GetComponent<OneSignalManager>();
            Set(oneSignal, "_oneSignalAppId", "player-onesignal-app-id");
            Set(oneSignal, "_googleSenderId", "player-google-sender-id");

            Set(installer, "_audioManager", audio);
            Set(installer, "_oneSignalManager", oneSignal);
            Set(installer, "_facebookFriendsAvatarController",
                Obj("FacebookFriendsAvatarController", null, typeof(FacebookFriendsAvatarController)).GetComponent<FacebookFriendsAvatarController>());
            Set(installer, "_badges", Many(BadgeCount, i => (Sprite)Blank.Make(typeof(Sprite), "Badge" + i, null)));

            Obj("PostCommonLoadController", null, typeof(PostCommonLoadController));
            FillBlanks(audio.gameObject);
        }
    }
}
