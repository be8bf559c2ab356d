/*
 * Popup that offers to continue the last game or start a new one. Each choice sets
 * GameData.GameMode and asks MainMenuController to load a level; starting a new game first raises
 * the static OnNewGame event. Besides the buttons' OnClick hookup made at injection, FixedUpdate
 * raycasts the first touch through the EventSystem. It fires a button's OnClick itself when the
 * touch ends over the same button it was last over. The popup hides itself at injection and waits
 * to be shown.
 */
using System;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Helpers.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using System.Linq;
using System.Collections.Generic;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    public class ContinuePopupView : Popup
    {
        public static event Action OnNewGame;

        private GameData _gameData;
        private MainMenuController _mainMenuController;
        private GraphicRaycaster _graphicRaycaster;
        
        [SerializeField]
        private ObtelioButton _continueButton;

        [SerializeField]
        private ObtelioButton _newGameButton;

        private ObtelioButton _lastPressedButton;
        
        [Inject]
        public void Initialize(GameData gameData, MainMenuController mainMenuController)
        {
            _gameData = gameData;
            _mainMenuController = mainMenuController;
            _graphicRaycaster = transform.root.GetComponent<GraphicRaycaster>();
            _continueButton.OnClick += ContinueButtonClicked;
            _newGameButton.OnClick += NewGameButtonClicked;
            // Starts hidden, so FixedUpdate does no touch handling until the popup is active.
            gameObject.SetActive(false);
        }

        private void FixedUpdate()
        {
            // Only the first touch is looked at.
            if (Input.touchCount == 0) return;
            Touch touch = Input.GetTouch (0);
            PointerEventData PointerEvents = new PointerEventData(EventSystem.current);
            PointerEvents.position = touch.position;            
            
            List<RaycastResult> GraphicresultsList = new List<RaycastResult>();
            EventSystem.current.RaycastAll(PointerEvents, GraphicresultsList);
            // Keeps only hits that have a ObtelioButton; the first one left is the topmost.
            GraphicresultsList = GraphicresultsList.Where(x => x.gameObject.GetComponent<ObtelioButton>()).ToList();
            
            ObtelioButton button = GraphicresultsList.Count == 0 ? null : GraphicresultsList[0].gameObject.GetComponent<ObtelioButton>();
            if (button != null)
            {
                // The first button hit becomes the tracked one. After that the tracked button is
                // replaced on every pass with a button under the touch, so a release counts only
                // if the previous pass over a button saw this same button.
                if(_lastPressedButton == null)
                {
                    _lastPressedButton = button;
                }
                // IsActivated stops a second firing from the same release, because FixedUpdate can
                // run several times in one frame and see the same Ended touch each time.
                if (!button.IsActivated && touch.phase == TouchPhase.Ended && _lastPressedButton == button)
                {
                    button.IsActivated = true;
                    button.OnClick.SafeInvoke();
                }
                _lastPressedButton = button;
            }
        }

        public void ContinueButtonClicked()
        {
            _gameData.GameMode.Value = GameMode.LoadLast;
            _mainMenuController.LoadLevel();
        }

        public void NewGameButtonClicked()
        {
            // Listeners run before the mode is set and the level load starts.
            OnNewGame.SafeInvoke();
            _gameData.GameMode.Value = GameMode.Classic;
            _mainMenuController.LoadLevel();
        }

        public void CancelContinueButtonClicked()
        {
            Hide();
        }
    }
}
