/*
 * A confirmation popup. Yes switches the game to tutorial mode, clears the blocked-block tutorial
 * flag and loads a level through the MainMenuController found in the scene. No and Cancel only
 * hide the popup. While the popup is shown, the settings view is moved to sibling index 0; when
 * the popup is disabled, it is moved back to index 2.
 */
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Helpers.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ProcessWillBeDeletedPopup : Popup
{

	[SerializeField] private Button _yesButton;
	[SerializeField] private Button _noButton;
	[SerializeField] private Button _cancelButton;

	private GameData _gameData;
	private TutorialData _tutorialData;
	private SettingsView _settingsView;


	[Inject]
	private void Initialize(GameData gameData,
		TutorialData tutorialData, SettingsView settingsView)
	{
		_gameData              = gameData;
		_tutorialData          = tutorialData;
		_settingsView          = settingsView;
	}

	protected override void Init()
	{
		base.Init();

		_yesButton.onClick.AddListener(() =>
		{
			// Looks up the controller in the scene at click time, not at injection time.
			var mainMenuController =  FindObjectOfType<MainMenuController>();
			// The mode and the tutorial flag are set before LoadLevel, so they are in place when
			// the load begins.
			_gameData.GameMode.Value = GameMode.Tutorial;
			_tutorialData.BlockedBlockTutorialCompleted.Value = false;
			mainMenuController.LoadLevel();
		});

		_noButton.onClick.AddListener(() =>
		{
			Hide();
		});
		
		_cancelButton.onClick.AddListener(() =>
		{
			Hide();
		});
	}

	public override void Show()
	{
		base.Show();
		// Index 0 is drawn first, so the settings view sits beneath its siblings while this popup
		// is open.
		_settingsView.transform.SetSiblingIndex(0);
	}

	private void OnDisable()
	{
		// Puts the settings view back at the fixed index 2 whenever the popup is deactivated.
		_settingsView.transform.SetSiblingIndex(2);
	}
}
