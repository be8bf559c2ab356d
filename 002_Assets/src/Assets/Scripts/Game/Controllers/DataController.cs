/*
 * Requests a user-data sync when a game ends or restarts, and when the player moves from the game
 * scene back to the main menu. The constructor stores the injected managers and data objects. It
 * then attaches one handler to both static GameOver and GameRestart and another to the
 * scene-change event. Both handlers only log a message and call SyncUserData on the user data
 * manager.
 */
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views;
using Assets.Scripts.Helpers.Request;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Social;
using Raldadex.Analytics;
using UnityEngine;

namespace Assets.Scripts.Game.Controllers
{
    public class DataController
    {
        #region Private Variables

        private readonly GameConfigManager _gameConfigManager;
        private readonly UserDataManager _userDataManager;
        private readonly SocialController _socialController;
        private readonly SceneData _sceneData;
        private readonly GameData _gameData;
        private readonly VersionData _versionData;
        private readonly TutorialData _tutorialData;

        private bool _syncWithServer = false;
        private bool _isNewbieUser = false;
        private bool _userRegistered = false;
        private bool _forceToGetUserData = false;
        private Data.UserData UserData;

        #endregion
        
        #region Events

        public static event System.Action AppInitializeStarted;
        public static event System.Action AppInitializeCompleted;
        public static event System.Action<bool> AuthFlowCompleted;
        public event System.Action<string> LoginCompleted;

        #endregion

        #region Public Methods

        public DataController(GameConfigManager gameConfigManager,
            UserDataManager userDataManager,
            SocialController socialController,
            SceneData sceneData,
            GameData gameData,
            VersionData versionData,
            TutorialData tutorialData)
        {
            _gameConfigManager = gameConfigManager;
            _userDataManager = userDataManager;
            _socialController = socialController;
            _sceneData = sceneData;
            _gameData = gameData;
            _versionData = versionData;
            _tutorialData = tutorialData;

            GameController.GameOver += GameController_GameOver;
            // Restart is routed to the same handler as game over, so both sync the same way.
            GameController.GameRestart += GameController_GameOver;

            _sceneData.OnSceneChange += _sceneData_OnSceneChange;
        }

        /// <summary>
        /// Only the Game to MainMenu transition syncs; any other pair of scenes, including MainMenu
        /// to Game, does nothing.
        /// </summary>
        private void _sceneData_OnSceneChange(SceneType oldScene, SceneType newScene)
        {
            if(oldScene == SceneType.Game && newScene == SceneType.MainMenu)
            {
                Debug.Log("Back to menu sync started");
                _userDataManager.SyncUserData();
            }
        }

        /// <summary>
        /// Serves both game over and restart, logging which path started the sync before requesting
        /// it.
        /// </summary>
        private void GameController_GameOver()
        {
            Debug.Log("GameOver / Restart sync started");
            _userDataManager.SyncUserData();
        }

        #endregion
    }
}
