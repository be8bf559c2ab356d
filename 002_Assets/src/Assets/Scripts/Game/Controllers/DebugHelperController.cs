/*
 * Gives a scene component public read access to the injected game data, user data manager and
 * tutorial data. The setters are private, so only Initialize, called by the injector, fills them.
 */
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Request.Server;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Controllers
{
    public class DebugHelperController : MonoBehaviour
    {
        #region Public Variables

        public GameData GameData { get; private set; }
        public UserDataManager UserDataManager { get; private set; }
        public TutorialData TutorialData { get; private set; }

        #endregion

     
        #region Public Methods

        [Inject]
        public void Initialize(GameData gameData, UserDataManager userDataManager, TutorialData tutorialData)
        {
            GameData = gameData;
            UserDataManager = userDataManager;
            TutorialData = tutorialData;
        }

        #endregion
    }
}
