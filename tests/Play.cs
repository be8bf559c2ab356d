using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Levels;
using CodeStage.AntiCheat.ObscuredTypes;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game as the player does, on a fresh engine, a fresh device and fresh preferences,
    /// against one game server stand-in on a free loopback port.
    /// </summary>
    public static class Play
    {
        private static GameServer.Server _server;

        public static GameServer.Server Server
        {
            get
            {
                if (_server == null)
                {
                    _server = new GameServer.Server().Start(0);
                    Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + _server.Port);
                }
                return _server;
            }
        }

        /// <summary>A new device with nothing stored; setup may store preferences before the start.</summary>
        public static void NewDevice(Action setup = null)
        {
            _ = Server;
            NewProcess();
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
            SystemInfo.deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
            Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
            // The server announces the config the game ships.
            Environment.SetEnvironmentVariable("GAME_CONFIG_FILE", null);
            setup?.Invoke();
        }

        /// <summary>A new run is a new process: no objects, and the game's static events hold no listeners of earlier runs.</summary>
        private static void NewProcess()
        {
            EngineLoop.Reset();
            foreach (var type in typeof(GameController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral) field.SetValue(null, null);
        }

        /// <summary>The same device started again: the preferences kept in the file, a new process; beforeCommon runs once Loader is built.</summary>
        public static Session Relaunch(string scene = "MainMenu", Action beforeCommon = null)
        {
            var path = PlayerPrefs.FilePath;
            NewProcess();
            var session = new Session();
            session.Boot();
            PlayerPrefs.FilePath = path;
            beforeCommon?.Invoke();
            Assert.True(session.RunUntil(() => session.ActiveScene == scene, 30f), "never reached " + scene + ", at " + session.ActiveScene);
            session.Wait(1f);
            return session;
        }

        /// <summary>Boots the player and runs until the given scene is up and its loading has ended.</summary>
        public static Session Start(string scene, Action setup = null, float maxSeconds = 30f)
        {
            NewDevice(setup);
            var session = new Session();
            session.Boot();
            Assert.True(session.RunUntil(() => session.ActiveScene == scene, maxSeconds), "never reached " + scene + ", at " + session.ActiveScene);
            session.Wait(1f);
            return session;
        }

        /// <summary>A returning player past both tutorials who has accepted the user agreement.</summary>
        public static Session StartAtMainMenu(Action setup = null) =>
            Start("MainMenu", () =>
            {
                ObscuredPrefs.SetBool("BasicTutorialCompleted", true);
                ObscuredPrefs.SetBool("BlockedBlockTutorialCompleted", true);
                ObscuredPrefs.SetInt("UserAgreementAccepted", 1);
                setup?.Invoke();
            });

        /// <summary>Play from the main menu, up to the first falling piece.</summary>
        public static Session StartGame(Action setup = null)
        {
            var session = StartAtMainMenu(setup);
            Assert.Null(session.Click("PlayButton"));
            Assert.True(session.RunUntil(() => session.ActiveScene == "Game", 10f));
            Assert.True(session.RunUntil(() => Level != null && Level.Faller != null && Level.Faller.Blocks.Count > 0, 5f));
            return session;
        }

        public static LevelManager Level => UnityEngine.Object.FindObjectOfType<LevelManager>();

        public static T Resolve<T>() => Zenject.ProjectContext.Instance.Container.Resolve<T>();

        /// <summary>Taps, as a finger would, every empty cell below the faller that its landing leaves open, so its rows fill.</summary>
        public static void FillUnderFaller(Session session)
        {
            var faller = Level.Faller.Blocks.Select(b => b.Coordinate).ToList();
            for (var x = 0; x < Level.Grid.Dimensions.x; x++)
            {
                var height = faller.Count(c => c.x == x);
                for (var y = 0; y < 3 - height; y++)
                    if (!Level.Grid[x, y].Enabled) Assert.Null(session.Tap(x, y));
            }
        }
    }
}
